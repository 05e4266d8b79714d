/*
 * Abstract query node that only forwards its element to QueryNodeBase.
 */
using App.Core;

namespace App.Queries
{
    public abstract class RootNodeBase : QueryNodeBase
    {
        protected RootNodeBase(ElementKey element)
            : base(element)
        {
        }
    }
}
