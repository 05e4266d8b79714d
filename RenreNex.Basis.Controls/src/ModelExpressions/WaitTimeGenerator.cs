/*
 * Outside transact spaces, Gradient turns Storage.waitTime into a new timer-backed value unit,
 * appends it to the unit's inputs and returns a reference to it. Unlike the other storage
 * generators, Derivative yields the derivative of an EmptyComputation rather than of a zero
 * constant.
 */
using System.Diagnostics;
using App.Evaluation;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;
using Expressions;
using Models;

namespace ModelExpressions
{
    public class WaitTimeGenerator : ComputationFunction
    {
        /// <summary>
        /// Shared by all instances. Each Gradient call takes the next value so that every created
        /// node gets a distinct name.
        /// </summary>
        private static long counter;

        private readonly Expression source;

        public WaitTimeGenerator(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
			Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new EmptyComputation ().Derivative (unit);
        }

        public override Expression Gradient(DataUnit unit)
        {
			Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            ChangeArgs context = unit.GetContext();
            // The first call uses id 0, which names the node "(storage-wait-time-0)".
            long id = counter++;
            DataUnit valueUnit = new TimerNode (context, "(storage-wait-time-" + id + ")")
                .Value ().Lookup ("(value)");
            // The unit is added to the inputs before its category and value are set, and the
            // MapReference points at that same unit.
            unit.GetInputs ().Append (valueUnit);
            valueUnit.SetCategory (Status.Value4);
            valueUnit.SetValue (new ComputeNodes.WaitTimeExpression (source));
            return new MapReference (valueUnit);
        }

		public override string ToString()
		{
			return "Storage.waitTime(" + source + ")";
		}
    }
}
