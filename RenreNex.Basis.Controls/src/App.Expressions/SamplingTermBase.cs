/*
 * Abstract expression base whose ResultType is null for every derived term.
 */
using ModelGraph;

namespace App.Expressions
{
    public abstract class SamplingTermBase : global::CodeDomAdapters.Expression
    {
        public override DynamicValue ResultType() => null;

        protected SamplingTermBase()
        {
        }
    }
}
