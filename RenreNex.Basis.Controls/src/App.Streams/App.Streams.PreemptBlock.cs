/*
 * Queue and block functions of the simulation language become either graph units or generated
 * code, depending on where they are evaluated. The *Function classes read the unit's context. In a
 * transact space they defer to a SamplingTermBase *Expression, in a nested transact subspace they
 * return an ErrorMessage, and otherwise they defer to a *Block class, or to
 * NonZeroEntryWaitTimeFunction for the non-zero wait time. Block classes name a new child unit
 * from a per-class static counter, register it as an input of the unit, store an App.Blocks value
 * on it and return a MapReference to it. Expression classes check the queue type in Simplify and
 * Normalize and wrap the queue's code generator in a nested evaluator.
 */
using System;

namespace App.Streams
{
    using Core = global::Core;
    using ModelGraph = global::ModelGraph;
    public partial class PreemptBlock : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// Static, so it is shared by every PreemptBlock in the process. Each Gradient call takes
        /// the current value as its id and advances it by one, so names are unique only under this
        /// class's prefix.
        /// </summary>
        private static long nextId;
        /// <summary>
        /// Either both transfer fields are set by the five-argument constructor or both are null
        /// from the three-argument one. A null transfer is what selects the short forms in Gradient
        /// and ToString.
        /// </summary>
        private string transferParameter;
        private global::CodeDomAdapters.Expression transfer;
        private global::CodeDomAdapters.Expression removalMode;
        private global::CodeDomAdapters.Expression priorityMode;
        private global::CodeDomAdapters.Expression facility;
        public PreemptBlock(CodeDomAdapters.Expression facility, CodeDomAdapters.Expression priorityMode, CodeDomAdapters.Expression removalMode)
        {
            this.facility = facility;
            this.priorityMode = priorityMode;
            this.removalMode = removalMode;
            this.transfer = null;
            this.transferParameter = null;
        }

        public PreemptBlock(CodeDomAdapters.Expression facility, CodeDomAdapters.Expression priorityMode, CodeDomAdapters.Expression removalMode, CodeDomAdapters.Expression transfer, string transferParameter)
        {
            this.facility = facility;
            this.priorityMode = priorityMode;
            this.removalMode = removalMode;
            this.transfer = transfer;
            this.transferParameter = transferParameter;
        }

        /// <summary>
        /// Runs once before first use, so the first id handed out is 1.
        /// </summary>
        static PreemptBlock()
        {
            nextId = 1L;
        }

        /// <summary>
        /// The derivative is whatever IdentityBlock gives for the unit; the facility and the modes
        /// play no part here.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit) { return new App.Facility.IdentityBlock().Derivative(unit); }

