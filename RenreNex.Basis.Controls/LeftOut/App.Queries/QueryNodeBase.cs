/*
 * Abstract query node that only forwards its element to QueryBase.
 */
using App.Core;

namespace App.Queries
{
    public abstract class QueryNodeBase : QueryBase
    {
        protected QueryNodeBase(ElementKey element)
            : base(element)
        {
        }
    }
}
