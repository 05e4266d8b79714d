/*
 * Captures the context of the element's scope at construction, or null when the element has no
 * scope.
 */
using App.Core;
using Runtime;

namespace Data
{
    public abstract class DataNodeBase : RuntimeNodeBase
    {
        protected DataNodeBase(ElementKey element)
            : base(element)
        {
            this.context = element.Scope() != null ? element.Scope().Context() : null;
        }
    }
}
