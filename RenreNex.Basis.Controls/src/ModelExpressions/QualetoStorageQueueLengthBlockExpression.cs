/*
 * Builds the transact-space form of the storage queue length term. Derivative yields the
 * derivative of constant 0, Gradient rebuilds the same term over the source's gradient, and
 * Simplify and Normalize report a nested marker only when the source's options are named.
 * CreateExpression and CreateIndexedExpression wrap the source's code generator in a nested
 * binding, which renders a queue count expression and derives its double and boolean forms from
 * that one expression.
 */
using System.CodeDom;
using System.Diagnostics;
using App.Expressions;
using CacheMetricExpressions;
using CodeDomAdapters;
using ComputeNodes;
using Core;
using ModelGraph;
using Model;

namespace ModelExpressions
{
    /// <summary>
    /// Block form of Storage.queueLength, valid only in a transact space.
    /// </summary>
    public class QualetoStorageQueueLengthBlockExpression : SamplingTermBase
    {
        /// <summary>
        /// The storage expression whose queue is measured; the nested binding reads it through its
        /// parent to build the operand generator.
        /// </summary>
        private readonly Expression source;

        public QualetoStorageQueueLengthBlockExpression(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
			// Precondition: the unit's context must be a transact space; the computation form of
			// this term asserts the opposite case.
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // The derivative of the queue length is taken as that of constant 0.
            return new App.FunctionTerms.ConstantReturn (0).Derivative (unit);
        }

        public override Expression Gradient(DataUnit unit)
        {
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // The source is mapped first and then wrapped, so the result is this same term over
            // the transformed source.
            return new QualetoStorageQueueLengthBlockExpression (source.Gradient (unit));
        }

        public override Marker Simplify()
        {
            // A named source gives SizedNested; any other source is not rejected here but gets the
            // Tertiary marker.
            if (TypeMask.IsNamed (source.Simplify ().Options ()))
            {
                return new Marker(TypeMask.SizedNested);
            }
            else
            {
                return Marker.Tertiary;
            }
        }

        public override Marker Normalize()
        {
            // Unlike Simplify, any source whose normalized options are not named raises
            // InvalidTermException.
            if (TypeMask.IsNamed (source.Normalize ().Options ()))
            {
                return new Marker(TypeMask.SizedNested);
            }
            else
            {
                throw new InvalidTermException(source, "Expected the storage entity");
            }
        }

        public override string Describe(string indent)
		{
            // Doubled braces are literal braces in string.Format, so only {0} is replaced, here by
            // the source's description at the same indent.
            return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageQueueLengthBlockExpression (r));\n}})", source.Describe(indent));
		}

        public override ICodeGenerator CreateExpression(SimulationCodeTypes unit)
		{
			return new QualetoStorageQueueLengthBlockExpressionBinding (this, unit);
		}

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes unit, CodeExpression[] parameters)
		{
			return new QualetoStorageQueueLengthBlockExpressionBinding (this, unit, parameters);
		}

		public override string ToString()
		{
			return "Storage.queueLength(" + source + ")";
		}

		protected class QualetoStorageQueueLengthBlockExpressionBinding : IRoundOperator, ICodeGenerator
		{
			/// <summary>
			/// The cast needs the source's generator to be a ValueWrapper; any other generator type
			/// throws InvalidCastException when the binding is built.
			/// </summary>
			private global::CacheMetricExpressions.ValueWrapper Operand;
			public QualetoStorageQueueLengthBlockExpressionBinding(QualetoStorageQueueLengthBlockExpression parent, SimulationCodeTypes unit)
			{
				this.Operand = (ValueWrapper) parent.source.CreateExpression (unit);
			}

			public QualetoStorageQueueLengthBlockExpressionBinding(QualetoStorageQueueLengthBlockExpression parent, SimulationCodeTypes unit, CodeExpression[] parameters)
			{
				this.Operand = (ValueWrapper) parent.source.CreateIndexedExpression (unit, parameters);
			}

			public virtual CodeExpression Render5(SimulationCodeTypes unit)
			{
				// The double form converts the RenderNegated result rather than building a second
				// queue count expression.
				return ConvertHelper.ToDouble (RenderNegated (unit));
			}

			public virtual CodeExpression RenderNegated(SimulationCodeTypes unit)
			{
				// All three render methods rest on this expression, built from the unit and the
				// wrapped source operand.
				return global::CacheMetricExpressions.QueueCountExpression.Build (unit, Operand);
			}

			public virtual CodeExpression RenderAlt(SimulationCodeTypes unit)
			{
				// The boolean form converts the same queue count expression.
				return ConvertHelper.ToBoolean (RenderNegated (unit));
			}
		}
    }
}
