using System.CodeDom;
using System.Diagnostics;
using App.Expressions;
using CacheMetricExpressions;
using CodeDomAdapters;
using ComputeNodes;
using Core;
using Core2;
using Model;

namespace ModelExpressions
{
    /// <summary>
    /// Block form of Storage.totalWaitTime, valid only in a transact space. Evaluation keeps the
    /// term symbolic; the value is produced only by the emitted script or code.
    /// </summary>
    public class TotalWaitTimeTransactBlock : SamplingTermBase
    {
        private readonly Expression source;

        public TotalWaitTimeTransactBlock(Expression source)
        {
            this.source = source;
        }

        public override Expression Evaluate(DataUnit unit)
        {
			// Trace.Assert only reports a wrong context. Execution then goes on and returns the
			// placeholder.
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Plain evaluation yields a zero placeholder of double type instead of a real wait
            // time.
            return new DoubleValueTerm (0d).Evaluate (unit);
        }

        public override Expression EvaluateInTransaction(DataUnit unit)
        {
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Rebuilds the block around the evaluated source, so the result is still a term that
            // is translated later.
            return new TotalWaitTimeTransactBlock (source.EvaluateInTransaction (unit));
        }

        public override Marker GetResultType()
        {
            // A named source, meaning a storage entity, gives the double-typed block result.
            // Anything else gives Marker.Tertiary, so type inference does not fail early.
            if (TypeMask.IsNamed (source.GetResultType ().Options ()))
            {
                return new Marker(TypeMask.OptionalNested);
            }
            else
            {
                return Marker.Tertiary;
            }
        }

        public override Marker GetValidatedResultType()
        {
            if (TypeMask.IsNamed (source.GetValidatedResultType ().Options ()))
            {
                return new Marker(TypeMask.OptionalNested);
            }
            else
            {
                // Unlike GetResultType, validation rejects a source that is not a storage entity.
                throw new InvalidTermException(source, "Expected the storage entity");
            }
        }

        public override string Translate(string indent)
		{
            // The doubled braces are escapes for string.Format. The source is bound as r, and the
            // block expression is built from r.
            return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageTotalWaitTimeBlockExpression (r));\n}})", source.Translate(indent));
		}

        public override ICodeGenerator CreateExpression(SimulationCodeTypes unit)
		{
			return new TotalWaitTimeExpression (this, unit);
		}

        public override ICodeGenerator CreateExpressionWithArguments(SimulationCodeTypes unit, CodeExpression[] parameters)
		{
			return new TotalWaitTimeExpression (this, unit, parameters);
		}

		public override string ToString()
		{
			return "Storage.totalWaitTime(" + source + ")";
		}

		/// <summary>
		/// Render5 is the primary rendering. The int and bool renderings convert its result.
		/// </summary>
		protected class TotalWaitTimeExpression : IRoundOperator, ICodeGenerator
		{
			public TotalWaitTimeExpression(TotalWaitTimeTransactBlock parent, SimulationCodeTypes unit)
			{
				this.Operand = (ValueWrapper) parent.source.CreateExpression (unit);
			}

			public TotalWaitTimeExpression(TotalWaitTimeTransactBlock parent, SimulationCodeTypes unit, CodeExpression[] parameters)
			{
				this.Operand = (ValueWrapper) parent.source.CreateExpressionWithArguments (unit, parameters);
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
