/*
 * Represents Storage.totalWaitTime inside a transact space as a sampling term over a storage
 * entity. Derivative gives the derivative of 0d, while Gradient keeps the term and transforms only
 * its argument. Simplify and Normalize accept a named source and report OptionalNested. Code
 * generation casts the source's generator to ValueWrapper and builds the value once in Render5,
 * from which the Int32 and Boolean renderings are converted.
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
    public class TotalWaitTimeTransactBlock : SamplingTermBase
    {
        private readonly Expression source;

        public TotalWaitTimeTransactBlock(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
			// The assert holds on the path from TotalWaitTimeComputation, which builds this block
			// only in its transact-space branch.
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new DoubleValueTerm (0d).Derivative (unit);
        }

        public override Expression Gradient(DataUnit unit)
        {
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // The source is transformed and wrapped again, so the wait-time term survives the
            // gradient instead of collapsing to a constant as it does in Derivative.
            return new TotalWaitTimeTransactBlock (source.Gradient (unit));
        }

        public override Marker Simplify()
        {
            // A source whose simplified mask is not named yields Marker.Tertiary instead of an
            // error, while Normalize throws for the same case.
            if (TypeMask.IsNamed (source.Simplify ().Options ()))
            {
                return new Marker(TypeMask.OptionalNested);
            }
            else
            {
                return Marker.Tertiary;
            }
        }

        public override Marker Normalize()
        {
            // Normalize is the strict form of Simplify: the same check, with a failure surfacing
            // as InvalidTermException naming the source.
            if (TypeMask.IsNamed (source.Normalize ().Options ()))
            {
                return new Marker(TypeMask.OptionalNested);
            }
            else
            {
                throw new InvalidTermException(source, "Expected the storage entity");
            }
        }

        public override string Describe(string indent)
		{
            // The doubled braces escape literal braces in the format string. The source's
            // description is bound as r and passed to the block-expression helper.
            return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageTotalWaitTimeBlockExpression (r));\n}})", source.Describe(indent));
		}

        public override ICodeGenerator CreateExpression(SimulationCodeTypes unit)
		{
			return new TotalWaitTimeExpression (this, unit);
		}

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes unit, CodeExpression[] parameters)
		{
			return new TotalWaitTimeExpression (this, unit, parameters);
		}

		public override string ToString()
		{
			return "Storage.totalWaitTime(" + source + ")";
		}

		/// <summary>
		/// Render5 is the base rendering. RenderNegated and RenderAlt wrap it in Int32 and Boolean
		/// conversions respectively.
		/// </summary>
		protected class TotalWaitTimeExpression : IRoundOperator, ICodeGenerator
		{
			private global::CacheMetricExpressions.ValueWrapper Operand;
			public TotalWaitTimeExpression(TotalWaitTimeTransactBlock parent, SimulationCodeTypes unit)
			{
				// Throws InvalidCastException at construction if the source's generator is not a
				// ValueWrapper.
				this.Operand = (ValueWrapper) parent.source.CreateExpression (unit);
			}

			public TotalWaitTimeExpression(TotalWaitTimeTransactBlock parent, SimulationCodeTypes unit, CodeExpression[] parameters)
			{
				this.Operand = (ValueWrapper) parent.source.CreateIndexedExpression (unit, parameters);
			}
            
            public virtual CodeExpression Render5(SimulationCodeTypes unit)
			{
				return global::CacheMetricExpressions.TotalWaitTimeExpression.Build (unit, Operand);
			}
            
			public virtual CodeExpression RenderNegated(SimulationCodeTypes unit)
			{
				return ConvertHelper.ToInt32 (Render5 (unit));
			}
            
            public virtual CodeExpression RenderAlt(SimulationCodeTypes unit)
			{
				return ConvertHelper.ToBoolean (Render5 (unit));
			}
		}
    }
}
