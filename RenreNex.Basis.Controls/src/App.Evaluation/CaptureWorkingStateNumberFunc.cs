/*
 * Translates Facility.captureCount applied to a facility expression, which is allowed only in the
 * transact space. Derivative and Gradient both assert that space: Derivative yields a constant
 * zero, and Gradient rebuilds the term over the facility's gradient. Simplify and Normalize derive
 * the type from the facility's options. The code generator wraps the facility's divide-operator
 * code in a capture-count call and converts it to double or boolean on demand.
 */
namespace App.Evaluation
{
    using Core = global::Core;
    using ModelGraph = global::ModelGraph;
    /// <summary>
    /// The translation of the 'Facility.captureCount' function within the transact space.
    /// </summary>
    public class CaptureWorkingStateNumberFunc : App.Expressions.SamplingTermBase
    {
        private CodeDomAdapters.Expression facility;

        public CaptureWorkingStateNumberFunc(CodeDomAdapters.Expression ba)
        {
            facility = ba;
        }

        /// <summary>
        /// Valid only in the transact space; the value returned here is a zero count placeholder.
        /// </summary>
        public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // The zero count comes from ConstantReturn's own Derivative, applied to the same unit.
            return new App.FunctionTerms.ConstantReturn(0).Derivative(ba);
        }

        public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit ba)
        {
            System.Diagnostics.Trace.Assert(ba.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Only the facility is transformed; the result is a new term of this same class, so
            // later steps still see Facility.captureCount.
            return new CaptureWorkingStateNumberFunc(facility.Gradient(ba));
        }

        public override ModelGraph.Marker Simplify()
        {
            // A looped facility type gives the sized nested marker; any other type yields Tertiary
            // here rather than an error.
            if (ModelGraph.TypeMask.IsLooped(facility.Simplify().Options()))
            {
                return new ModelGraph.Marker(ModelGraph.TypeMask.SizedNested);
            }
            return ModelGraph.Marker.Tertiary;
        }

        public override ModelGraph.Marker Normalize()
        {
            // Same test as Simplify, but a facility of any other type is rejected with an
            // InvalidTermException that names the facility term.
            if (ModelGraph.TypeMask.IsLooped(facility.Normalize().Options()))
            {
                return new ModelGraph.Marker(ModelGraph.TypeMask.SizedNested);
            }
            throw new CacheMetricExpressions.InvalidTermException(facility, "Expected the facility entity");
        }

        public override string Describe(string ba)
        {
            // Doubled braces are literal braces in string.Format, so only {0} is substituted: the
            // facility's own description under the same prefix.
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityCaptureCountBlockExpression (r));\n}})", facility.Describe(ba));
        }

        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes ba)
        {
            return new CaptureWorkingStateNumberFuncExpression(this, ba);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes ba, System.CodeDom.CodeExpression[] bb)
        {
            return new CaptureWorkingStateNumberFuncExpression(this, ba, bb);
        }

        public override string ToString()
        {
            return "Facility.captureCount(" + facility + ")";
        }

        protected class CaptureWorkingStateNumberFuncExpression : CacheMetricExpressions.IRoundOperator, Core.ICodeGenerator
        {
            /// <summary>
            /// The facility's generator is cast to IDivideOperator at construction, so a facility
            /// whose generator lacks that interface throws InvalidCastException there.
            /// </summary>
            private CacheMetricExpressions.IDivideOperator expression;

            public CaptureWorkingStateNumberFuncExpression(CaptureWorkingStateNumberFunc ba, ModelGraph.SimulationCodeTypes bb)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateExpression(bb);
            }

            public CaptureWorkingStateNumberFuncExpression(CaptureWorkingStateNumberFunc ba, ModelGraph.SimulationCodeTypes bb, System.CodeDom.CodeExpression[] bc)
            {
                expression = (CacheMetricExpressions.IDivideOperator)ba.facility.CreateIndexedExpression(bb, bc);
            }

            public virtual System.CodeDom.CodeExpression Render5(ModelGraph.SimulationCodeTypes ba)
            {
                // Render5 and RenderAlt start from the same capture-count call built by
                // RenderNegated and differ only in the conversion they apply.
                return global::Model.ConvertHelper.ToDouble(RenderNegated(ba));
            }

            public virtual System.CodeDom.CodeExpression RenderNegated(ModelGraph.SimulationCodeTypes ba)
            {
                return App.Generators.CaptureCountCodeBuilder.CreateCaptureCountCall(ba, expression);
            }

            public virtual System.CodeDom.CodeExpression RenderAlt(ModelGraph.SimulationCodeTypes ba)
            {
                return global::Model.ConvertHelper.ToBoolean(RenderNegated(ba));
            }
        }
    }
}
