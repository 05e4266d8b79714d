/*
 * Computes Queue.zeroEntryEnqueueCount as a model function. Derivative swaps it for the constant
 * 0, while Gradient creates a new numbered child unit in the unit's context. That child is added
 * to the unit's inputs, filled with a block built from the queue expression, and a reference to it
 * is returned. Both paths first assert the same space condition, and the nextId counter is the
 * only state kept between calls.
 */
using System;

namespace Expressions
{
    public partial class QueueZeroEntryEnqueueCountBlock : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// Each Gradient call on this instance advances the counter by one, so its children get
        /// distinct names: the first ends in 0), the next in 1).
        /// </summary>
        private long nextId;
        private global::CodeDomAdapters.Expression queue;
        public QueueZeroEntryEnqueueCountBlock(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// Plain evaluation gives the constant 0. The assert rejects a plain transact space.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace().Equals(false) || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new App.FunctionTerms.ConstantReturn(0).Derivative(unit);
        }

        /// <summary>
        /// The child is named "(queue-zero-entry-enqueue-count-N)", takes category Value4 before
        /// its value is set, and holds QueueZeroEntryEnqueueCount. The caller gets a reference to
        /// it.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace().Equals(false) || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            ModelGraph.ChangeArgs space = unit.GetContext();
            String prefix = "(queue-zero-entry-enqueue-count-";
            long id = nextId;
            nextId = id + 1L;
            ModelGraph.DataUnit child;
            long current = id;
            // The child is the "(value)" entry looked up from a new TimerNode created in the
            // unit's context.
            child = new Models.TimerNode(space, (prefix + (current + (")")))).Value().Lookup("(value)");
            unit.GetInputs().Add(child);
            child.SetCategory(ModelGraph.Status.Value4);
            child.SetValue(new App.Blocks.QueueZeroEntryEnqueueCount(this.queue));
            return new MapReference(child);
        }

        public override String ToString()
        {
            return ("Queue.zeroEntryEnqueueCount(" + (this.queue + ")"));
        }
    }
}
