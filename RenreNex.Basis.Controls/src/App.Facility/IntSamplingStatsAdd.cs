/*
 * Builds a term that pairs a statistics operand with an item operand. Simplify and Normalize apply
 * the same operand-type rule: Simplify reports a failed rule as CounterDefaults.Error, while
 * Normalize throws. Describe emits script text that binds both operands before returning their
 * combination. Code generation goes through the nested binding, which converts each operand to
 * code and joins them in one add call.
 */
using ModelGraph;
using Core;
using App.Generators;
using CodeDomAdapters;
using CacheMetricExpressions;
using App.Expressions;
using Expressions;
using App.Blocks;
using Invocations;

namespace App.Facility {
	public partial class IntSamplingStatsAdd : SamplingTermBase {
		private global::CodeDomAdapters.Expression item;
		private global::CodeDomAdapters.Expression stats;
		public IntSamplingStatsAdd(Expression stats, Expression item) {
			this.stats = stats;
			this.item = item;
		}
		/// <summary>
		/// Derivative and Gradient rebuild the term with each operand mapped the same way, so the
		/// two-operand shape is kept.
		/// </summary>
		public override Expression Derivative(DataUnit target) {
			return new IntSamplingStatsAdd(stats.Derivative(target), item.Derivative(target));
		}
		public override Expression Gradient(DataUnit target) {
			return new IntSamplingStatsAdd(stats.Gradient(target), item.Gradient(target));
		}
		/// <summary>
		/// Requires TypeMask.IsWeak on stats and TypeMask.IsOptional on item; otherwise it returns
		/// CounterDefaults.Error rather than throwing.
		/// </summary>
		private TypeMask InferType(TypeMask statsType, TypeMask itemType) {
			if (!TypeMask.IsWeak(statsType)) {
				return CounterDefaults.Error;
			}
			if (!TypeMask.IsOptional(itemType)) {
				return CounterDefaults.Error;
			}
			return TypeMask.Weak;
		}
		/// <summary>
		/// Applies the same tests as InferType but throws InvalidTermException naming the failing
		/// operand, so Normalize stops at the first bad operand.
		/// </summary>
		private TypeMask CheckType(TypeMask statsType, TypeMask itemType) {
			if (!TypeMask.IsWeak(statsType)) {
				throw new InvalidTermException(stats, "The first argument must be an integer-based sampling statistics");
			}
			if (!TypeMask.IsOptional(itemType)) {
				throw new InvalidTermException(item, "The second argument must be a scalar");
			}
			return TypeMask.Weak;
		}
		public override Marker Simplify() {
			return new Marker(this.InferType(stats.Simplify().Options(), item.Simplify().Options()));
		}
		public override Marker Normalize() {
			return new Marker(this.CheckType(stats.Normalize().Options(), item.Normalize().Options()));
		}
		/// <summary>
		/// The doubled braces are string.Format escapes. The stats text binds to a, the item text
		/// binds to b, and ReturnCode supplies the body that combines them.
		/// </summary>
		public override string Describe(string source) {
			return string.Format("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }})}})", stats.Describe(source), item.Describe(source), ReturnCode());
		}
		private string ReturnCode() {
			return "simulation.Return(TranslationOptionModule.IntSamplingStatsAdd(a, b))";
		}
		public override ICodeGenerator CreateExpression(SimulationCodeTypes types) {
			return new IntSamplingStatsAddBinding(this, types);
		}
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices) {
			return new IntSamplingStatsAddBinding(this, types, indices);
		}
		public override string ToString() {
			return string.Concat(new string[]{"IntSamplingStats.add(", stats?.ToString(), ", ", item?.ToString(), ")"});
		}
		protected partial class IntSamplingStatsAddBinding : ISqrtOperator, ICodeGenerator {
			private global::CacheMetricExpressions.IRoundOperator itemCode;
			private global::CacheMetricExpressions.ISqrtOperator statsCode;
			/// <summary>
			/// The results of CreateExpression are cast through object to the operator interfaces;
			/// a generator of another type makes this constructor throw InvalidCastException.
			/// </summary>
			public IntSamplingStatsAddBinding(IntSamplingStatsAdd owner, SimulationCodeTypes types) {
				this.statsCode = (ISqrtOperator)(object)owner.stats.CreateExpression(types);
				itemCode = (IRoundOperator)(object)owner.item.CreateExpression(types);
			}
			/// <summary>
			/// Uses the same indices for both operands, so they are generated at matching
			/// positions.
			/// </summary>
			public IntSamplingStatsAddBinding(IntSamplingStatsAdd owner, SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices) {
				this.statsCode = (ISqrtOperator)(object)owner.stats.CreateIndexedExpression(types, indices);
				itemCode = (IRoundOperator)(object)owner.item.CreateIndexedExpression(types, indices);
			}
			public virtual System.CodeDom.CodeExpression Render3(SimulationCodeTypes types) {
				// Passes stats first and item second to the add call.
				return ElementAddGenerator.CreateAddIntCall(types, this.statsCode, itemCode);
			}
		}
	}
}
