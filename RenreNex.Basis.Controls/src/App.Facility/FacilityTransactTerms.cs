/*
 * Translates three facility statistics for units inside the transact space. Each term wraps a
 * facility expression. Gradient rebuilds the term over the facility's own Gradient, and Simplify
 * and Normalize type it from whether the facility's type is looped. Describe writes a
 * simulation.Bind text that applies a TranslationOptionModule block function to the facility, and
 * CreateExpression passes the facility's code to a nested generator. The two count generators
 * render through an App.Generators builder and convert its result to Double and Boolean, while the
 * stats generator only gives a pointer expression.
 */
namespace App.Facility
{
    using Core = global::Core;
    using ModelGraph = global::ModelGraph;
    /// <summary>
    /// The translation of the 'Facility.queueLength' function within the transact space.
    /// </summary>
    public class TotalHoldingTimeCore : App.Expressions.SamplingTermBase
    {
        /// <summary>
        /// The wrapped facility term; Normalize accepts it only when its type is looped, and its
        /// code generator must implement IDivideOperator.
        /// </summary>
        private CodeDomAdapters.Expression facility;

        public TotalHoldingTimeCore(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        /// <summary>
        /// Valid only in the transact space; the value returned here is a zero count placeholder.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            // Trace.Assert only reports a unit outside the transact space; the constant zero is
            // returned either way.
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new App.FunctionTerms.ConstantReturn(0).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Only the facility is translated for the unit. The result is a new term of the same
            // kind over the translated facility, and that term then does the typing and code
            // generation.
            return new TotalHoldingTimeCore(facility.Gradient(ba));
        }

        public override ModelGraph.Marker Simplify()
        {
            // Simplify never fails: a looped facility type gives SizedNested, and any other type
            // falls back to Tertiary.
            if (ModelGraph.TypeMask.IsLooped(facility.Simplify().Options()))
            {
                return new ModelGraph.Marker(ModelGraph.TypeMask.SizedNested);
            }
            return ModelGraph.Marker.Tertiary;
        }

        public override ModelGraph.Marker Normalize()
        {
            // Normalize makes the same check as Simplify, but a facility type that is not looped
            // throws InvalidTermException pointing at the facility term.
            if (ModelGraph.TypeMask.IsLooped(facility.Normalize().Options()))
            {
                return new ModelGraph.Marker(ModelGraph.TypeMask.SizedNested);
            }
            throw new CacheMetricExpressions.InvalidTermException(facility, "Expected the facility entity");
        }

