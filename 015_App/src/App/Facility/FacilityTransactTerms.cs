namespace App.Facility
{
    using Core = global::Core;
    using Core2 = global::Core2;
    /// <summary>
    /// The translation of the 'Facility.queueLength' function within the transact space.
    /// </summary>
    public class TotalHoldingTimeCore : App.Expressions.SamplingTermBase
    {
        private CodeDomAdapters.Expression facility;

        public TotalHoldingTimeCore(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        /// <summary>
        /// Valid only in the transact space; the value returned here is a zero count placeholder.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(Core2.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new App.Functions2.ConstantReturn(0).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(Core2.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new TotalHoldingTimeCore(facility.Gradient(ba));
        }

        public override Core2.Marker Simplify()
        {
            if (Core2.TypeMask.IsLooped(facility.Simplify().Options()))
            {
                return new Core2.Marker(Core2.TypeMask.SizedNested);
            }
            return Core2.Marker.Tertiary;
        }

        public override Core2.Marker Normalize()
        {
            if (Core2.TypeMask.IsLooped(facility.Normalize().Options()))
            {
                return new Core2.Marker(Core2.TypeMask.SizedNested);
            }
            throw new CacheMetricExpressions.InvalidTermException(facility, "Expected the facility entity");
        }

        public override string Describe(string ba)
        {
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityQueueLengthBlockExpression (r));\n}})", facility.Describe(ba));
        }

        public override Core.ICodeGenerator CreateExpression(Core2.SimulationCodeTypes ba)
        {
            return new TotalHoldingTimeCoreExpression(this, ba);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(Core2.SimulationCodeTypes ba, System.CodeDom.CodeExpression[] bb)
        {
            return new TotalHoldingTimeCoreExpression(this, ba, bb);
        }

        public override string ToString()
        {
            return "Facility.queueLength(" + facility + ")";
        }

        /// <summary>
        /// Code generator for the term; both constructors require the facility generator to
        /// implement IDivideOperator, or the cast throws.
        /// </summary>
        protected class TotalHoldingTimeCoreExpression : CacheMetricExpressions.IRoundOperator, Core.ICodeGenerator
        {
            private CacheMetricExpressions.IDivideOperator expression;

            public TotalHoldingTimeCoreExpression(TotalHoldingTimeCore ba, Core2.SimulationCodeTypes bb)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateExpression(bb);
            }

            public TotalHoldingTimeCoreExpression(TotalHoldingTimeCore ba, Core2.SimulationCodeTypes bb, System.CodeDom.CodeExpression[] bc)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateIndexedExpression(bb, bc);
            }

            public virtual System.CodeDom.CodeExpression Render5(Core2.SimulationCodeTypes ba)
            {
                return global::Model.ConvertHelper.ToDouble(RenderNegated(ba));
            }

            public virtual System.CodeDom.CodeExpression RenderNegated(Core2.SimulationCodeTypes ba)
            {
                return App.Generators.QueueCountExpressionBuilder.CreateExpression(ba, expression);
            }

            public virtual System.CodeDom.CodeExpression RenderAlt(Core2.SimulationCodeTypes ba)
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
        private CodeDomAdapters.Expression facility;

        public UtilisationCountCore(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        /// <summary>
        /// Valid only in the transact space; the value returned here is a zero count placeholder.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(Core2.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new App.Functions2.ConstantReturn(0).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(Core2.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new UtilisationCountCore(facility.Gradient(ba));
        }

        public override Core2.Marker Simplify()
        {
            if (Core2.TypeMask.IsLooped(facility.Simplify().Options()))
            {
                return new Core2.Marker(Core2.TypeMask.SizedNested);
            }
            return Core2.Marker.Tertiary;
        }

        public override Core2.Marker Normalize()
        {
            if (Core2.TypeMask.IsLooped(facility.Normalize().Options()))
            {
                return new Core2.Marker(Core2.TypeMask.SizedNested);
            }
            throw new CacheMetricExpressions.InvalidTermException(facility, "Expected the facility entity");
        }

        public override string Describe(string ba)
        {
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityUtilisationCountBlockExpression (r));\n}})", facility.Describe(ba));
        }

        public override Core.ICodeGenerator CreateExpression(Core2.SimulationCodeTypes ba)
        {
            return new UtilisationCountCoreExpression(this, ba);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(Core2.SimulationCodeTypes ba, System.CodeDom.CodeExpression[] bb)
        {
            return new UtilisationCountCoreExpression(this, ba, bb);
        }

        public override string ToString()
        {
            return "Facility.utilisationCount(" + facility + ")";
        }

        /// <summary>
        /// Code generator for the term; both constructors require the facility generator to
        /// implement IDivideOperator, or the cast throws.
        /// </summary>
        protected class UtilisationCountCoreExpression : CacheMetricExpressions.IRoundOperator, Core.ICodeGenerator
        {
            private CacheMetricExpressions.IDivideOperator expression;

            public UtilisationCountCoreExpression(UtilisationCountCore ba, Core2.SimulationCodeTypes bb)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateExpression(bb);
            }

            public UtilisationCountCoreExpression(UtilisationCountCore ba, Core2.SimulationCodeTypes bb, System.CodeDom.CodeExpression[] bc)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateIndexedExpression(bb, bc);
            }

            public virtual System.CodeDom.CodeExpression Render5(Core2.SimulationCodeTypes ba)
            {
                return global::Model.ConvertHelper.ToDouble(RenderNegated(ba));
            }

            public virtual System.CodeDom.CodeExpression RenderNegated(Core2.SimulationCodeTypes ba)
            {
                return App.Generators.UtilisationCountExpressionBuilder.CreateExpression(ba, expression);
            }

            public virtual System.CodeDom.CodeExpression RenderAlt(Core2.SimulationCodeTypes ba)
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
        private CodeDomAdapters.Expression facility;

        public UtilisationCountStatsCore(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        /// <summary>
        /// Valid only in the transact space; the value returned here is empty statistics with a zero count.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(Core2.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new ChoiceExpression(new App.Evaluation.EmptyValueTerm(), new App.Functions2.ConstantReturn(0)).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(Core2.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new UtilisationCountStatsCore(facility.Gradient(ba));
        }

        public override Core2.Marker Simplify()
        {
            if (Core2.TypeMask.IsLooped(facility.Simplify().Options()))
            {
                return new Core2.Marker(Core2.TypeMask.LazyNested);
            }
            return Core2.Marker.Tertiary;
        }

        public override Core2.Marker Normalize()
        {
            if (Core2.TypeMask.IsLooped(facility.Normalize().Options()))
            {
                return new Core2.Marker(Core2.TypeMask.LazyNested);
            }
            throw new CacheMetricExpressions.InvalidTermException(facility, "Expected the facility entity");
        }

        public override string Describe(string ba)
        {
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityUtilisationCountStatsBlockExpression (r));\n}})", facility.Describe(ba));
        }

        public override Core.ICodeGenerator CreateExpression(Core2.SimulationCodeTypes ba)
        {
            return new UtilisationCountStatsCoreExpression(this, ba);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(Core2.SimulationCodeTypes ba, System.CodeDom.CodeExpression[] bb)
        {
            return new UtilisationCountStatsCoreExpression(this, ba, bb);
        }

        public override string ToString()
        {
            return "Facility.utilisationCountStats(" + facility + ")";
        }

        /// <summary>
        /// Code generator for the term; both constructors require the facility generator to
        /// implement IDivideOperator, or the cast throws.
        /// </summary>
        protected class UtilisationCountStatsCoreExpression : CacheMetricExpressions.IRangeNode, Core.ICodeGenerator
        {
            private CacheMetricExpressions.IDivideOperator expression;

            public UtilisationCountStatsCoreExpression(UtilisationCountStatsCore ba, Core2.SimulationCodeTypes bb)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateExpression(bb);
            }

            public UtilisationCountStatsCoreExpression(UtilisationCountStatsCore ba, Core2.SimulationCodeTypes bb, System.CodeDom.CodeExpression[] bc)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateIndexedExpression(bb, bc);
            }

            public virtual System.CodeDom.CodeExpression GetPointerExpression(Core2.SimulationCodeTypes ba)
            {
                return App.Generators.UtilisationCountStatsExpressionBuilder.CreateExpression(ba, expression);
            }
        }
    }
}
