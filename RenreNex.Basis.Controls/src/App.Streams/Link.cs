/*
 * Turns block-computation calls over a target, a priority or a chain into nodes in the model
 * graph. Derivative hands off to a fixed expression and ignores its arguments: a terminate block,
 * a NaN constant or a zero constant. Gradient creates a node with a numbered name in the unit's
 * context and looks up the node's "(value)" unit. It adds that unit to the caller's inputs,
 * attaches a block generator and returns a MapReference to it.
 * LinkChainAverageResidenceTimeFunction decides by context kind whether the block form,
 * LinkChainResidenceTime or an error message handles the call.
 */
using System.Diagnostics;

namespace App.Streams {
    public partial class LinkBlock : global::App.Expressions.ComputationFunction {
        /// <summary>
        /// Per-class name counter, set to 1 by the static constructor; each Gradient call reads it
        /// and then increments it, so the first node is "(link-block-1)" and the next
        /// "(link-block-2)".
        /// </summary>
        private static long counter;
        private global::CodeDomAdapters.Expression target;
        public LinkBlock(global::CodeDomAdapters.Expression target) {
            this.target = target;
        }

        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit) {
            // The target plays no part here; the result is whatever a fresh
            // TerminateBlockExpression derives for this unit.
            return new global::ModelExpressions.TerminateBlockExpression().Derivative(unit);
        }

        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit) {
            // The counter is incremented on every Gradient call, so node names stay unique across
            // LinkBlock instances.
            var node = new global::Models.ValueNode(unit.GetContext(), "(link-block-" + counter++ + ")");
            // Only the node's "(value)" unit is used; it is the unit that receives the generator
            // and the reference below.
            var valueUnit = node.Value().Lookup("(value)");
            // The new value unit becomes an input of the caller's unit, so the returned
            // MapReference points at a unit the caller depends on.
            unit.GetInputs().Append(valueUnit);
            valueUnit.SetValue(new global::App.Blocks.LinkBlockGenerator(target));
            return new global::Expressions.MapReference(valueUnit);
        }

        public override string ToString() {
            return "Block.link(" + target + ")";
        }

        static LinkBlock() {
            counter = 1L;
        }
    }

    public partial class LinkBlockByPriority : global::App.Expressions.ComputationFunction {
        /// <summary>
        /// This counter is separate from LinkBlock's, so "(link-block-1)" and
        /// "(link-block-by-priority-1)" can both exist; each class numbers its own nodes from 1.
        /// </summary>
        private static long counter;
        private global::CodeDomAdapters.Expression priority;
        private global::CodeDomAdapters.Expression target;
        public LinkBlockByPriority(global::CodeDomAdapters.Expression target, global::CodeDomAdapters.Expression priority) {
            this.target = target;
            this.priority = priority;
        }

        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit) {
            return new global::ModelExpressions.TerminateBlockExpression().Derivative(unit);
        }

        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit) {
            // The first call names the node "(link-block-by-priority-1)"; the counter then holds
            // 2.
            var node = new global::Models.ValueNode(unit.GetContext(), "(link-block-by-priority-" + counter++ + ")");
            var valueUnit = node.Value().Lookup("(value)");
            unit.GetInputs().Append(valueUnit);
            // The generator receives both the target and the priority expressions, in that order.
            valueUnit.SetValue(new global::App.Blocks.LinkByPriorityBlock(target, priority));
            return new global::Expressions.MapReference(valueUnit);
        }

        public override string ToString() {
            return "Block.linkByPriority(" + target + ", " + priority + ")";
        }

        static LinkBlockByPriority() {
            counter = 1L;
        }
    }

    public partial class LinkChainAverageResidenceTimeBlock : global::App.Expressions.ComputationFunction {
        /// <summary>
        /// Set inline instead of in a static constructor, but the numbering still starts at 1.
        /// </summary>
        private static long counter = 1L;
        private global::CodeDomAdapters.Expression chain;
        public LinkChainAverageResidenceTimeBlock(global::CodeDomAdapters.Expression chain) {
            this.chain = chain;
        }

        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit) {
            // Only valid outside transact spaces or inside a nested transact subspace;
            // LinkChainAverageResidenceTimeFunction routes the other cases away before reaching
            // here.
            Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            // Yields the Derivative of a NaN constant.
            return new global::ComputeNodes.DoubleValueTerm(double.NaN).Derivative(unit);
        }

        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit) {
            // Gradient checks the same context condition as Derivative before it builds anything.
            Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            // This block uses a TimerNode, not the ValueNode that the link blocks use, but the
            // naming and lookup steps are the same.
            var node = new global::Models.TimerNode(unit.GetContext(), "(link-chain-average-residence-time-" + counter++ + ")");
            var valueUnit = node.Value().Lookup("(value)");
            unit.GetInputs().Append(valueUnit);
            // The value unit is placed in category Value4 before its generator is attached.
            valueUnit.SetCategory(global::ModelGraph.Status.Value4);
            valueUnit.SetValue(new global::App.Blocks.AverageResidenceBlock(chain));
            return new global::Expressions.MapReference(valueUnit);
        }

        public override string ToString() {
            return "LinkChain.averageResidenceTime(" + chain + ")";
        }
    }

    public partial class LinkChainAverageResidenceTimeFunction : global::App.Expressions.ComputationFunction {
        /// <summary>
        /// The chain expression is handed unchanged to whichever implementation the context
        /// selects.
        /// </summary>
        private global::CodeDomAdapters.Expression chain;
        public LinkChainAverageResidenceTimeFunction(global::CodeDomAdapters.Expression chain) {
            this.chain = chain;
        }

        /// <summary>
        /// Dispatch order matters: transact space comes first, a nested transact subspace gives an
        /// error message, and every other context goes to the block form whose assertion then
        /// holds.
        /// </summary>
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit) {
            // Transact space is tested first, so a context that reports both transact space and
            // nested subspace goes to LinkChainResidenceTime and not to the error.
            if (unit.GetContext().IsTransactSpace()) {
                return new LinkChainResidenceTime(chain).Derivative(unit);
            }
            if (unit.GetContext().IsNestedTransactSubSpace()) {
                // The error is returned as an expression value instead of being thrown, so the
                // caller gets it in place of a derived term.
                return new global::App.Evaluation.ErrorMessage("The LinkChain.averageResidenceTime function cannot be nested within block computation");
            }
            // Reaching this line means IsTransactSpace was false, which satisfies the assertion in
            // LinkChainAverageResidenceTimeBlock.
            return new LinkChainAverageResidenceTimeBlock(chain).Derivative(unit);
        }

        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit) {
            // Gradient repeats Derivative's three-way dispatch, so both forms of a call end in the
            // same implementation for a given context.
            if (unit.GetContext().IsTransactSpace()) {
                return new LinkChainResidenceTime(chain).Gradient(unit);
            }
            if (unit.GetContext().IsNestedTransactSubSpace()) {
                return new global::App.Evaluation.ErrorMessage("The LinkChain.averageResidenceTime function cannot be nested within block computation");
            }
            return new LinkChainAverageResidenceTimeBlock(chain).Gradient(unit);
        }

        public override string ToString() {
            return "LinkChain.averageResidenceTime(" + chain + ")";
        }
    }

    public partial class LinkChainQueueLengthBlock : global::App.Expressions.ComputationFunction {
        /// <summary>
        /// A separate counter from the residence-time block, so queue-length node names are
        /// numbered from 1 on their own.
        /// </summary>
        private static long counter = 1L;
        private global::CodeDomAdapters.Expression chain;
        public LinkChainQueueLengthBlock(global::CodeDomAdapters.Expression chain) {
            this.chain = chain;
        }

        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit) {
            // Carries the same context precondition as the residence-time block; unlike that
            // block, no dispatcher for queue length appears here to route other contexts away.
            Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            // Yields the Derivative of a zero constant, matching the NaN case used for residence
            // time.
            return new global::App.FunctionTerms.ConstantReturn(0).Derivative(unit);
        }

        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit) {
            Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            // The first call names the node "(link-chain-queue-length-1)", and the counter moves
            // to 2.
            var node = new global::Models.TimerNode(unit.GetContext(), "(link-chain-queue-length-" + counter++ + ")");
            var valueUnit = node.Value().Lookup("(value)");
            unit.GetInputs().Append(valueUnit);
            // Uses the same Value4 category as the residence-time block, and likewise sets it
            // before the QueueLengthBlock generator is attached.
            valueUnit.SetCategory(global::ModelGraph.Status.Value4);
            valueUnit.SetValue(new global::App.Blocks.QueueLengthBlock(chain));
            return new global::Expressions.MapReference(valueUnit);
        }

        public override string ToString() {
            return "LinkChain.queueLength(" + chain + ")";
        }
    }
}
