/*
 * Builds the storage queue length term for units outside a transact space or inside a nested
 * transact sub-space. Gradient creates a timer node in the unit's context and takes its "(value)"
 * child. It registers that child as an input of the unit, sets its category and assigns it a
 * QueueLengthExpression over the source. The result is a MapReference to that child, while
 * Derivative returns the derivative of constant 0.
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
    /// <summary>
    /// Standalone form of Storage.queueLength, used outside a transact space. It registers a timer node whose
    /// value child holds the computation.
    /// </summary>
    public class QualetoStorageQueueLengthComputationExpression : ComputationFunction
    {
        /// <summary>
        /// Shared by all instances and starting at 0, so the first node is named
        /// "(storage-queue-length-0)", the next "(storage-queue-length-1)".
        /// </summary>
        private static long counter;

        private readonly Expression source;

        public QualetoStorageQueueLengthComputationExpression(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
			Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new App.FunctionTerms.ConstantReturn (0).Derivative (unit);
        }

        public override Expression Gradient(DataUnit unit)
        {
			Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            ChangeArgs context = unit.GetContext();
            // Post-increment: id takes the current count, then the shared counter advances for the
            // next call.
            long id = counter++;
            DataUnit valueUnit = new TimerNode (context, "(storage-queue-length-" + id + ")")
                .Value ().Lookup ("(value)");
            // The value unit becomes an input of the calling unit before its category and
            // computation are set.
            unit.GetInputs ().Append (valueUnit);
            valueUnit.SetCategory (Status.Value4);
            valueUnit.SetValue (new ComputeNodes.QueueLengthExpression (source));
            return new MapReference (valueUnit);
        }

		public override string ToString()
		{
			return "Storage.queueLength(" + source + ")";
		}
    }
}
