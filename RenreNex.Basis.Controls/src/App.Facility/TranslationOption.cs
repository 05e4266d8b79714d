/*
 * Translates the Facility functions queueLength, totalHoldingTime, utilisationCount,
 * utilisationCountStats and waitTime, plus finite, into model-graph expressions. Each dispatcher
 * class checks the data unit's context. In the transact space it delegates to a sampling or core
 * term, in a nested transact sub-space it returns an error message expression, and otherwise it
 * delegates to a block class. Block classes create a uniquely named timer node, take its "(value)"
 * unit, add it to the caller's inputs, store a block computation in it and return a reference to
 * it. Sampling terms also build code generators, which render through the generator builders.
 */
namespace App.Facility
{
    using Core = global::Core;
    using ModelGraph = global::ModelGraph;
    /// <summary>
    /// The translation of the 'Facility.queueLength' function.
    /// </summary>
    public class FacilityQueueLength : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// The facility argument expression, passed unchanged to whichever term the context
        /// selects.
        /// </summary>
        private CodeDomAdapters.Expression facility;

        public FacilityQueueLength(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            // The transact-space test comes first, so a context that reports both transact space
            // and a nested sub-space takes this path and not the error below.
            if (ba.GetContext().IsTransactSpace())
            {
                return new TotalHoldingTimeCore(facility).Derivative(ba);
            }
            // Reached only outside the transact space; a nested sub-space gets an error message
            // expression instead of a translation.
            if (ba.GetContext().IsNestedTransactSubSpace())
            {
                // nested in the block computation
                return new App.Evaluation.ErrorMessage("The Facility.queueLength function cannot be nested within block computation");
            }
            // Any other context is handled by the block term, which is built new on each call.
            return new QueueLengthBlockTerm(facility).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            // Same routing and the same order of checks as Derivative.
            if (ba.GetContext().IsTransactSpace())
            {
                return new TotalHoldingTimeCore(facility).Gradient(ba);
            }
            if (ba.GetContext().IsNestedTransactSubSpace())
            {
                // nested in the block computation
                return new App.Evaluation.ErrorMessage("The Facility.queueLength function cannot be nested within block computation");
            }
            return new QueueLengthBlockTerm(facility).Gradient(ba);
        }

