/*
 * Abstract context node that only forwards its element to ContextNodeBase.
 */
using App.Core;
using Models;

namespace App.Queries
{
    public abstract class ObjectNodeBase : ContextNodeBase
    {
        protected ObjectNodeBase(ElementKey element)
            : base(element)
        {
        }
    }
}
