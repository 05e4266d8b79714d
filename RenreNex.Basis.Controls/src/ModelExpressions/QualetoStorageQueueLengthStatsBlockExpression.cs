/*
 * Builds the transact-space form of the storage queue length statistics term. Derivative is taken
 * from a choice between an empty value and constant 0, and Gradient rebuilds the term over the
 * source's gradient. Simplify and Normalize give LazyNested for a named source. The nested binding
 * wraps the source's code generator and produces a pointer expression for queue count statistics.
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
    /// Block form of Storage.queueLengthStats, valid only in a transact space.
    /// </summary>
    public class QualetoStorageQueueLengthStatsBlockExpression : SamplingTermBase
    {
        /// <summary>
        /// The storage expression whose queue statistics are read; the binding builds its operand
        /// from it.
        /// </summary>
        private readonly Expression source;

        public QualetoStorageQueueLengthStatsBlockExpression(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
			// Precondition: the unit's context must be a transact space; the computation form
			// asserts the complement.
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // The derivative comes from a choice whose first branch is an empty value and whose
            // second is constant 0.
            return new App.Facility.ChoiceExpression (new App.Evaluation.EmptyValueTerm (), new App.FunctionTerms.ConstantReturn (0)).Derivative (unit);
        }

        public override Expression Gradient(DataUnit unit)
        {
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // The source's gradient is computed first and then wrapped again in this term.
            return new QualetoStorageQueueLengthStatsBlockExpression (source.Gradient (unit));
        }

        public override Marker Simplify()
        {
            // Same test as the plain queue length term, but a named source yields LazyNested
            // instead of SizedNested.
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
            // Normalize throws InvalidTermException for any source whose options are not named,
            // where Simplify returns Tertiary instead.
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
            // Doubled braces survive string.Format as literal braces; only the source description
            // fills {0}.
            return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageQueueLengthStatsBlockExpression (r));\n}})", source.Describe(indent));
		}

        public override ICodeGenerator CreateExpression(SimulationCodeTypes unit)
		{
			return new QualetoStorageQueueLengthStatsBlockExpressionBinding (this, unit);
		}

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes unit, CodeExpression[] parameters)
		{
			return new QualetoStorageQueueLengthStatsBlockExpressionBinding (this, unit, parameters);
		}

		public override string ToString()
		{
			return "Storage.queueLengthStats(" + source + ")";
		}

		protected class QualetoStorageQueueLengthStatsBlockExpressionBinding : IRangeNode, ICodeGenerator
		{
			/// <summary>
			/// The cast needs the source's generator to be a ValueWrapper, otherwise constructing
			/// the binding throws InvalidCastException.
			/// </summary>
			private global::CacheMetricExpressions.ValueWrapper Operand;
			public QualetoStorageQueueLengthStatsBlockExpressionBinding(QualetoStorageQueueLengthStatsBlockExpression parent, SimulationCodeTypes unit)
			{
				this.Operand = (ValueWrapper) parent.source.CreateExpression (unit);
			}

			public QualetoStorageQueueLengthStatsBlockExpressionBinding(QualetoStorageQueueLengthStatsBlockExpression parent, SimulationCodeTypes unit, CodeExpression[] parameters)
			{
				this.Operand = (ValueWrapper) parent.source.CreateIndexedExpression (unit, parameters);
			}

			public virtual CodeExpression GetPointerExpression(SimulationCodeTypes unit)
			{
				// The binding's only output: a queue count statistics expression over the wrapped
				// operand, given through the IRangeNode pointer method.
				return global::CacheMetricExpressions.QueueCountStatsExpression.Build (unit, Operand);
			}
		}
    }
}