        public override string ToString()
        {
            return "Facility.queueLength(" + facility + ")";
        }
    }

    /// <summary>
    /// The translation of the 'Facility.totalHoldingTime' function within the transact space.
    /// </summary>
    public class TotalHoldingTimeFunction : App.Expressions.SamplingTermBase
    {
        /// <summary>
        /// The facility expression; Gradient builds a new term over its gradient instead of
        /// changing this one.
        /// </summary>
        private CodeDomAdapters.Expression facility;

        public TotalHoldingTimeFunction(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            // Trace.Assert checks that this term is used only in the transact space, which is the
            // only context TotalHoldingTimeDispatcher sends here.
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // The derivative is the constant 0.0 term's own derivative and does not depend on the
            // facility.
            return new ComputeNodes.DoubleValueTerm(0.0d).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Returns a new term over the facility's gradient rather than a number, so the result
            // is still a totalHoldingTime term.
            return new TotalHoldingTimeFunction(facility.Gradient(ba));
        }

        public override ModelGraph.Marker Simplify()
        {
            // A looped option set on the simplified facility marks the term OptionalNested; any
            // other facility falls back to Tertiary without an error.
            if (ModelGraph.TypeMask.IsLooped(facility.Simplify().Options()))
            {
                return new ModelGraph.Marker(ModelGraph.TypeMask.OptionalNested);
            }
            return ModelGraph.Marker.Tertiary;
        }

        public override ModelGraph.Marker Normalize()
        {
            // Unlike Simplify, a facility whose normalized options are not looped is rejected with
            // InvalidTermException.
            if (ModelGraph.TypeMask.IsLooped(facility.Normalize().Options()))
            {
                return new ModelGraph.Marker(ModelGraph.TypeMask.OptionalNested);
            }
            throw new CacheMetricExpressions.InvalidTermException(facility, "Expected the facility entity");
        }

        public override string Describe(string ba)
        {
            // Doubled braces are string.Format escapes for literal braces: if
            // facility.Describe(ba) gives "f", the result starts "simulation.Bind(f, function(r)
            // {" and ends with a newline and "})".
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityTotalHoldingTimeBlockExpression (r));\n}})", facility.Describe(ba));
        }

        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes ba)
        {
            // The plain and indexed variants differ only in whether the facility's generator is
            // created with the index expressions.
            return new TotalHoldingTimeExpression(this, ba);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes ba, System.CodeDom.CodeExpression[] bb)
        {
            return new TotalHoldingTimeExpression(this, ba, bb);
        }

        public override string ToString()
        {
            return "Facility.totalHoldingTime(" + facility + ")";
        }

        /// <summary>
        /// Wraps the facility's code generator and renders it through
        /// TotalHoldingTimeExpressionBuilder; Render5 is the base rendering that the other two
        /// convert.
        /// </summary>
        protected class TotalHoldingTimeExpression : CacheMetricExpressions.IRoundOperator, Core.ICodeGenerator
        {
            private CacheMetricExpressions.IDivideOperator expression;

            public TotalHoldingTimeExpression(TotalHoldingTimeFunction ba, ModelGraph.SimulationCodeTypes bb)
            {
                // The cast requires the facility's generator to implement IDivideOperator; any
                // other generator throws InvalidCastException here, when the object is built, not
                // when it renders.
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateExpression(bb);
            }

            public TotalHoldingTimeExpression(TotalHoldingTimeFunction ba, ModelGraph.SimulationCodeTypes bb, System.CodeDom.CodeExpression[] bc)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateIndexedExpression(bb, bc);
            }

            public virtual System.CodeDom.CodeExpression Render5(ModelGraph.SimulationCodeTypes ba)
            {
                return App.Generators.TotalHoldingTimeExpressionBuilder.CreateExpression(ba, expression);
            }

            public virtual System.CodeDom.CodeExpression RenderNegated(ModelGraph.SimulationCodeTypes ba)
            {
                // Passes the base rendering through ConvertHelper.ToInt32; RenderAlt does the same
                // with ToBoolean.
                return global::Model.ConvertHelper.ToInt32(Render5(ba));
            }

            public virtual System.CodeDom.CodeExpression RenderAlt(ModelGraph.SimulationCodeTypes ba)
            {
                return global::Model.ConvertHelper.ToBoolean(Render5(ba));
            }
        }
    }

    /// <summary>
    /// The translation of the 'Facility.totalHoldingTime' function.
    /// </summary>
    public class TotalHoldingTimeBlock : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// Static, so all instances share one sequence; it starts at 0, so the first variable is
        /// named "(facility-total-holding-time-0)".
        /// </summary>
        private static long counter;

        private CodeDomAdapters.Expression facility;

        public TotalHoldingTimeBlock(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            // Requires a context outside the transact space or inside a nested sub-space; the
            // dispatcher sends only contexts that are neither of these.
            System.Diagnostics.Trace.Assert(!ba.GetContext().IsTransactSpace() || ba.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            // As with the transact-space term, the derivative is that of the constant 0.0, and no
            // variable is created.
            return new ComputeNodes.DoubleValueTerm(0.0d).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(!ba.GetContext().IsTransactSpace() || ba.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            // create the new variable
            ModelGraph.ChangeArgs x = ba.GetContext();
            // name += counter++ appends the current count and then increments it, so two calls in
            // a row get suffixes 0 and 1.
            string name = "(facility-total-holding-time-"; name += counter++;
            // The timer node is built on the unit's own context, and only its "(value)" unit is
            // kept.
            ModelGraph.DataUnit v1 = new Models.TimerNode(x, name + ")").Value().Lookup("(value)");
            ba.GetInputs().AddUnit(v1);

            // Category Value4 is set before the value, as in the other facility blocks;
            // FiniteBlock sets no category.
            v1.SetCategory(ModelGraph.Status.Value4);

            // The block computation receives the untranslated facility expression; the caller sees
            // only the reference returned below.
            v1.SetValue(new App.Blocks.FacilityTotalHoldingTime(facility));

            // return the reference to the variable
            return new global::Expressions.MapReference(v1);
        }

        public override string ToString()
        {
            return "Facility.totalHoldingTime(" + facility + ")";
        }
    }

    /// <summary>
    /// The translation of the 'Facility.totalHoldingTime' function, in the transact space or
    /// outside any block.
    /// </summary>
    public class TotalHoldingTimeDispatcher : App.Expressions.ComputationFunction
    {
        private CodeDomAdapters.Expression facility;

        public TotalHoldingTimeDispatcher(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            // Three-way routing: the transact space goes to TotalHoldingTimeFunction, a nested
            // sub-space to an error message, and any other context to TotalHoldingTimeBlock.
            if (ba.GetContext().IsTransactSpace())
            {
                return new TotalHoldingTimeFunction(facility).Derivative(ba);
            }
            if (ba.GetContext().IsNestedTransactSubSpace())
            {
                // nested in the block computation
                return new App.Evaluation.ErrorMessage("The Facility.totalHoldingTime function cannot be nested within block computation");
            }
            return new TotalHoldingTimeBlock(facility).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            if (ba.GetContext().IsTransactSpace())
            {
                return new TotalHoldingTimeFunction(facility).Gradient(ba);
            }
            if (ba.GetContext().IsNestedTransactSubSpace())
            {
                // nested in the block computation
                return new App.Evaluation.ErrorMessage("The Facility.totalHoldingTime function cannot be nested within block computation");
            }
            return new TotalHoldingTimeBlock(facility).Gradient(ba);
        }

        public override string ToString()
        {
            return "Facility.totalHoldingTime(" + facility + ")";
        }
    }

    /// <summary>
    /// The translation of the 'Facility.utilisationCountStats' function.
    /// </summary>
    public class UtilisationCountStatsBlock : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// Its own static counter, starting at 0 and separate from the other blocks' counters;
        /// names differ across blocks because each block uses its own prefix.
        /// </summary>
        private static long counter;

        private CodeDomAdapters.Expression facility;

        public UtilisationCountStatsBlock(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(!ba.GetContext().IsTransactSpace() || ba.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            // The derivative is that of a choice between an empty value and the constant 0, and no
            // new variable is created.
            return new ChoiceExpression(new App.Evaluation.EmptyValueTerm(), new App.FunctionTerms.ConstantReturn(0)).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(!ba.GetContext().IsTransactSpace() || ba.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            // create the new variable
            ModelGraph.ChangeArgs x = ba.GetContext();
            // The first call yields "(facility-utilisation-count-stats-0)" and the next one
            // "(facility-utilisation-count-stats-1)".
            string name = "(facility-utilisation-count-stats-"; name += counter++;
            ModelGraph.DataUnit v1 = new Models.TimerNode(x, name + ")").Value().Lookup("(value)");
            ba.GetInputs().AddUnit(v1);

            v1.SetCategory(ModelGraph.Status.Value4);

            // Stores a ConstraintUtilisationStats over the facility as the new variable's value.
            v1.SetValue(new App.Blocks.ConstraintUtilisationStats(facility));

            // return the reference to the variable
            return new global::Expressions.MapReference(v1);
        }

        public override string ToString()
        {
            return "Facility.utilisationCountStats(" + facility + ")";
        }
    }

    /// <summary>
    /// The translation of the 'Facility.utilisationCountStats' function.
    /// </summary>
    public class UtilisationCountStatsFunction : App.Expressions.ComputationFunction
    {
        private CodeDomAdapters.Expression facility;

        public UtilisationCountStatsFunction(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            // The transact space goes to UtilisationCountStatsCore; other contexts that are not
            // nested go to UtilisationCountStatsBlock.
            if (ba.GetContext().IsTransactSpace())
            {
                return new UtilisationCountStatsCore(facility).Derivative(ba);
            }
            if (ba.GetContext().IsNestedTransactSubSpace())
            {
                // nested in the block computation
                return new App.Evaluation.ErrorMessage("The Facility.utilisationCountStats function cannot be nested within block computation");
            }
            return new UtilisationCountStatsBlock(facility).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            if (ba.GetContext().IsTransactSpace())
            {
                return new UtilisationCountStatsCore(facility).Gradient(ba);
            }
            if (ba.GetContext().IsNestedTransactSubSpace())
            {
                // nested in the block computation
                return new App.Evaluation.ErrorMessage("The Facility.utilisationCountStats function cannot be nested within block computation");
            }
            return new UtilisationCountStatsBlock(facility).Gradient(ba);
        }

        public override string ToString()
        {
            return "Facility.utilisationCountStats(" + facility + ")";
        }
    }

    /// <summary>
    /// The translation of the 'Facility.utilisationCount' function.
    /// </summary>
    public class UtilisationCountFunction : App.Expressions.ComputationFunction
    {
        private CodeDomAdapters.Expression facility;

        public UtilisationCountFunction(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            if (ba.GetContext().IsTransactSpace())
            {
                // Delegates to UtilisationCountCore in the transact space and to
                // UtilisationCountBlockTerm outside it; both are built new on every call.
                return new UtilisationCountCore(facility).Derivative(ba);
            }
            if (ba.GetContext().IsNestedTransactSubSpace())
            {
                // nested in the block computation
                return new App.Evaluation.ErrorMessage("The Facility.utilisationCount function cannot be nested within block computation");
            }
            return new UtilisationCountBlockTerm(facility).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            if (ba.GetContext().IsTransactSpace())
            {
                return new UtilisationCountCore(facility).Gradient(ba);
            }
            if (ba.GetContext().IsNestedTransactSubSpace())
            {
                // nested in the block computation
                return new App.Evaluation.ErrorMessage("The Facility.utilisationCount function cannot be nested within block computation");
            }
            return new UtilisationCountBlockTerm(facility).Gradient(ba);
        }

        public override string ToString()
        {
            return "Facility.utilisationCount(" + facility + ")";
        }
    }

    /// <summary>
    /// The translation of the 'Facility.waitTime' function within the transact space.
    /// </summary>
    public class WaitTimeFunction : App.Expressions.SamplingTermBase
    {
        /// <summary>
        /// The facility expression; as in TotalHoldingTimeFunction, Gradient wraps its gradient in
        /// a new term.
        /// </summary>
        private CodeDomAdapters.Expression facility;

        public WaitTimeFunction(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // The derivative is that of an empty computation, where the totalHoldingTime term uses
            // the constant 0.0.
            return new App.Evaluation.EmptyComputation().Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new WaitTimeFunction(facility.Gradient(ba));
        }

        public override ModelGraph.Marker Simplify()
        {
            if (ModelGraph.TypeMask.IsLooped(facility.Simplify().Options()))
            {
                // A looped facility marks this term LazyNested, where TotalHoldingTimeFunction
                // uses OptionalNested.
                return new ModelGraph.Marker(ModelGraph.TypeMask.LazyNested);
            }
            return ModelGraph.Marker.Tertiary;
        }

        public override ModelGraph.Marker Normalize()
        {
            if (ModelGraph.TypeMask.IsLooped(facility.Normalize().Options()))
            {
                return new ModelGraph.Marker(ModelGraph.TypeMask.LazyNested);
            }
            // A facility that is not looped is an invalid term here, as in
            // TotalHoldingTimeFunction.Normalize.
            throw new CacheMetricExpressions.InvalidTermException(facility, "Expected the facility entity");
        }

        public override string Describe(string ba)
        {
            // Uses the same Bind template as totalHoldingTime but names
            // FacilityWaitTimeBlockExpression.
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityWaitTimeBlockExpression (r));\n}})", facility.Describe(ba));
        }

        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes ba)
        {
            return new WaitTimeExpression(this, ba);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes ba, System.CodeDom.CodeExpression[] bb)
        {
            return new WaitTimeExpression(this, ba, bb);
        }

        public override string ToString()
        {
            return "Facility.waitTime(" + facility + ")";
        }

        /// <summary>
        /// Offers a single rendering, Render4, through WaitTimeExpressionBuilder; the facility's
        /// generator must implement IDivideOperator, or the constructor's cast throws.
        /// </summary>
        protected class WaitTimeExpression : CacheMetricExpressions.IMultiplyOperator, Core.ICodeGenerator
        {
            private CacheMetricExpressions.IDivideOperator expression;

            public WaitTimeExpression(WaitTimeFunction ba, ModelGraph.SimulationCodeTypes bb)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateExpression(bb);
            }

            public WaitTimeExpression(WaitTimeFunction ba, ModelGraph.SimulationCodeTypes bb, System.CodeDom.CodeExpression[] bc)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateIndexedExpression(bb, bc);
            }

            public virtual System.CodeDom.CodeExpression Render4(ModelGraph.SimulationCodeTypes ba)
            {
                return App.Generators.WaitTimeExpressionBuilder.CreateExpression(ba, expression);
            }
        }
    }

    /// <summary>
    /// The translation of the 'Facility.waitTime' function.
    /// </summary>
    public class WaitTimeBlock : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// A static counter starting at 0, shared by all WaitTimeBlock instances.
        /// </summary>
        private static long counter;

        private CodeDomAdapters.Expression facility;

        public WaitTimeBlock(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(!ba.GetContext().IsTransactSpace() || ba.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            // As in WaitTimeFunction, the derivative is that of an empty computation.
            return new App.Evaluation.EmptyComputation().Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(!ba.GetContext().IsTransactSpace() || ba.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            // create the new variable
            ModelGraph.ChangeArgs x = ba.GetContext();
            // Gives "(facility-wait-time-0)" on the first call.
            string name = "(facility-wait-time-"; name += counter++;
            ModelGraph.DataUnit v1 = new Models.TimerNode(x, name + ")").Value().Lookup("(value)");
            ba.GetInputs().AddUnit(v1);

            v1.SetCategory(ModelGraph.Status.Value4);

            // Stores a ConstraintWaitTime over the facility as the new variable's value.
            v1.SetValue(new App.Blocks.ConstraintWaitTime(facility));

            // return the reference to the variable
            return new global::Expressions.MapReference(v1);
        }

        public override string ToString()
        {
            return "Facility.waitTime(" + facility + ")";
        }
    }

    /// <summary>
    /// The translation of the 'Facility.waitTime' function.
    /// </summary>
    public class WaitTimeDispatcher : App.Expressions.ComputationFunction
    {
        private CodeDomAdapters.Expression facility;

        public WaitTimeDispatcher(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            // The transact space goes to the sampling term WaitTimeFunction; other contexts that
            // are not nested go to WaitTimeBlock.
            if (ba.GetContext().IsTransactSpace())
            {
                return new WaitTimeFunction(facility).Derivative(ba);
            }
            if (ba.GetContext().IsNestedTransactSubSpace())
            {
                // nested in the block computation
                return new App.Evaluation.ErrorMessage("The Facility.waitTime function cannot be nested within block computation");
            }
            return new WaitTimeBlock(facility).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            if (ba.GetContext().IsTransactSpace())
            {
                return new WaitTimeFunction(facility).Gradient(ba);
            }
            if (ba.GetContext().IsNestedTransactSubSpace())
            {
                // nested in the block computation
                return new App.Evaluation.ErrorMessage("The Facility.waitTime function cannot be nested within block computation");
            }
            return new WaitTimeBlock(facility).Gradient(ba);
        }

        public override string ToString()
        {
            return "Facility.waitTime(" + facility + ")";
        }
    }

    /// <summary>
    /// The translation of the 'finite' function.
    /// </summary>
    public class FiniteBlock : App.Expressions.ComputationFunction
    {
        /// <summary>
        /// Starts at 1, unlike the facility block counters, so the first variable is "(finite-1)";
        /// the instance methods, Create and CreateNested all share it.
        /// </summary>
        private static long counter = 1L;

        private CodeDomAdapters.CodeGenerator computation;

        public FiniteBlock(CodeDomAdapters.CodeGenerator ba)
        {
            computation = ba;
        }

        /// <summary>
        /// Derivative and Gradient both build the same kind of variable from the stored generator,
        /// and each call makes a new one.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            return Build(ba, computation);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            return Build(ba, computation);
        }

        /// <summary>
        /// Create and CreateNested both just call Build, so callers can translate without an
        /// instance.
        /// </summary>
        public static CodeDomAdapters.Expression Create(ModelGraph.DataUnit ba, CodeDomAdapters.CodeGenerator bb)
        {
            return Build(ba, bb);
        }

        public static CodeDomAdapters.Expression CreateNested(ModelGraph.DataUnit ba, CodeDomAdapters.CodeGenerator bb)
        {
            return Build(ba, bb);
        }

        /// <summary>
        /// Unlike the facility blocks, sets no category on the variable and wraps the generator in
        /// a ReferenceComputation over the variable's own init unit.
        /// </summary>
        private static CodeDomAdapters.Expression Build(ModelGraph.DataUnit ba, CodeDomAdapters.CodeGenerator bb)
        {
            // create the new variable
            ModelGraph.ChangeArgs x = ba.GetContext();
            string name = "(finite-"; name += counter++;
            ModelGraph.DataUnit v = new Models.TimerNode(x, name + ")").Value().Lookup("(value)");
            ba.GetInputs().AddUnit(v);

            v.SetValue(new App.Blocks.ReferenceComputation(v.GetInitUnit(), bb));

            // return the variable
            return new global::Expressions.MapReference(v);
        }

        public override string ToString()
        {
            return "finite (" + computation + ")";
        }
    }
}
