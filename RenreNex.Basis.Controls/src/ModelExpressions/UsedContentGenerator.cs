/*
 * Outside transact spaces, Gradient turns Storage.usedContent into a new timer-backed value unit,
 * appends it to the unit's inputs and returns a reference to it. Derivative yields the derivative
 * of ConstantReturn(0).
 */
using System.Diagnostics;
using App.Expressions;
using App.FunctionTerms;
using CodeDomAdapters;
using ModelGraph;
using Expressions;
using Models;

namespace ModelExpressions
{
    public class UsedContentGenerator : ComputationFunction
    {
        /// <summary>
        /// Shared by all instances. Each Gradient call takes the next value so that every created
        /// node gets a distinct name.
        /// </summary>
        private static long counter;

        private readonly Expression source;

        public UsedContentGenerator(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
			Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new ConstantReturn (0).Derivative (unit);
        }

        public override Expression Gradient(DataUnit unit)
        {
			Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            ChangeArgs context = unit.GetContext();
            // The first call uses id 0, which names the node "(storage-used-content-0)".
            long id = counter++;
            DataUnit valueUnit = new TimerNode (context, "(storage-used-content-" + id + ")")
                .Value ().Lookup ("(value)");
            // The unit is registered as an input before its category and value are set, and the
            // returned MapReference points at that same unit.
            unit.GetInputs ().Append (valueUnit);
            valueUnit.SetCategory (Status.Value4);
            valueUnit.SetValue (new ComputeNodes.UsedContentExpression (source));
            return new MapReference (valueUnit);
        }

		public override string ToString()
		{
			return "Storage.usedContent(" + source + ")";
		}
    }
}
