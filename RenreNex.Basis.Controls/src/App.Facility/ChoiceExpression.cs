/*
 * Builds a term that pairs a statistics operand with an item operand and, when one is supplied, a
 * third time operand. Simplify and Normalize apply the same operand-type rule: Simplify reports a
 * failed rule as CounterDefaults.Error, while Normalize throws. Describe emits script text that
 * binds both operands before returning their combination. CreateExpression and
 * CreateIndexedExpression hand the term to the nested binding, which turns each operand into code
 * and joins them in one three-argument add call.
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
	public partial class ChoiceExpression : SamplingTermBase {
		/// <summary>
		/// Set to null by the public two-argument constructor; the three-argument constructor,
		/// which Derivative and Gradient call, fills it.
		/// </summary>
		private global::CodeDomAdapters.Expression time;
		private global::CodeDomAdapters.Expression item;
		private global::CodeDomAdapters.Expression stats;
		protected ChoiceExpression(Expression stats, Expression item, Expression time) {
			this.stats = stats;
			this.item = item;
			this.time = time;
		}
		public ChoiceExpression(Expression stats, Expression item) {
			this.stats = stats;
			this.item = item;
			this.time = null;
		}
		/// <summary>
		/// Maps stats and item through Derivative and adds a time term from
		/// Expression.Spot.Gradient, so the result always carries a non-null time.
		/// </summary>
		public override Expression Derivative(DataUnit target) {
			return new ChoiceExpression(stats.Derivative(target), item.Derivative(target), Expression.Spot.Gradient(target));
		}
		/// <summary>
		/// Same shape as Derivative, but the time term comes from Expression.Zero.Gradient.
		/// </summary>
		public override Expression Gradient(DataUnit target) {
			return new ChoiceExpression(stats.Gradient(target), item.Gradient(target), Expression.Zero.Gradient(target));
		}
		/// <summary>
		/// Lenient twin of CheckType with the same two tests; Simplify uses it, so a failed test
		/// yields CounterDefaults.Error rather than an exception.
		/// </summary>
		private TypeMask InferType(TypeMask statsType, TypeMask itemType) {
			if (!TypeMask.IsLazy(statsType)) {
				return CounterDefaults.Error;
			}
			if (!TypeMask.IsOptional(itemType)) {
				return CounterDefaults.Error;
			}
			return TypeMask.Lazy;
		}
		/// <summary>
		/// Strict version used by Normalize; the exception names the operand that failed, stats
		/// before item.
		/// </summary>
		private TypeMask CheckType(TypeMask statsType, TypeMask itemType) {
			if (!TypeMask.IsLazy(statsType)) {
				throw new InvalidTermException(stats, "The first argument must be an integer-based timing statistics");
			}
			if (!TypeMask.IsOptional(itemType)) {
				throw new InvalidTermException(item, "The second argument must be a scalar");
			}
			return TypeMask.Lazy;
		}
		public override Marker Simplify() {
			return new Marker(this.InferType(stats.Simplify().Options(), item.Simplify().Options()));
		}
		public override Marker Normalize() {
			return new Marker(this.CheckType(stats.Normalize().Options(), item.Normalize().Options()));
		}
		public override string Describe(string source) {
			// The doubled braces are string.Format escapes for literal braces. The stats text
			// binds to a, the item text binds to b, and ReturnCode supplies the innermost body
			// that uses both.
			return string.Format("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }})}})", stats.Describe(source), item.Describe(source), ReturnCode());
		}
		private string ReturnCode() {
			return "simulation.Return(TranslationOptionModule.IntTimingStatsAdd(a, b))";
		}
		public override ICodeGenerator CreateExpression(SimulationCodeTypes types) {
			return new IntTimingStatsAddBinding(this, types);
		}
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices) {
			return new IntTimingStatsAddBinding(this, types, indices);
		}
		public override string ToString() {
			return string.Concat(new string[]{"IntTimingStats.add(", stats?.ToString(), ", ", item?.ToString(), ")"});
		}
		protected partial class IntTimingStatsAddBinding : IRangeNode, ICodeGenerator {
			private global::CacheMetricExpressions.IRangeNode statsCode;
			private global::CacheMetricExpressions.IRoundOperator timeCode;
			private global::CacheMetricExpressions.IRoundOperator itemCode;
			public IntTimingStatsAddBinding(ChoiceExpression owner, SimulationCodeTypes types) {
				this.statsCode = (IRangeNode)(object)owner.stats.CreateExpression(types);
				itemCode = (IRoundOperator)(object)owner.item.CreateExpression(types);
				// This reads owner.time, which only the three-argument constructor sets.
				this.timeCode = (IRoundOperator)(object)owner.time.CreateExpression(types);
			}
			/// <summary>
			/// Passes the same index array to every operand, so all three are generated at the same
			/// indexed position.
			/// </summary>
			public IntTimingStatsAddBinding(ChoiceExpression owner, SimulationCodeTypes types, System.CodeDom.CodeExpression[] indices) {
				this.statsCode = (IRangeNode)(object)owner.stats.CreateIndexedExpression(types, indices);
				itemCode = (IRoundOperator)(object)owner.item.CreateIndexedExpression(types, indices);
				this.timeCode = (IRoundOperator)(object)owner.time.CreateIndexedExpression(types, indices);
			}
			public virtual System.CodeDom.CodeExpression GetPointerExpression(SimulationCodeTypes types) {
				// Operand order is stats, item, then time.
				return SumAddGenerator.CreateAddThreeCall(types, this.statsCode, itemCode, this.timeCode);
			}
		}
	}
}
