/*
 * Defines expression terms for queue and stream functions that the model graph turns into
 * derivatives, gradients and generated code. NonZeroEntryWaitTimeFunction and
 * RandomIntStreamFunction build their gradient the same way: they create a timer node with a
 * numbered name, add it to the unit's inputs, store a block value built from their arguments in
 * it, and return a MapReference to it. Expressions2 picks an implementation from the unit's
 * context, using ZeroEntryEnqueueCountFunction, an error message or
 * QueueZeroEntryEnqueueCountBlock. The TRACE define keeps this file's Trace.Assert checks compiled
 * even in builds that leave TRACE undefined.
 */
#define TRACE

namespace App.Streams {
    /// <summary>
    /// The wait-time query works only through a generated timer node, and its derivative is that of
    /// an empty computation.
    /// </summary>
    public class NonZeroEntryWaitTimeFunction: global::App.Expressions.ComputationFunction {
        private readonly global::CodeDomAdapters.Expression innerFunction;
        /// <summary>
        /// Shared by all instances and left at the default 0, so the first gradient names its node
        /// "(queue-non-zero-entry-wait-time-0)".
        /// </summary>
        private static long counter;
        public NonZeroEntryWaitTimeFunction (global::CodeDomAdapters.Expression function) {
            this.innerFunction = function;
        }
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit) {
            // Passes when the context is not a transact space, or when it is a nested transact
            // sub-space, so a plain transact space fails the check.
            global::System.Diagnostics.Trace.Assert (!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new global::App.Evaluation.EmptyComputation().Derivative(unit);
        }
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit) {
            global::System.Diagnostics.Trace.Assert (!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            global::ModelGraph.ChangeArgs context = unit.GetContext();
            // Post-increment hands this call the current value and advances the counter, so later
            // calls get different name suffixes.
            long index = counter++;
            // The "(value)" entry of the new timer node is the unit that receives the block and
            // that the returned reference points at.
            global::ModelGraph.DataUnit node = new global::Models.TimerNode(context, "(queue-non-zero-entry-wait-time-" + index.ToString() + ")").Value().Lookup("(value)");
            // Adding the node to the unit's inputs records that the unit depends on the node the
            // returned MapReference names.
            unit.GetInputs().AddUnit(node);
            node.SetCategory(global::ModelGraph.Status.Value4);
            // The block receives the inner expression as given, not its gradient.
            node.SetValue(new global::App.Blocks.QueueNonZeroEntryWaitTime(this.innerFunction));
            return new global::Expressions.MapReference(node);
        }
        public override string ToString() {
            return "Queue.nonZeroEntryWaitTime(" + innerFunction + ")";
        }
    }
}

