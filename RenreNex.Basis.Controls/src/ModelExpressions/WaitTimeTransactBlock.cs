/*
 * Represents Storage.waitTime inside a transact space as a sampling term over a storage entity.
 * Derivative gives the derivative of an EmptyComputation, while Gradient keeps the term and
 * transforms only its argument. Simplify and Normalize accept a named source and report
 * LazyNested. Code generation casts the source's generator to ValueWrapper and offers a single
 * rendering, Render4.
 */
using System.CodeDom;
using System.Diagnostics;
using App.Evaluation;
using App.Expressions;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;

namespace ModelExpressions
{
    public class WaitTimeTransactBlock : SamplingTermBase
    {
        private readonly Expression source;

        public WaitTimeTransactBlock(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
			// The assert holds on the path from WaitTimeComputation, which builds this block only
			// in its transact-space branch.
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new EmptyComputation().Derivative (unit);
        }

        public override Expression Gradient(DataUnit unit)
        {
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // The transformed source is wrapped again, so the wait-time term survives the
            // gradient.
            return new WaitTimeTransactBlock (source.Gradient (unit));
        }

        public override Marker Simplify()
        {
            // A source whose simplified mask is not named yields Marker.Tertiary, while Normalize
            // throws InvalidTermException for the same case.
            if (TypeMask.IsNamed (source.Simplify ().Options ()))
            {
                return new Marker(TypeMask.LazyNested);
            }
            else
            {
                return Marker.Tertiary;
            }
        }

        public override Marker Normalize()
        {
            if (TypeMask.IsNamed (source.Normalize ().Options ()))
            {
                return new Marker(TypeMask.LazyNested);
            }
            else
            {
                throw new InvalidTermException(source, "Expected the storage entity");
            }
        }

        public override string Describe(string indent)
		{
            // The doubled braces are format escapes. The source's description is bound as r and
            // passed to the wait-time block helper.
            return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageWaitTimeBlockExpression (r));\n}})", source.Describe(indent));
		}

        public override ICodeGenerator CreateExpression(SimulationCodeTypes unit)
		{
			return new WaitTimeExpression (this, unit);
		}

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes unit, CodeExpression[] parameters)
		{
			return new WaitTimeExpression (this, unit, parameters);
		}

		public override string ToString()
		{
			return "Storage.waitTime(" + source + ")";
		}

		protected class WaitTimeExpression : IMultiplyOperator, ICodeGenerator
		{
			private global::CacheMetricExpressions.ValueWrapper Operand;
			public WaitTimeExpression(WaitTimeTransactBlock parent, SimulationCodeTypes unit)
			{
				// Throws InvalidCastException at construction if the source's generator is not a
				// ValueWrapper.
				this.Operand = (ValueWrapper) parent.source.CreateExpression (unit);
			}

			public WaitTimeExpression(WaitTimeTransactBlock parent, SimulationCodeTypes unit, CodeExpression[] parameters)
			{
				this.Operand = (ValueWrapper) parent.source.CreateIndexedExpression (unit, parameters);
			}

			/// <summary>
			/// Passes the operand straight to the shared WaitTimeExpression builder, with no
			/// conversion applied.
			/// </summary>
			public virtual CodeExpression Render4(SimulationCodeTypes unit)
			{
				return global::CacheMetricExpressions.WaitTimeExpression.Build (unit, Operand);
			}
		}
    }
}