        /// <summary>
        /// Each call creates a new graph node. Calling Gradient twice on the same PreemptBlock
        /// yields two children with different names, for example (preempt-block-1) and then
        /// (preempt-block-2).
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            ModelGraph.ChangeArgs space = unit.GetContext();
            String prefix = "(preempt-block-";
            // The id is read before the counter is advanced, so the current call uses the old
            // value and the next call sees it plus one.
            long id = nextId;
            nextId = id + 1L;
            ModelGraph.DataUnit child;
            long current = id;
            // The child is the (value) entry of a new ValueNode named from the prefix and id. For
            // id 3 the name is (preempt-block-3).
            child = new Models.ValueNode(space, (prefix + (current + (")")))).Value().Lookup("(value)");
            // The child is linked as an input of unit before its value is set. The returned
            // MapReference refers to this same child.
            unit.GetInputs().Add(child);
            // The five-argument App.Blocks.PreemptBlock is used only when a transfer exists, and
            // transferParameter is passed only then.
            child.SetValue((this.transfer == null ? new App.Blocks.PreemptBlock(this.facility, this.priorityMode, this.removalMode) : new App.Blocks.PreemptBlock(this.facility, this.priorityMode, this.removalMode, this.transfer, this.transferParameter)));
            return new global::Expressions.MapReference(child);
        }

        public override String ToString()
        {
            if (this.transfer == null)
            {
                return (("Block.preempt(" + (this.facility + (", priorityMode=" + (this.priorityMode + (", removalMode=" + (this.removalMode + ")")))))));
            } else
            {
                // Example: facility f, priorityMode p, removalMode r, transfer t and parameter x
                // give Block.preempt(f, priorityMode=p, removalMode=r, transfer(t) via
                // transact.x). Without a transfer the text stops after removalMode=r).
                return (("Block.preempt(" + (this.facility + (", priorityMode=" + (this.priorityMode + (", removalMode=" + (this.removalMode + (", transfer(" + (this.transfer + (") via transact." + (this.transferParameter + ")")))))))))));
            }
        }
    }

    public partial class PriorityBlock : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// A separate counter from PreemptBlock's, so both classes can issue id 1; the prefixes
        /// keep the names apart.
        /// </summary>
        private static long nextId;
        private global::CodeDomAdapters.Expression priority;
        public PriorityBlock(CodeDomAdapters.Expression priority)
        {
            this.priority = priority;
        }

        /// <summary>
        /// Sets the first priority-block id to 1.
        /// </summary>
        static PriorityBlock()
        {
            nextId = 1L;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit) { return new App.Facility.IdentityBlock().Derivative(unit); }

        /// <summary>
        /// Same sequence as PreemptBlock.Gradient, but the child comes from a TransactScope instead
        /// of a ValueNode. The first call in a process yields (priority-block-1), holding an
        /// App.Blocks.PriorityBlock for the stored priority.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            ModelGraph.ChangeArgs space = unit.GetContext();
            String prefix = "(priority-block-";
            long id = nextId;
            nextId = id + 1;
            ModelGraph.DataUnit child;
            long current = id;
            child = new App.Expressions.TransactScope(space, (prefix + (current + (")")))).Value().Lookup("(value)");
            unit.GetInputs().Add(child);
            child.SetValue(new App.Blocks.PriorityBlock(this.priority));
            return new global::Expressions.MapReference(child);
        }

        public override String ToString()
        {
            // Example: a priority printing as 5 gives Block.priority(5).
            return ("Block.priority(" + (this.priority + ")"));
        }
    }

    public partial class QueueBlock : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// Static counter, set to 1 by the static constructor and advanced once per Gradient call.
        /// </summary>
        private static long nextId;
        private global::CodeDomAdapters.Expression increment;
        private global::CodeDomAdapters.Expression queue;
        public QueueBlock(CodeDomAdapters.Expression queue, CodeDomAdapters.Expression increment)
        {
            this.queue = queue;
            this.increment = increment;
        }

        static QueueBlock()
        {
            nextId = 1L;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit) { return new App.Facility.IdentityBlock().Derivative(unit); }

        /// <summary>
        /// Builds a TransactScope child named (queue-block-N) holding an App.Blocks.QueueBlock for
        /// the queue and increment, passed in the constructor's order, then returns a MapReference
        /// to that child.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            ModelGraph.ChangeArgs space = unit.GetContext();
            String prefix = "(queue-block-";
            long id = nextId;
            nextId = id + 1;
            ModelGraph.DataUnit child;
            long current = id;
            child = new App.Expressions.TransactScope(space, (prefix + (current + (")")))).Value().Lookup("(value)");
            unit.GetInputs().Add(child);
            child.SetValue(new App.Blocks.QueueBlock(this.queue, this.increment));
            return new global::Expressions.MapReference(child);
        }

        public override String ToString()
        {
            // Example: queue q and increment 1 give Block.queue(q, 1).
            return ("Block.queue(" + (this.queue + (", " + (this.increment + ")"))));
        }
    }

    public partial class QueueContentExpression : App.Expressions.SamplingTermBase
    {
        private global::CodeDomAdapters.Expression queue;
        public QueueContentExpression(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// Only valid in a transact space; Trace.Assert checks this whenever TRACE is defined. The
        /// derivative is that of the constant 0, whatever the queue is.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new App.FunctionTerms.ConstantReturn(0).Derivative(unit);
        }

        /// <summary>
        /// Gradient is applied to the queue expression and the result is wrapped in a new
        /// QueueContentExpression, leaving this instance unchanged.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new QueueContentExpression(this.queue.Gradient(unit));
        }

        /// <summary>
        /// If the simplified queue's options are boxed, the term is typed SizedNested. Any other
        /// queue type falls back to Marker.Tertiary rather than failing.
        /// </summary>
        public override ModelGraph.Marker Simplify()
        {
            if (ModelGraph.TypeMask.IsBoxed(this.queue.Simplify().Options()))
            {
                return (new ModelGraph.Marker(ModelGraph.TypeMask.SizedNested));
            } else
            {
                return ModelGraph.Marker.Tertiary;
            }
        }

        /// <summary>
        /// Unlike Simplify, a queue whose normalized options are not boxed is rejected with
        /// InvalidTermException naming the queue term.
        /// </summary>
        public override ModelGraph.Marker Normalize()
        {
            if (ModelGraph.TypeMask.IsBoxed(this.queue.Normalize().Options()))
            {
                return (new ModelGraph.Marker(ModelGraph.TypeMask.SizedNested));
            } else
            {
                throw new global::CacheMetricExpressions.InvalidTermException(this.queue, "Expected the queue entity");
            }
        }

        /// <summary>
        /// Doubled braces in the format become single literal braces. For a queue that describes as
        /// q, the text is simulation.Bind(q, function(r) {, then a line returning
        /// QueueContentBlockExpression(r), then }). The indent is used only by the queue's own
        /// Describe.
        /// </summary>
        public override String Describe(String indent)
        {
            return (String.Format("simulation.Bind({0}, function(r) {{\n" +
                "  return simulation.Return (TranslationOptionModule.QueueContentBlockExpression (r));\n" +
                "}})", new object[] { this.queue.Describe(indent) }));
        }

        /// <summary>
        /// The plain and the indexed creator both hand this term to ContentEvaluation. The indexed
        /// one also passes its indices on to the queue's own indexed generator.
        /// </summary>
        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes types)
        {
            return new ContentEvaluation(this, types);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices)
        {
            return new ContentEvaluation(this, types, indices);
        }

        protected partial class ContentEvaluation : CacheMetricExpressions.IRoundOperator, Core.ICodeGenerator
        {
            /// <summary>
            /// The queue's generator, cast to ICeilOperator in each constructor. A generator of
            /// another type makes the cast throw InvalidCastException at creation time.
            /// </summary>
            private global::CacheMetricExpressions.ICeilOperator queueGenerator;
            public ContentEvaluation(QueueContentExpression expression, ModelGraph.SimulationCodeTypes types) { this.queueGenerator = ((CacheMetricExpressions.ICeilOperator)(expression.queue.CreateExpression(types))); }

            public ContentEvaluation(QueueContentExpression expression, ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices) { this.queueGenerator = ((CacheMetricExpressions.ICeilOperator)(expression.queue.CreateIndexedExpression(types, indices))); }

            /// <summary>
            /// Render5 and RenderAlt both reuse RenderNegated and only convert its result, to
            /// double here and to boolean in RenderAlt, via ConvertHelper.
            /// </summary>
            public virtual System.CodeDom.CodeExpression Render5(ModelGraph.SimulationCodeTypes types) { return global::Model.ConvertHelper.ToDouble(this.RenderNegated(types)); }

            /// <summary>
            /// Builds the content invocation from the queue's generator. Each call builds a new
            /// CodeDom expression.
            /// </summary>
            public virtual System.CodeDom.CodeExpression RenderNegated(ModelGraph.SimulationCodeTypes types) { return CacheHoldingMetrics.ContentInvokeBuilder.BuildContentInvoke(types, this.queueGenerator); }

            public virtual System.CodeDom.CodeExpression RenderAlt(ModelGraph.SimulationCodeTypes types) { return global::Model.ConvertHelper.ToBoolean(this.RenderNegated(types)); }
        }

        public override String ToString()
        {
            return ("Queue.content(" + (this.queue + ")"));
        }
    }

    public partial class QueueContentBlock : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// No static constructor sets this, so it starts at the default 0 and the first child is
        /// named (queue-content-0).
        /// </summary>
        private static long nextId;
        private global::CodeDomAdapters.Expression queue;
        public QueueContentBlock(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            // Allowed outside a transact space or inside a nested subspace. QueueContentFunction
            // reaches this class only when the context is not a transact space, so that route
            // always satisfies the assertion.
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace().Equals(false) || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new App.FunctionTerms.ConstantReturn(0).Derivative(unit);
        }

        /// <summary>
        /// Creates a TimerNode child named (queue-content-N), registers it as an input of unit, and
        /// tags it with Status.Value4 before giving it an App.Blocks.QueueContent value. The
        /// MapReference returned points at that child.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace().Equals(false) || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            ModelGraph.ChangeArgs space = unit.GetContext();
            String prefix = "(queue-content-";
            long id = nextId;
            nextId = id + 1L;
            ModelGraph.DataUnit child;
            long current = id;
            child = new Models.TimerNode(space, (prefix + (current + (")")))).Value().Lookup("(value)");
            unit.GetInputs().Add(child);
            child.SetCategory(ModelGraph.Status.Value4);
            child.SetValue(new App.Blocks.QueueContent(this.queue));
            return new global::Expressions.MapReference(child);
        }

        public override String ToString()
        {
            return ("Queue.content(" + (this.queue + ")"));
        }
    }

    public partial class QueueContentStatsExpression : App.Expressions.SamplingTermBase
    {
        /// <summary>
        /// The queue expression whose content statistics are read; Gradient replaces it with its
        /// own gradient in a new instance.
        /// </summary>
        private global::CodeDomAdapters.Expression queue;
        public QueueContentStatsExpression(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// The derivative comes from a ChoiceExpression between an empty value and the constant 0,
        /// not from the constant alone as for Queue.content.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new App.Facility.ChoiceExpression(new App.Evaluation.EmptyValueTerm(), new App.FunctionTerms.ConstantReturn(0)).Derivative(unit);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new QueueContentStatsExpression(this.queue.Gradient(unit));
        }

        /// <summary>
        /// Boxed queues give LazyNested here, while the content and enqueue-count terms give
        /// SizedNested. Non-boxed queues fall back to Marker.Tertiary.
        /// </summary>
        public override ModelGraph.Marker Simplify()
        {
            if (ModelGraph.TypeMask.IsBoxed(this.queue.Simplify().Options()))
            {
                return (new ModelGraph.Marker(ModelGraph.TypeMask.LazyNested));
            } else
            {
                return ModelGraph.Marker.Tertiary;
            }
        }

        /// <summary>
        /// Same type check as Simplify, but a non-boxed queue raises InvalidTermException.
        /// </summary>
        public override ModelGraph.Marker Normalize()
        {
            if (ModelGraph.TypeMask.IsBoxed(this.queue.Normalize().Options()))
            {
                return (new ModelGraph.Marker(ModelGraph.TypeMask.LazyNested));
            } else
            {
                throw new global::CacheMetricExpressions.InvalidTermException(this.queue, "Expected the queue entity");
            }
        }

        /// <summary>
        /// Same text shape as the content term, except that the return line calls
        /// QueueContentStatsBlockExpression(r).
        /// </summary>
        public override String Describe(String indent)
        {
            return (String.Format("simulation.Bind({0}, function(r) {{\n" +
                "  return simulation.Return (TranslationOptionModule.QueueContentStatsBlockExpression (r));\n" +
                "}})", new object[] { this.queue.Describe(indent) }));
        }

        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes types)
        {
            return new ContentStatsEvaluation(this, types);
        }

        /// <summary>
        /// The indices go to the queue's indexed generator inside ContentStatsEvaluation.
        /// </summary>
        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices)
        {
            return new ContentStatsEvaluation(this, types, indices);
        }

        protected partial class ContentStatsEvaluation : CacheMetricExpressions.IRangeNode, Core.ICodeGenerator
        {
            private global::CacheMetricExpressions.ICeilOperator queueGenerator;
            public ContentStatsEvaluation(QueueContentStatsExpression expression, ModelGraph.SimulationCodeTypes types) { this.queueGenerator = ((CacheMetricExpressions.ICeilOperator)(expression.queue.CreateExpression(types))); }

            public ContentStatsEvaluation(QueueContentStatsExpression expression, ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices) { this.queueGenerator = ((CacheMetricExpressions.ICeilOperator)(expression.queue.CreateIndexedExpression(types, indices))); }

            /// <summary>
            /// The only rendering member of this evaluator. It passes the queue generator to the
            /// stats invoke builder for every call.
            /// </summary>
            public virtual System.CodeDom.CodeExpression GetPointerExpression(ModelGraph.SimulationCodeTypes types) { return CacheHoldingMetrics.ContentStatsInvokeBuilder.BuildContentStatsInvoke(types, this.queueGenerator); }
        }

        public override String ToString()
        {
            return ("Queue.contentStats(" + (this.queue + ")"));
        }
    }

    public partial class QueueContentStatsBlock : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// Starts at the default 0, so the first child is (queue-content-stats-0).
        /// </summary>
        private static long nextId;
        private global::CodeDomAdapters.Expression queue;
        public QueueContentStatsBlock(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            // Same context rule as QueueContentBlock. The derivative is the empty-or-zero choice
            // used by QueueContentStatsExpression.
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace().Equals(false) || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new App.Facility.ChoiceExpression(new App.Evaluation.EmptyValueTerm(), new App.FunctionTerms.ConstantReturn(0)).Derivative(unit);
        }

        /// <summary>
        /// Same steps as QueueContentBlock.Gradient, with the prefix (queue-content-stats-) and an
        /// App.Blocks.QueueContentStats value.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace().Equals(false) || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            ModelGraph.ChangeArgs space = unit.GetContext();
            String prefix = "(queue-content-stats-";
            long id = nextId;
            nextId = id + 1L;
            ModelGraph.DataUnit child;
            long current = id;
            child = new Models.TimerNode(space, (prefix + (current + (")")))).Value().Lookup("(value)");
            unit.GetInputs().Add(child);
            child.SetCategory(ModelGraph.Status.Value4);
            child.SetValue(new App.Blocks.QueueContentStats(this.queue));
            return new global::Expressions.MapReference(child);
        }

        public override String ToString()
        {
            return ("Queue.contentStats(" + (this.queue + ")"));
        }
    }

    public partial class QueueContentStatsFunction : App.Expressions.ComputationFunction
    {
        private global::CodeDomAdapters.Expression queue;
        public QueueContentStatsFunction(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// The context is tested in order: transact space first, then nested subspace. The Block
        /// branch runs only when neither holds, which matches the Block's assertion.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new QueueContentStatsExpression(this.queue).Derivative(unit);
            } else if (unit.GetContext().IsNestedTransactSubSpace())
            {
                // The error is returned as an expression value rather than thrown, so the caller
                // receives it in place of a result.
                return new App.Evaluation.ErrorMessage("The Queue.contentStats function cannot be nested within block computation");
            } else
            {
                return new QueueContentStatsBlock(this.queue).Derivative(unit);
            }
        }

        /// <summary>
        /// Same routing as Derivative; in the block branch each call creates a new child unit
        /// through QueueContentStatsBlock.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new QueueContentStatsExpression(this.queue).Gradient(unit);
            } else if (unit.GetContext().IsNestedTransactSubSpace())
            {
                return new App.Evaluation.ErrorMessage("The Queue.contentStats function cannot be nested within block computation");
            } else
            {
                return new QueueContentStatsBlock(this.queue).Gradient(unit);
            }
        }

        public override String ToString()
        {
            return ("Queue.contentStats(" + (this.queue + ")"));
        }
    }

    public partial class QueueContentFunction : App.Expressions.ComputationFunction
    {
        private global::CodeDomAdapters.Expression queue;
        public QueueContentFunction(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// Routes to QueueContentExpression in a transact space, to an ErrorMessage in a nested
        /// subspace, and to QueueContentBlock elsewhere.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new QueueContentExpression(this.queue).Derivative(unit);
            } else if (unit.GetContext().IsNestedTransactSubSpace())
            {
                return new App.Evaluation.ErrorMessage("The Queue.content function cannot be nested within block computation");
            } else
            {
                return new QueueContentBlock(this.queue).Derivative(unit);
            }
        }

        /// <summary>
        /// Gradient follows the same routing. Only the block branch adds a child unit to the graph.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new QueueContentExpression(this.queue).Gradient(unit);
            } else if (unit.GetContext().IsNestedTransactSubSpace())
            {
                return new App.Evaluation.ErrorMessage("The Queue.content function cannot be nested within block computation");
            } else
            {
                return new QueueContentBlock(this.queue).Gradient(unit);
            }
        }

        public override String ToString()
        {
            return ("Queue.content(" + (this.queue + ")"));
        }
    }

    public partial class QueueEnqueueCountExpression : App.Expressions.SamplingTermBase
    {
        private global::CodeDomAdapters.Expression queue;
        public QueueEnqueueCountExpression(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// Transact-space only, asserted as for the content term; the derivative is that of the
        /// constant 0.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new App.FunctionTerms.ConstantReturn(0).Derivative(unit);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Wraps the queue's gradient in a new enqueue-count term.
            return new QueueEnqueueCountExpression(this.queue.Gradient(unit));
        }

        /// <summary>
        /// Boxed queues give SizedNested; any other queue type gives Marker.Tertiary.
        /// </summary>
        public override ModelGraph.Marker Simplify()
        {
            if (ModelGraph.TypeMask.IsBoxed(this.queue.Simplify().Options()))
            {
                return (new ModelGraph.Marker(ModelGraph.TypeMask.SizedNested));
            } else
            {
                return ModelGraph.Marker.Tertiary;
            }
        }

        /// <summary>
        /// Non-boxed queues are rejected here with InvalidTermException.
        /// </summary>
        public override ModelGraph.Marker Normalize()
        {
            if (ModelGraph.TypeMask.IsBoxed(this.queue.Normalize().Options()))
            {
                return (new ModelGraph.Marker(ModelGraph.TypeMask.SizedNested));
            } else
            {
                throw new global::CacheMetricExpressions.InvalidTermException(this.queue, "Expected the queue entity");
            }
        }

        public override String Describe(String indent)
        {
            // The return line calls QueueEnqueueCountBlockExpression(r), with the queue's
            // description bound as in the other queue terms.
            return (String.Format("simulation.Bind({0}, function(r) {{\n" +
                "  return simulation.Return (TranslationOptionModule.QueueEnqueueCountBlockExpression (r));\n" +
                "}})", new object[] { this.queue.Describe(indent) }));
        }

        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes types)
        {
            return new EnqueueCountEvaluation(this, types);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices)
        {
            return new EnqueueCountEvaluation(this, types, indices);
        }

        protected partial class EnqueueCountEvaluation : CacheMetricExpressions.IRoundOperator, Core.ICodeGenerator
        {
            /// <summary>
            /// Cast to ICeilOperator when the evaluator is built; a queue generator of another type
            /// throws there.
            /// </summary>
            private global::CacheMetricExpressions.ICeilOperator queueGenerator;
            public EnqueueCountEvaluation(QueueEnqueueCountExpression expression, ModelGraph.SimulationCodeTypes types) { this.queueGenerator = ((CacheMetricExpressions.ICeilOperator)(expression.queue.CreateExpression(types))); }

            public EnqueueCountEvaluation(QueueEnqueueCountExpression expression, ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices) { this.queueGenerator = ((CacheMetricExpressions.ICeilOperator)(expression.queue.CreateIndexedExpression(types, indices))); }

            /// <summary>
            /// Converts the enqueue-count invocation from RenderNegated to double.
            /// </summary>
            public virtual System.CodeDom.CodeExpression Render5(ModelGraph.SimulationCodeTypes types) { return global::Model.ConvertHelper.ToDouble(this.RenderNegated(types)); }

            /// <summary>
            /// Builds the enqueue-count invocation from the queue's generator.
            /// </summary>
            public virtual System.CodeDom.CodeExpression RenderNegated(ModelGraph.SimulationCodeTypes types) { return CacheHoldingMetrics.EnqueueCountInvokeBuilder.BuildEnqueueCountInvoke(types, this.queueGenerator); }

            /// <summary>
            /// Converts the same invocation to boolean.
            /// </summary>
            public virtual System.CodeDom.CodeExpression RenderAlt(ModelGraph.SimulationCodeTypes types) { return global::Model.ConvertHelper.ToBoolean(this.RenderNegated(types)); }
        }

        public override String ToString()
        {
            return ("Queue.enqueueCount(" + (this.queue + ")"));
        }
    }

    public partial class QueueEnqueueCountBlock : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// Starts at the default 0, so the first child is (queue-enqueue-count-0).
        /// </summary>
        private static long nextId;
        private global::CodeDomAdapters.Expression queue;
        public QueueEnqueueCountBlock(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace().Equals(false) || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new App.FunctionTerms.ConstantReturn(0).Derivative(unit);
        }

        /// <summary>
        /// Creates a TimerNode child named (queue-enqueue-count-N), tags it with Status.Value4,
        /// gives it an App.Blocks.QueueEnqueueCount value and returns a MapReference to it.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace().Equals(false) || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            ModelGraph.ChangeArgs space = unit.GetContext();
            String prefix = "(queue-enqueue-count-";
            long id = nextId;
            nextId = id + 1L;
            ModelGraph.DataUnit child;
            long current = id;
            child = new Models.TimerNode(space, (prefix + (current + (")")))).Value().Lookup("(value)");
            unit.GetInputs().Add(child);
            child.SetCategory(ModelGraph.Status.Value4);
            child.SetValue(new App.Blocks.QueueEnqueueCount(this.queue));
            return new global::Expressions.MapReference(child);
        }

        public override String ToString()
        {
            return ("Queue.enqueueCount(" + (this.queue + ")"));
        }
    }

    public partial class QueueEnqueueCountFunction : App.Expressions.ComputationFunction
    {
        private global::CodeDomAdapters.Expression queue;
        public QueueEnqueueCountFunction(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// Transact space goes to QueueEnqueueCountExpression, nested subspace to an ErrorMessage,
        /// anything else to QueueEnqueueCountBlock.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new QueueEnqueueCountExpression(this.queue).Derivative(unit);
            } else if (unit.GetContext().IsNestedTransactSubSpace())
            {
                return new App.Evaluation.ErrorMessage("The Queue.enqueueCount function cannot be nested within block computation");
            } else
            {
                return new QueueEnqueueCountBlock(this.queue).Derivative(unit);
            }
        }

        /// <summary>
        /// Same routing as Derivative for the gradient.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new QueueEnqueueCountExpression(this.queue).Gradient(unit);
            } else if (unit.GetContext().IsNestedTransactSubSpace())
            {
                return new App.Evaluation.ErrorMessage("The Queue.enqueueCount function cannot be nested within block computation");
            } else
            {
                return new QueueEnqueueCountBlock(this.queue).Gradient(unit);
            }
        }

        public override String ToString()
        {
            return ("Queue.enqueueCount(" + (this.queue + ")"));
        }
    }

    public partial class QueueNonZeroEntryWaitTimeExpression : App.Expressions.SamplingTermBase
    {
        private global::CodeDomAdapters.Expression queue;
        public QueueNonZeroEntryWaitTimeExpression(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// The derivative is that of EmptyComputation, unlike the counting terms, which use the
        /// constant 0.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new App.Evaluation.EmptyComputation().Derivative(unit);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Wraps the queue's gradient in a new term of the same kind.
            return new QueueNonZeroEntryWaitTimeExpression(this.queue.Gradient(unit));
        }

        /// <summary>
        /// Boxed queues give LazyNested; any other queue type gives Marker.Tertiary.
        /// </summary>
        public override ModelGraph.Marker Simplify()
        {
            if (ModelGraph.TypeMask.IsBoxed(this.queue.Simplify().Options()))
            {
                return (new ModelGraph.Marker(ModelGraph.TypeMask.LazyNested));
            } else
            {
                return ModelGraph.Marker.Tertiary;
            }
        }

        /// <summary>
        /// Non-boxed queues are rejected here with InvalidTermException.
        /// </summary>
        public override ModelGraph.Marker Normalize()
        {
            if (ModelGraph.TypeMask.IsBoxed(this.queue.Normalize().Options()))
            {
                return (new ModelGraph.Marker(ModelGraph.TypeMask.LazyNested));
            } else
            {
                throw new global::CacheMetricExpressions.InvalidTermException(this.queue, "Expected the queue entity");
            }
        }

        public override String Describe(String indent)
        {
            // The return line calls QueueNonZeroEntryWaitTimeBlockExpression(r).
            return (String.Format("simulation.Bind({0}, function(r) {{\n" +
                "  return simulation.Return (TranslationOptionModule.QueueNonZeroEntryWaitTimeBlockExpression (r));\n" +
                "}})", new object[] { this.queue.Describe(indent) }));
        }

        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes types)
        {
            return new NonZeroEntryWaitTimeEvaluation(this, types);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices)
        {
            return new NonZeroEntryWaitTimeEvaluation(this, types, indices);
        }

        protected partial class NonZeroEntryWaitTimeEvaluation : CacheMetricExpressions.IMultiplyOperator, Core.ICodeGenerator
        {
            /// <summary>
            /// Cast to ICeilOperator when the evaluator is built.
            /// </summary>
            private global::CacheMetricExpressions.ICeilOperator queueGenerator;
            public NonZeroEntryWaitTimeEvaluation(QueueNonZeroEntryWaitTimeExpression expression, ModelGraph.SimulationCodeTypes types) { this.queueGenerator = ((CacheMetricExpressions.ICeilOperator)(expression.queue.CreateExpression(types))); }

            public NonZeroEntryWaitTimeEvaluation(QueueNonZeroEntryWaitTimeExpression expression, ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices) { this.queueGenerator = ((CacheMetricExpressions.ICeilOperator)(expression.queue.CreateIndexedExpression(types, indices))); }

            /// <summary>
            /// Render4 is the only rendering member here; it passes the queue generator to the
            /// non-zero wait invoke builder.
            /// </summary>
            public virtual System.CodeDom.CodeExpression Render4(ModelGraph.SimulationCodeTypes types) { return CacheHoldingMetrics.NonZeroWaitInvokeBuilder.BuildNonZeroWaitInvoke(types, this.queueGenerator); }
        }

        public override String ToString()
        {
            return ("Queue.nonZeroEntryWaitTime(" + (this.queue + ")"));
        }
    }

    public partial class QueueNonZeroEntryWaitTimeFunction : App.Expressions.ComputationFunction
    {
        private global::CodeDomAdapters.Expression queue;
        public QueueNonZeroEntryWaitTimeFunction(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// Transact space goes to the expression term and nested subspace to an ErrorMessage.
        /// Anywhere else the call goes to NonZeroEntryWaitTimeFunction with the same queue.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new QueueNonZeroEntryWaitTimeExpression(this.queue).Derivative(unit);
            } else if (unit.GetContext().IsNestedTransactSubSpace())
            {
                return new App.Evaluation.ErrorMessage("The Queue.nonZeroEntryWaitTime function cannot be nested within block computation");
            } else
            {
                return new NonZeroEntryWaitTimeFunction(this.queue).Derivative(unit);
            }
        }

        /// <summary>
        /// Same routing as Derivative for the gradient.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new QueueNonZeroEntryWaitTimeExpression(this.queue).Gradient(unit);
            } else if (unit.GetContext().IsNestedTransactSubSpace())
            {
                return new App.Evaluation.ErrorMessage("The Queue.nonZeroEntryWaitTime function cannot be nested within block computation");
            } else
            {
                return new NonZeroEntryWaitTimeFunction(this.queue).Gradient(unit);
            }
        }

        public override String ToString()
        {
            return ("Queue.nonZeroEntryWaitTime(" + (this.queue + ")"));
        }
    }

    public partial class QueueWaitTimeExpression : App.Expressions.SamplingTermBase
    {
        private global::CodeDomAdapters.Expression queue;
        public QueueWaitTimeExpression(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// Transact-space only; the derivative is that of EmptyComputation.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new App.Evaluation.EmptyComputation().Derivative(unit);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Wraps the queue's gradient in a new wait-time term.
            return new QueueWaitTimeExpression(this.queue.Gradient(unit));
        }

        /// <summary>
        /// Boxed queues give LazyNested; any other queue type gives Marker.Tertiary.
        /// </summary>
        public override ModelGraph.Marker Simplify()
        {
            if (ModelGraph.TypeMask.IsBoxed(this.queue.Simplify().Options()))
            {
                return (new ModelGraph.Marker(ModelGraph.TypeMask.LazyNested));
            } else
            {
                return ModelGraph.Marker.Tertiary;
            }
        }

        /// <summary>
        /// Non-boxed queues are rejected here with InvalidTermException.
        /// </summary>
        public override ModelGraph.Marker Normalize()
        {
            if (ModelGraph.TypeMask.IsBoxed(this.queue.Normalize().Options()))
            {
                return (new ModelGraph.Marker(ModelGraph.TypeMask.LazyNested));
            } else
            {
                throw new global::CacheMetricExpressions.InvalidTermException(this.queue, "Expected the queue entity");
            }
        }

        public override String Describe(String indent)
        {
            // The return line calls QueueWaitTimeBlockExpression(r).
            return (String.Format("simulation.Bind({0}, function(r) {{\n" +
                "  return simulation.Return (TranslationOptionModule.QueueWaitTimeBlockExpression (r));\n" +
                "}})", new object[] { this.queue.Describe(indent) }));
        }

        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes types)
        {
            return new WaitTimeEvaluation(this, types);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices)
        {
            return new WaitTimeEvaluation(this, types, indices);
        }

        protected partial class WaitTimeEvaluation : CacheMetricExpressions.IMultiplyOperator, Core.ICodeGenerator
        {
            private global::CacheMetricExpressions.ICeilOperator queueGenerator;
            public WaitTimeEvaluation(QueueWaitTimeExpression expression, ModelGraph.SimulationCodeTypes types) { this.queueGenerator = ((CacheMetricExpressions.ICeilOperator)(expression.queue.CreateExpression(types))); }

            public WaitTimeEvaluation(QueueWaitTimeExpression expression, ModelGraph.SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices) { this.queueGenerator = ((CacheMetricExpressions.ICeilOperator)(expression.queue.CreateIndexedExpression(types, indices))); }

            /// <summary>
            /// Render4 builds the wait-time invocation from the queue's generator.
            /// </summary>
            public virtual System.CodeDom.CodeExpression Render4(ModelGraph.SimulationCodeTypes types) { return CacheHoldingMetrics.WaitTimeInvokeBuilder.BuildWaitTimeInvoke(types, this.queueGenerator); }
        }

        public override String ToString()
        {
            return ("Queue.waitTime(" + (this.queue + ")"));
        }
    }

    public partial class QueueWaitTimeBlock : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// Starts at the default 0, so the first child is (queue-wait-time-0).
        /// </summary>
        private static long nextId;
        private global::CodeDomAdapters.Expression queue;
        public QueueWaitTimeBlock(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            // Outside a transact space or inside a nested subspace; the derivative is that of
            // EmptyComputation.
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace().Equals(false) || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new App.Evaluation.EmptyComputation().Derivative(unit);
        }

        /// <summary>
        /// Creates a TimerNode child, tags it with Status.Value4, gives it an
        /// App.Blocks.QueueWaitTime value and returns a MapReference to it.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            System.Diagnostics.Trace.Assert(unit.GetContext().IsTransactSpace().Equals(false) || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            ModelGraph.ChangeArgs space = unit.GetContext();
            String prefix = "(queue-wait-time-";
            long id = nextId;
            nextId = id + 1L;
            ModelGraph.DataUnit child;
            long current = id;
            // For id 2 the child is the (value) entry of a TimerNode named (queue-wait-time-2).
            child = new Models.TimerNode(space, (prefix + (current + (")")))).Value().Lookup("(value)");
            unit.GetInputs().Add(child);
            child.SetCategory(ModelGraph.Status.Value4);
            child.SetValue(new App.Blocks.QueueWaitTime(this.queue));
            return new global::Expressions.MapReference(child);
        }

        public override String ToString()
        {
            return ("Queue.waitTime(" + (this.queue + ")"));
        }
    }

    public partial class QueueWaitTimeFunction : App.Expressions.ComputationFunction
    {
        private global::CodeDomAdapters.Expression queue;
        public QueueWaitTimeFunction(CodeDomAdapters.Expression queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// Transact space goes to QueueWaitTimeExpression, nested subspace to an ErrorMessage,
        /// anything else to QueueWaitTimeBlock.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new QueueWaitTimeExpression(this.queue).Derivative(unit);
            } else if (unit.GetContext().IsNestedTransactSubSpace())
            {
                return new App.Evaluation.ErrorMessage("The Queue.waitTime function cannot be nested within block computation");
            } else
            {
                return new QueueWaitTimeBlock(this.queue).Derivative(unit);
            }
        }

        /// <summary>
        /// Same routing for the gradient; only the block branch adds a child unit.
        /// </summary>
        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new QueueWaitTimeExpression(this.queue).Gradient(unit);
            } else if (unit.GetContext().IsNestedTransactSubSpace())
            {
                return new App.Evaluation.ErrorMessage("The Queue.waitTime function cannot be nested within block computation");
            } else
            {
                return new QueueWaitTimeBlock(this.queue).Gradient(unit);
            }
        }

        public override String ToString()
        {
            // Example: a queue printing as q gives Queue.waitTime(q), the same text as
            // QueueWaitTimeExpression and QueueWaitTimeBlock produce.
            return ("Queue.waitTime(" + (this.queue + ")"));
        }
    }
}