namespace Expressions {
    /// <summary>Represents the function similar to Queue.zeroEntryEnqueueCount but already with applied arguments as well.</summary>
    public class ZeroEntryEnqueueCountFunction: global::App.Expressions.SamplingTermBase {
        /// <summary>
        /// Must resolve to a boxed queue type, or Normalize throws.
        /// </summary>
        private readonly global::CodeDomAdapters.Expression operand;
        public ZeroEntryEnqueueCountFunction (global::CodeDomAdapters.Expression queue) {
            this.operand = queue;
        }
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit) {
            // Unlike the wait-time function, this term requires a transact space outright.
            global::System.Diagnostics.Trace.Assert (unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Differentiation yields the derivative of the constant 0.
            return new global::App.FunctionTerms.ConstantReturn(0).Derivative(unit);
        }
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit) {
            global::System.Diagnostics.Trace.Assert (unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // The gradient keeps the same function and wraps the operand's gradient, so only the
            // operand changes.
            return new global::Expressions.ZeroEntryEnqueueCountFunction(this.operand.Gradient(unit));
        }
        public override global::ModelGraph.Marker Simplify() {
            // A queue (boxed) operand gives a sized nested marker; any other operand falls back to
            // Tertiary here, whereas Normalize throws.
            if (global::ModelGraph.TypeMask.IsBoxed(this.operand.Simplify().Options()))
                return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.SizedNested);
            return global::ModelGraph.Marker.Tertiary;
        }
        /// <summary>
        /// Stricter form of Simplify, checked against the normalized operand.
        /// </summary>
        public override global::ModelGraph.Marker Normalize() {
            if (global::ModelGraph.TypeMask.IsBoxed(this.operand.Normalize().Options()))
                return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.SizedNested);
            throw new global::CacheMetricExpressions.InvalidTermException(this.operand, "Expected the queue entity");
        }
        public override string Describe(string indent) {
            // Emits script text that binds the operand's description and returns the block
            // expression for the bound value; the indent is passed only to the operand.
            return "simulation.Bind(" + operand.Describe(indent) + ", function(r) {\n  return simulation.Return (TranslationOptionModule.QueueZeroEntryEnqueueCountBlockExpression (r));\n})";
        }
        public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes types) {
            // This factory and the indexed one differ only in whether the operand's code is
            // created with index arguments.
            return new global::Expressions.ZeroEntryEnqueueCountFunction.ZeroEntryEnqueueCountExpression (this, types);
        }
        public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes types, global::System.CodeDom.CodeExpression[] arguments) {
            return new global::Expressions.ZeroEntryEnqueueCountFunction.ZeroEntryEnqueueCountExpression (this, types, arguments);
        }
        public override string ToString() {
            return "Queue.zeroEntryEnqueueCount(" + operand + ")";
        }
        /// <summary>
        /// Turns the operand's generated queue code into a zero-entry enqueue invoke, offered in
        /// three renderings.
        /// </summary>
        protected class ZeroEntryEnqueueCountExpression: global::CacheMetricExpressions.IRoundOperator, global::Core.ICodeGenerator {
            private readonly global::CacheMetricExpressions.ICeilOperator queueCode;
            public ZeroEntryEnqueueCountExpression (global::Expressions.ZeroEntryEnqueueCountFunction owner, global::ModelGraph.SimulationCodeTypes types) {
                // The cast throws InvalidCastException if the operand's generator does not
                // implement ICeilOperator.
                this.queueCode = (global::CacheMetricExpressions.ICeilOperator)owner.operand.CreateExpression (types);
            }
            public ZeroEntryEnqueueCountExpression (global::Expressions.ZeroEntryEnqueueCountFunction owner, global::ModelGraph.SimulationCodeTypes types, global::System.CodeDom.CodeExpression[] arguments) {
                this.queueCode = (global::CacheMetricExpressions.ICeilOperator)owner.operand.CreateIndexedExpression (types, arguments);
            }
            public virtual global::System.CodeDom.CodeExpression Render5(global::ModelGraph.SimulationCodeTypes types) {
                // Converts the invoke from RenderNegated to double; RenderAlt converts the same
                // invoke to boolean.
                return global::Model.ConvertHelper.ToDouble (this.RenderNegated (types));
            }
            public virtual global::System.CodeDom.CodeExpression RenderNegated(global::ModelGraph.SimulationCodeTypes types) {
                // Every rendering comes through here, so a change to the invoke affects all three.
                return global::CacheHoldingMetrics.ZeroEnqueueInvokeBuilder.BuildZeroEnqueueInvoke (types, this.queueCode);
            }
            public virtual global::System.CodeDom.CodeExpression RenderAlt(global::ModelGraph.SimulationCodeTypes types) {
                return global::Model.ConvertHelper.ToBoolean (this.RenderNegated (types));
            }
        }
        private sealed class ZeroEntryEnqueueCountMarker {
            public ZeroEntryEnqueueCountMarker() {
            }
        }
    }
    /// <summary>
    /// Front end for Queue.zeroEntryEnqueueCount that chooses an implementation from where the unit
    /// sits.
    /// </summary>
    public class Expressions2: global::App.Expressions.ComputationFunction {
        private readonly global::CodeDomAdapters.Expression queue;
        public Expressions2 (global::CodeDomAdapters.Expression queue) {
            this.queue = queue;
        }
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit) {
            // Checking IsTransactSpace first means a pinned context with a pinned ancestor still takes
            // this branch; the error applies only to unpinned contexts inside a pinned one.
            if (unit.GetContext().IsTransactSpace())
                return new global::Expressions.ZeroEntryEnqueueCountFunction(this.queue).Derivative(unit);
            else if (unit.GetContext().IsNestedTransactSubSpace())
                return new global::App.Evaluation.ErrorMessage("The Queue.zeroEntryEnqueueCount function cannot be nested within block computation");
            // Reached only when the context is neither a transact space nor nested in one, and it
            // uses the block form.
            return new global::Expressions.QueueZeroEntryEnqueueCountBlock(this.queue).Derivative(unit);
        }
        /// <summary>
        /// Uses the same three-way dispatch as Derivative, so both must change together.
        /// </summary>
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit) {
            if (unit.GetContext().IsTransactSpace())
                return new global::Expressions.ZeroEntryEnqueueCountFunction(this.queue).Gradient(unit);
            else if (unit.GetContext().IsNestedTransactSubSpace())
                return new global::App.Evaluation.ErrorMessage ("The Queue.zeroEntryEnqueueCount function cannot be nested within block computation");
            return new global::Expressions.QueueZeroEntryEnqueueCountBlock(this.queue).Gradient (unit);
        }
        public override string ToString() {
            return "Queue.zeroEntryEnqueueCount(" + queue + ")";
        }
    }
    /// <summary>
    /// Stream.randomInt builds its gradient through a timer node that carries a
    /// RandomIntStreamExpression.
    /// </summary>
    public class RandomIntStreamFunction: global::App.Expressions.ComputationFunction {
        private readonly global::CodeDomAdapters.Expression lowerBound;
        private readonly global::CodeDomAdapters.Expression upperBound;
        /// <summary>
        /// Set to 1 by the static constructor, so the first gradient names its node
        /// "(random-int-stream-1)".
        /// </summary>
        private static long counter;
        public RandomIntStreamFunction (global::CodeDomAdapters.Expression minimum, global::CodeDomAdapters.Expression maximum) {
            this.lowerBound = minimum;
            this.upperBound = maximum;
        }
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit) {
            // Differentiation gives the derivative of an empty stream expression.
            return new global::App.Evaluation.EmptyStreamExpression().Derivative(unit);
        }
        /// <summary>
        /// Unlike the wait-time function, this asserts nothing about the context, so any space is
        /// accepted.
        /// </summary>
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit) {
            global::ModelGraph.ChangeArgs context = unit.GetContext();
            long index = counter++;
            global::ModelGraph.DataUnit node = new global::Models.TimerNode(context, "(random-int-stream-" + index.ToString() + ")").Value().Lookup("(value)");
            unit.GetInputs().AddUnit(node);
            node.SetCategory(global::ModelGraph.Status.Value4);
            // Both bounds are stored unevaluated in lower, upper order, and nothing here checks
            // that lower is not greater than upper.
            node.SetValue(new global::App.Blocks.RandomIntStreamExpression(this.lowerBound, this.upperBound));
            return new global::Expressions.MapReference(node);
        }
        public override string ToString() {
            return "Stream.randomInt(" + lowerBound + ", " + upperBound + ")";
        }
        /// <summary>
        /// Runs once before first use of the class, so numbering starts at 1 rather than the
        /// default 0.
        /// </summary>
        static RandomIntStreamFunction() {
            counter = 1;
        }
    }
}
