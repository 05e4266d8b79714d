/*
 * Abstract tree node that only forwards its element to TreeNodeBase.
 */
using App.Core;

namespace Models
{
    public abstract class ContextNodeBase : TreeNodeBase
    {
        protected ContextNodeBase(ElementKey element)
            : base(element)
        {
        }
    }
}
