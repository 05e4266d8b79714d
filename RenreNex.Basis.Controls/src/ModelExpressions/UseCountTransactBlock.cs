/*
 * Represents Storage.useCount inside a transact space as a sampling term over a storage entity.
 * Derivative gives the derivative of ConstantReturn(0), while Gradient keeps the term and
 * transforms only its argument. Simplify and Normalize accept a named source and report
 * SizedNested. Unlike the total-wait-time block, code generation builds the value in
 * RenderNegated, and Render5 and RenderAlt convert that result to Double and Boolean.
 */
using System.CodeDom;
using System.Diagnostics;
using App.Expressions;
using App.FunctionTerms;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Model;

namespace ModelExpressions
{
    public class UseCountTransactBlock : SamplingTermBase
    {
        private readonly Expression source;

        public UseCountTransactBlock(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
			// The assert holds on the path from UseCountComputation, which builds this block only
			// in its transact-space branch.
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new ConstantReturn (0).Derivative (unit);
        }

        public override Expression Gradient(DataUnit unit)
        {
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Wrapping the transformed source keeps the use-count term in the gradient, whereas
            // Derivative collapses it to a constant.
            return new UseCountTransactBlock (source.Gradient (unit));
        }

        public override Marker Simplify()
        {
            // A source whose simplified mask is not named yields Marker.Tertiary rather than an
            // error.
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
            // The same check as Simplify, but a source that is not named throws
            // InvalidTermException naming the source.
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
            // The doubled braces are format escapes. The source's description is bound as r and
            // handed to the use-count block helper.
            return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageUseCountBlockExpression (r));\n}})", source.Describe(indent));
		}

        public override ICodeGenerator CreateExpression(SimulationCodeTypes unit)
		{
			return new UseCountExpression (this, unit);
		}

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes unit, CodeExpression[] parameters)
		{
			return new UseCountExpression (this, unit, parameters);
		}

		public override string ToString()
		{
			return "Storage.useCount(" + source + ")";
		}

		/// <summary>
		/// RenderNegated is the base rendering, and the other two renderings call it and add a
		/// conversion.
		/// </summary>
		protected class UseCountExpression : IRoundOperator, ICodeGenerator
		{
			private global::CacheMetricExpressions.ValueWrapper Operand;
			public UseCountExpression(UseCountTransactBlock parent, SimulationCodeTypes unit)
			{
				// Throws InvalidCastException at construction if the source's generator is not a
				// ValueWrapper.
				this.Operand = (ValueWrapper) parent.source.CreateExpression (unit);
			}

			public UseCountExpression(UseCountTransactBlock parent, SimulationCodeTypes unit, CodeExpression[] parameters)
			{
				this.Operand = (ValueWrapper) parent.source.CreateIndexedExpression (unit, parameters);
			}
            
            public virtual CodeExpression Render5(SimulationCodeTypes unit)
			{
				return ConvertHelper.ToDouble (RenderNegated (unit));
			}
            
			public virtual CodeExpression RenderNegated(SimulationCodeTypes unit)
			{
				return global::CacheMetricExpressions.UseCountExpression.Build (unit, Operand);
			}
            
            public virtual CodeExpression RenderAlt(SimulationCodeTypes unit)
			{
				return ConvertHelper.ToBoolean (RenderNegated (unit));
			}
		}
    }
}