        public override string Describe(string ba)
        {
            // The doubled braces become single braces through string.Format. With facility text f,
            // the output binds f to r and returns the block expression applied to r, over three
            // lines.
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityQueueLengthBlockExpression (r));\n}})", facility.Describe(ba));
        }

        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes ba)
        {
            return new TotalHoldingTimeCoreExpression(this, ba);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes ba, System.CodeDom.CodeExpression[] bb)
        {
            // The indexed form passes the index arguments on to the facility's own indexed code
            // generator.
            return new TotalHoldingTimeCoreExpression(this, ba, bb);
        }

        public override string ToString()
        {
            // For facility term f this prints "Facility.queueLength(f)".
            return "Facility.queueLength(" + facility + ")";
        }

        /// <summary>
        /// Builds the statistic's code from the facility's code generator. Each constructor's cast
        /// throws InvalidCastException if that generator does not implement IDivideOperator.
        /// </summary>
        protected class TotalHoldingTimeCoreExpression : CacheMetricExpressions.IRoundOperator, Core.ICodeGenerator
        {
            private CacheMetricExpressions.IDivideOperator expression;

            public TotalHoldingTimeCoreExpression(TotalHoldingTimeCore ba, ModelGraph.SimulationCodeTypes bb)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateExpression(bb);
            }

            public TotalHoldingTimeCoreExpression(TotalHoldingTimeCore ba, ModelGraph.SimulationCodeTypes bb, System.CodeDom.CodeExpression[] bc)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateIndexedExpression(bb, bc);
            }

            /// <summary>
            /// The Double and Boolean forms wrap the RenderNegated result in a conversion, so all
            /// three forms start from the same builder call.
            /// </summary>
            public virtual System.CodeDom.CodeExpression Render5(ModelGraph.SimulationCodeTypes ba)
            {
                return global::Model.ConvertHelper.ToDouble(RenderNegated(ba));
            }

            public virtual System.CodeDom.CodeExpression RenderNegated(ModelGraph.SimulationCodeTypes ba)
            {
                // The facility's generator goes to the queue-count builder unchanged, and the
                // builder produces the count expression.
                return App.Generators.QueueCountExpressionBuilder.CreateExpression(ba, expression);
            }

            public virtual System.CodeDom.CodeExpression RenderAlt(ModelGraph.SimulationCodeTypes ba)
            {
                return global::Model.ConvertHelper.ToBoolean(RenderNegated(ba));
            }
        }
    }

    /// <summary>
    /// The translation of the 'Facility.utilisationCount' function within the transact space.
    /// </summary>
    public class UtilisationCountCore : App.Expressions.SamplingTermBase
    {
        /// <summary>
        /// The wrapped facility term, with the same requirements as in the queue-length term: a
        /// looped type for Normalize and an IDivideOperator code generator.
        /// </summary>
        private CodeDomAdapters.Expression facility;

        public UtilisationCountCore(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        /// <summary>
        /// Valid only in the transact space; the value returned here is a zero count placeholder.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            // The assertion only reports a unit outside the transact space; the constant zero is
            // returned either way.
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new App.FunctionTerms.ConstantReturn(0).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Translates the facility for the unit and wraps it again, so the utilisation count is
            // generated by the new term.
            return new UtilisationCountCore(facility.Gradient(ba));
        }

        public override ModelGraph.Marker Simplify()
        {
            // A non-looped facility type gives Tertiary here instead of failing.
            if (ModelGraph.TypeMask.IsLooped(facility.Simplify().Options()))
            {
                return new ModelGraph.Marker(ModelGraph.TypeMask.SizedNested);
            }
            return ModelGraph.Marker.Tertiary;
        }

        public override ModelGraph.Marker Normalize()
        {
            // A facility type that is not looped throws, and the error points at the facility
            // term.
            if (ModelGraph.TypeMask.IsLooped(facility.Normalize().Options()))
            {
                return new ModelGraph.Marker(ModelGraph.TypeMask.SizedNested);
            }
            throw new CacheMetricExpressions.InvalidTermException(facility, "Expected the facility entity");
        }

        public override string Describe(string ba)
        {
            // Same Bind text as the queue-length term, but it applies the utilisation-count block
            // function to r.
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityUtilisationCountBlockExpression (r));\n}})", facility.Describe(ba));
        }

        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes ba)
        {
            return new UtilisationCountCoreExpression(this, ba);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes ba, System.CodeDom.CodeExpression[] bb)
        {
            // Index arguments go on to the facility's indexed code generator.
            return new UtilisationCountCoreExpression(this, ba, bb);
        }

        public override string ToString()
        {
            return "Facility.utilisationCount(" + facility + ")";
        }

        /// <summary>
        /// Takes the facility's generator as IDivideOperator; the cast throws InvalidCastException
        /// when the generator has another kind.
        /// </summary>
        protected class UtilisationCountCoreExpression : CacheMetricExpressions.IRoundOperator, Core.ICodeGenerator
        {
            private CacheMetricExpressions.IDivideOperator expression;

            public UtilisationCountCoreExpression(UtilisationCountCore ba, ModelGraph.SimulationCodeTypes bb)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateExpression(bb);
            }

            public UtilisationCountCoreExpression(UtilisationCountCore ba, ModelGraph.SimulationCodeTypes bb, System.CodeDom.CodeExpression[] bc)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateIndexedExpression(bb, bc);
            }

            /// <summary>
            /// Double and Boolean both convert the count produced by RenderNegated.
            /// </summary>
            public virtual System.CodeDom.CodeExpression Render5(ModelGraph.SimulationCodeTypes ba)
            {
                return global::Model.ConvertHelper.ToDouble(RenderNegated(ba));
            }

            public virtual System.CodeDom.CodeExpression RenderNegated(ModelGraph.SimulationCodeTypes ba)
            {
                // Only the builder differs from the queue-length generator: this one produces the
                // utilisation count.
                return App.Generators.UtilisationCountExpressionBuilder.CreateExpression(ba, expression);
            }

            public virtual System.CodeDom.CodeExpression RenderAlt(ModelGraph.SimulationCodeTypes ba)
            {
                return global::Model.ConvertHelper.ToBoolean(RenderNegated(ba));
            }
        }
    }

    /// <summary>
    /// The translation of the 'Facility.utilisationCountStats' function within the transact space.
    /// </summary>
    public class UtilisationCountStatsCore : App.Expressions.SamplingTermBase
    {
        /// <summary>
        /// The wrapped facility term, whose looped type decides the statistics' type.
        /// </summary>
        private CodeDomAdapters.Expression facility;

        public UtilisationCountStatsCore(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        /// <summary>
        /// Valid only in the transact space; the value returned here is empty statistics with a zero count.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // The constant is a ChoiceExpression of an empty value and zero, translated for the
            // unit as a whole.
            return new ChoiceExpression(new App.Evaluation.EmptyValueTerm(), new App.FunctionTerms.ConstantReturn(0)).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Rebuilds the stats term over the facility translated for the unit.
            return new UtilisationCountStatsCore(facility.Gradient(ba));
        }

        public override ModelGraph.Marker Simplify()
        {
            if (ModelGraph.TypeMask.IsLooped(facility.Simplify().Options()))
            {
                // Unlike the two count terms, a looped facility type gives LazyNested here.
                return new ModelGraph.Marker(ModelGraph.TypeMask.LazyNested);
            }
            return ModelGraph.Marker.Tertiary;
        }

        public override ModelGraph.Marker Normalize()
        {
            if (ModelGraph.TypeMask.IsLooped(facility.Normalize().Options()))
            {
                // A facility type that is not looped throws InvalidTermException pointing at the
                // facility term.
                return new ModelGraph.Marker(ModelGraph.TypeMask.LazyNested);
            }
            throw new CacheMetricExpressions.InvalidTermException(facility, "Expected the facility entity");
        }

        public override string Describe(string ba)
        {
            // Binds the facility text to r and returns the utilisation-count stats block function
            // applied to r.
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityUtilisationCountStatsBlockExpression (r));\n}})", facility.Describe(ba));
        }

        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes ba)
        {
            return new UtilisationCountStatsCoreExpression(this, ba);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes ba, System.CodeDom.CodeExpression[] bb)
        {
            return new UtilisationCountStatsCoreExpression(this, ba, bb);
        }

        public override string ToString()
        {
            return "Facility.utilisationCountStats(" + facility + ")";
        }

        /// <summary>
        /// Implements IRangeNode rather than IRoundOperator and offers only GetPointerExpression,
        /// so the statistics have no Double or Boolean form.
        /// </summary>
        protected class UtilisationCountStatsCoreExpression : CacheMetricExpressions.IRangeNode, Core.ICodeGenerator
        {
            private CacheMetricExpressions.IDivideOperator expression;

            public UtilisationCountStatsCoreExpression(UtilisationCountStatsCore ba, ModelGraph.SimulationCodeTypes bb)
            {
                // The cast throws InvalidCastException if the facility's generator does not
                // implement IDivideOperator.
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateExpression(bb);
            }

            public UtilisationCountStatsCoreExpression(UtilisationCountStatsCore ba, ModelGraph.SimulationCodeTypes bb, System.CodeDom.CodeExpression[] bc)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateIndexedExpression(bb, bc);
            }

            public virtual System.CodeDom.CodeExpression GetPointerExpression(ModelGraph.SimulationCodeTypes ba)
            {
                // The facility's generator is passed to the stats builder, whose result is
                // returned as the pointer expression.
                return App.Generators.UtilisationCountStatsExpressionBuilder.CreateExpression(ba, expression);
            }
        }
    }
}
