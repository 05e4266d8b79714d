/*
 * Outside transact spaces, Gradient turns Storage.totalWaitTime into a new timer-backed value
 * unit, appends it to the unit's inputs and returns a reference to it. Derivative yields the
 * derivative of the constant 0d.
 */
using System.Diagnostics;
using App.Expressions;
using CodeDomAdapters;
using ComputeNodes;
using ModelGraph;
using Expressions;
using Models;

namespace ModelExpressions
{
    public class TotalWaitTimeGenerator : ComputationFunction
    {
        /// <summary>
        /// Shared by all instances. Each Gradient call takes the next value so that every timer
        /// node gets a distinct name.
        /// </summary>
        private static long counter;

        private readonly Expression source;

        public TotalWaitTimeGenerator(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
			Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new DoubleValueTerm (0d).Derivative (unit);
        }

        public override Expression Gradient(DataUnit unit)
        {
			Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            ChangeArgs context = unit.GetContext();
            // The first call uses id 0, which names the node "(storage-total-wait-time-0)", and
            // the next call uses id 1.
            long id = counter++;
            DataUnit valueUnit = new TimerNode (context, "(storage-total-wait-time-" + id + ")")
                .Value ().Lookup ("(value)");
            // The new unit is registered as an input before its category and value are set, and
            // the returned MapReference points at that same unit.
            unit.GetInputs ().Append (valueUnit);
            valueUnit.SetCategory (Status.Value4);
            valueUnit.SetValue (new ComputeNodes.TotalWaitTimeExpression (source));
            return new MapReference (valueUnit);
        }

		public override string ToString()
		{
			return "Storage.totalWaitTime(" + source + ")";
		}
    }
}
