/*
 * Abstract node list that only forwards its element to NodeListBase.
 */
using App.Core;

namespace App.Trees
{
    public abstract class ContentNodeBase : NodeListBase
    {
        protected ContentNodeBase(ElementKey element)
            : base(element)
        {
        }
    }
}
