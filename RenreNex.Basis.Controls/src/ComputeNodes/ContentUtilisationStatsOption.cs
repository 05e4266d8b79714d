using System;
using System.CodeDom;

using App.CodeGeneration;
using App.Evaluation;
using App.Facility;
using App.FunctionTerms;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Expressions;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes {

	/// <summary>
	/// The node that defines an expression for the storage content utilisation stats.
	/// </summary>
	public class ContentUtilisationStatsOption : ComputeNodeBase {
		/// <summary>
		/// The unit where the equation is declared.
		/// </summary>
		protected DataUnit Unit2;

		/// <summary>
		/// The storage expression.
		/// </summary>
		protected Expression Source;

		/// <summary>
		/// Initializes a new instance of the <see cref="ContentUtilisationStatsOption"/> class.
		/// </summary>
		/// <param name="u">The unit where the equation is declared.</param>
		/// <param name="v">The storage expression.</param>
		protected ContentUtilisationStatsOption(DataUnit u, Expression v) {
			this.Unit2 = u;
			this.Source = v;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ContentUtilisationStatsOption"/> class.
		/// </summary>
		/// <param name="u">The storage expression.</param>
		public ContentUtilisationStatsOption(Expression u) {
			this.Unit2 = null;
			this.Source = u;
		}

		/// <summary>
		/// Returns the generator for the specified unit.
		/// </summary>
		/// <param name="u">The unit.</param>
		public override CodeGenerator Append(DataUnit u) {
			// Append gives a choice of empty statistics and the constant 0, so an appended unit
			// starts with no recorded content.
			return new IExpressionEmitter(new ChoiceExpression(new EmptyTimingStats(), new ConstantReturn(0))).Append(u);
		}

		/// <summary>Return a new node declared in the specified unit.</summary>
		/// <param name="u">The unit where the current expression is declared.</param>
		public override CodeGenerator Prepend(DataUnit u) {
			// Prepend returns a new node bound to u with the source gradient; Unit2 is null until
			// then.
			return new ContentUtilisationStatsOption(u, this.Source.Gradient(u));
		}

		/// <summary>
		/// Gets the equation type.
		/// </summary>
		public override Marker ToDescriptor() {
			// The descriptor tests the simplified source and falls back to Tertiary, while
			// ToReference tests the normalized source and throws; LazyNested marks the statistics
			// type.
			if (TypeMask.IsNamed(Source.Simplify().Options())) {
				return new Marker(TypeMask.LazyNested);
			} else {
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// Gets the equation init type.
		/// </summary>
		public override Marker ToReference() {
			if (TypeMask.IsNamed(Source.Normalize().Options())) {
				return new Marker(TypeMask.LazyNested);
			}
			// The message is a literal rather than a resource string.
			throw new InvalidTermException(Source, "Expected the storage entity");
		}

		/// <summary>
		/// Translates this expression.
		/// </summary>
		/// <param name="pathsCount">The script variable that provides the item map.</param>
		public override string Translate(string pathsCount) {
			// As with the holding time, the module expression is returned without
			// simulation.Return.
			return string.Format(@"simulation.Bind({0}, function(r) {{
  return TranslationOptionModule.StorageContentUtilisationStatsDynamicsExpression (r);
}})",
				Source.Describe(pathsCount));
		}

		/// <summary>
		/// Returns the code expressions of the node.
		/// </summary>
		/// <param name="u">The code types.</param>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes u) {
			return new ContentUtilisationCodeExpressions(this, u);
		}

		/// <summary>
		/// Returns the code expressions of the node.
		/// </summary>
		/// <param name="u">The code types.</param>
		/// <param name="args">The index arguments.</param>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes u, CodeExpression[] args) {
			return new ContentUtilisationCodeExpressions(this, u, args);
		}

		/// <summary>
		/// Declares the equation data.
		/// </summary>
		/// <param name="dt">The member collection.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitMember(CodeTypeMemberCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			StorageContentCodeGen.EmitMember(dt, types, options, Unit2, Source);
		}

		/// <summary>
		/// Emits the equation statements.
		/// </summary>
		/// <param name="dt">The statement collection.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitStatements(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			StorageContentCodeGen.EmitStatements(dt, types, options, Unit2, Source);
		}

		/// <summary>
		/// Emits the equation statements.
		/// </summary>
		/// <param name="dt">The statement collection.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		/// <param name="arg">The additional argument.</param>
		public override void EmitStatementsAt(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options, int arg) {
			StorageContentCodeGen.EmitStatementsAt(dt, types, options, arg, Unit2, Source);
		}

		/// <summary>
		/// Emits the initialization statements.
		/// </summary>
		/// <param name="dt">The statement collection.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitInitialization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			StorageContentCodeGen.EmitInitialization(dt, types, options, Unit2, Source);
		}

		/// <summary>
		/// Emits the finalization statements.
		/// </summary>
		/// <param name="dt">The statement collection.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitFinalization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			StorageContentCodeGen.EmitFinalization(dt, types, options, Unit2, Source);
		}

		/// <summary>
		/// Gets the simulation block.
		/// </summary>
		public override Expression GetStatements() {
			// The runtime block uses only the source expression.
			return new StorageContentUtilisationStatsSelector(this.Source);
		}

		/// <summary>Return the string representation of this expression.</summary>
		public override string ToString() {
			return "Storage.contentUtilisationStats(" + this.Source + ")";
		}

		/// <summary>
		/// Provides with the code expressions.
		/// </summary>
		protected class ContentUtilisationCodeExpressions : IRangeNode, ICodeGenerator {
			private DataUnit Unit;

			/// <summary>
			/// Initializes a new instance of the <see cref="ContentUtilisationStatsOption.ContentUtilisationCodeExpressions"/> class.
			/// </summary>
			/// <param name="u">The node.</param>
			/// <param name="v">The code types.</param>
			public ContentUtilisationCodeExpressions(ContentUtilisationStatsOption u, SimulationCodeTypes v) {
				this.Unit = u.Unit2;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="ContentUtilisationStatsOption.ContentUtilisationCodeExpressions"/> class.
			/// </summary>
			/// <param name="u">The node.</param>
			/// <param name="v">The code types.</param>
			/// <param name="w">The index arguments.</param>
			public ContentUtilisationCodeExpressions(ContentUtilisationStatsOption u, SimulationCodeTypes v, CodeExpression[] w) {
				// Code types and index arguments are ignored; the statistics expression depends
				// only on the declaring unit.
				this.Unit = u.Unit2;
			}

			/// <summary>
			/// Returns the statistics expression.
			/// </summary>
			/// <param name="u">The code types.</param>
			public virtual CodeExpression GetPointerExpression(SimulationCodeTypes u) {
				return StorageContentCodeGen.GetContentStatsExpression(u, this.Unit);
			}

		}
	}

}
