using System;
using System.CodeDom;

using App.CodeGeneration;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Expressions;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes {

	/// <summary>
	/// The node that defines an expression for the storage average holding time.
	/// </summary>
	public class AverageHoldingTimeOption : ComputeNodeBase {
		/// <summary>
		/// The unit where the equation is declared.
		/// </summary>
		protected DataUnit Unit2;

		/// <summary>
		/// The storage expression.
		/// </summary>
		protected Expression Source;

		/// <summary>
		/// Initializes a new instance of the <see cref="AverageHoldingTimeOption"/> class.
		/// </summary>
		/// <param name="u">The unit where the equation is declared.</param>
		/// <param name="v">The storage expression.</param>
		protected AverageHoldingTimeOption(DataUnit u, Expression v) {
			this.Unit2 = u;
			this.Source = v;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AverageHoldingTimeOption"/> class.
		/// </summary>
		/// <param name="u">The storage expression.</param>
		public AverageHoldingTimeOption(Expression u) {
			// Unit2 stays null until Prepend creates the declared node, so the emit methods
			// receive null if called on an undeclared node.
			this.Unit2 = null;
			this.Source = u;
		}

		/// <summary>
		/// Returns the generator for the specified unit.
		/// </summary>
		/// <param name="u">The unit.</param>
		public override CodeGenerator Append(DataUnit u) {
			// Append gives a NaN constant, so the appended unit has no numeric value of its own.
			return new IExpressionEmitter(new DoubleValueTerm(double.NaN)).Append(u);
		}

		/// <summary>Return a new node declared in the specified unit.</summary>
		/// <param name="u">The unit where the current expression is declared.</param>
		public override CodeGenerator Prepend(DataUnit u) {
			// Prepend returns a new node bound to u with the source gradient; this instance is
			// left unchanged.
			return new AverageHoldingTimeOption(u, this.Source.Gradient(u));
		}

		/// <summary>
		/// Gets the equation type.
		/// </summary>
		public override Marker ToDescriptor() {
			// The descriptor tests the simplified source and falls back to Tertiary, while
			// ToReference tests the normalized source and throws, so the two can disagree on the
			// same source.
			if (TypeMask.IsNamed(Source.Simplify().Options())) {
				return new Marker(TypeMask.OptionalNested);
			} else {
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// Gets the equation init type.
		/// </summary>
		public override Marker ToReference() {
			if (TypeMask.IsNamed(Source.Normalize().Options())) {
				return new Marker(TypeMask.OptionalNested);
			}
			// The message is a literal rather than a resource string.
			throw new InvalidTermException(Source, "Expected the storage entity");
		}

		/// <summary>
		/// Translates this expression.
		/// </summary>
		/// <param name="pathsCount">The script variable that provides the item map.</param>
		public override string Translate(string pathsCount) {
			// The bound function returns the module's expression directly, without
			// simulation.Return as the smoothing script uses, so the module call supplies the
			// simulation value itself.
			return string.Format(@"simulation.Bind({0}, function(r) {{
  return TranslationOptionModule.StorageAverageHoldingTimeDynamicsExpression (r);
}})",
				Source.Describe(pathsCount));
		}

		/// <summary>
		/// Returns the code expressions of the node.
		/// </summary>
		/// <param name="u">The code types.</param>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes u) {
			return new AverageHoldingTimeCodeExpressions(this, u);
		}

		/// <summary>
		/// Returns the code expressions of the node.
		/// </summary>
		/// <param name="u">The code types.</param>
		/// <param name="args">The index arguments.</param>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes u, CodeExpression[] args) {
			return new AverageHoldingTimeCodeExpressions(this, u, args);
		}

		/// <summary>
		/// Declares the equation data.
		/// </summary>
		/// <param name="dt">The member collection.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitMember(CodeTypeMemberCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			StorageAverageCodeGen.EmitMember(dt, types, options, Unit2, Source);
		}

		/// <summary>
		/// Emits the equation statements.
		/// </summary>
		/// <param name="dt">The statement collection.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitStatements(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			StorageAverageCodeGen.EmitStatements(dt, types, options, Unit2, Source);
		}

		/// <summary>
		/// Emits the equation statements.
		/// </summary>
		/// <param name="dt">The statement collection.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		/// <param name="arg">The additional argument.</param>
		public override void EmitStatementsAt(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options, int arg) {
			StorageAverageCodeGen.EmitStatementsAt(dt, types, options, arg, Unit2, Source);
		}

		/// <summary>
		/// Emits the initialization statements.
		/// </summary>
		/// <param name="dt">The statement collection.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitInitialization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			StorageAverageCodeGen.EmitInitialization(dt, types, options, Unit2, Source);
		}

		/// <summary>
		/// Emits the finalization statements.
		/// </summary>
		/// <param name="dt">The statement collection.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitFinalization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			StorageAverageCodeGen.EmitFinalization(dt, types, options, Unit2, Source);
		}

		/// <summary>
		/// Gets the simulation block.
		/// </summary>
		public override Expression GetStatements() {
			// The runtime block is built from the source expression only; Unit2 is not used.
			return new StorageAverageHoldingTimeSelector(this.Source);
		}

		/// <summary>Return the string representation of this expression.</summary>
		public override string ToString() {
			return "Storage.averageHoldingTime(" + this.Source + ")";
		}

		/// <summary>
		/// Provides with the code expressions.
		/// </summary>
		protected class AverageHoldingTimeCodeExpressions : IRoundOperator, ICodeGenerator {
			private DataUnit Unit;

			/// <summary>
			/// Initializes a new instance of the <see cref="AverageHoldingTimeOption.AverageHoldingTimeCodeExpressions"/> class.
			/// </summary>
			/// <param name="u">The node.</param>
			/// <param name="v">The code types.</param>
			public AverageHoldingTimeCodeExpressions(AverageHoldingTimeOption u, SimulationCodeTypes v) {
				// Code types and index arguments are ignored, so indexed and unindexed uses render
				// the same expressions for the declaring unit.
				this.Unit = u.Unit2;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="AverageHoldingTimeOption.AverageHoldingTimeCodeExpressions"/> class.
			/// </summary>
			/// <param name="u">The node.</param>
			/// <param name="v">The code types.</param>
			/// <param name="w">The index arguments.</param>
			public AverageHoldingTimeCodeExpressions(AverageHoldingTimeOption u, SimulationCodeTypes v, CodeExpression[] w) {
				this.Unit = u.Unit2;
			}

			/// <summary>
			/// Returns an initial value expression.
			/// </summary>
			/// <param name="u">The code types.</param>
			public virtual CodeExpression Render5(SimulationCodeTypes u) {
				return StorageAverageCodeGen.GetInitialExpression(u, this.Unit);
			}

			/// <summary>
			/// Returns a continuous expression.
			/// </summary>
			/// <param name="u">The code types.</param>
			public virtual CodeExpression RenderNegated(SimulationCodeTypes u) {
				return StorageAverageCodeGen.GetContinuousExpression(u, this.Unit);
			}

			/// <summary>
			/// Returns budget expression.
			/// </summary>
			/// <param name="u">The code types.</param>
			public virtual CodeExpression RenderAlt(SimulationCodeTypes u) {
				return StorageAverageCodeGen.GetBudgetExpression(u, this.Unit);
			}

		}
	}
}
