/*
 * Models a binomial stream over two expressions, n and p. It produces a type marker, a script
 * string, a stream plan and an evaluation term. Both arguments must pass TypeMask.IsOptional to
 * give TypedFull: ToDescriptor returns Error otherwise, and ToReference throws and names the
 * failing argument. The block emits no code itself. BinomialStreamPlan casts both generators to
 * IRoundOperator and passes them to RandomBinomialMapGenerator as the stream's initial expression.
 */
namespace App.Translation
{
	using System;
	using System.CodeDom;
	using App.CodeGeneration;
	using App.Evaluation;
	using App.Expressions;
	using App.Generators;
	using CacheMetricExpressions;
	using CodeDomAdapters;
	using global::Core;
	using global::ModelGraph;
	using CodeGenerator = global::CodeDomAdapters.CodeGenerator;


	public partial class BinomialStreamBlock : ComputeNodeBase {
		private global::CodeDomAdapters.Expression pBox;
		private global::CodeDomAdapters.Expression nBox;
		/// <summary>
		/// Set only by Prepend, so blocks from the public constructor always produce a
		/// ProjectionTerm.
		/// </summary>
		private global::ModelGraph.DataUnit initSpace;

		protected BinomialStreamBlock (DataUnit space, Expression n, Expression p) {
			this.initSpace = space;
			this.nBox = n;
			this.pBox = p;
		}

		public BinomialStreamBlock (Expression n, Expression p) {
			this.initSpace = null;
			this.nBox = n;
			this.pBox = p;
		}

		public override CodeGenerator Append (DataUnit space) {
			// Does not use this block's arguments; it returns what an EmptyStream appends for the
			// unit.
			return new EmptyStream ().Append (space);
		}
		
		public override CodeGenerator Prepend (DataUnit space) {
			return new BinomialStreamBlock (space, this.nBox.Gradient (space), this.pBox.Gradient (space));
		}

		private TypeMask TypeCombinerDirect (TypeMask type, TypeMask compTyp) {
			if (TypeMask.IsOptional (type) && TypeMask.IsOptional (compTyp)) {
				return TypeMask.TypedFull;
			}
			return CounterDefaults.Error;
		}

		/// <summary>
		/// When both arguments fail, the error is reported against n, since p is blamed only after
		/// n has passed. Example: n optional and p not gives the second-argument error on pBox.
		/// </summary>
		private TypeMask TypeCombinerReverse (TypeMask type, TypeMask compTyp) {
			if (TypeMask.IsOptional (type) && TypeMask.IsOptional (compTyp)) {
				return TypeMask.TypedFull;
			}
			if (TypeMask.IsOptional (type)) {
				throw new InvalidTermException (this.pBox, "Expected the second argument to be a scalar expression");
			}
			throw new InvalidTermException (this.nBox, "Expected the first argument to be a scalar expression");
		}

		public override Marker ToDescriptor () {
			return new Marker (this.TypeCombinerDirect (this.nBox.Simplify ().Options (), this.pBox.Simplify ().Options ()));
		}

		public override Marker ToReference () {
			return new Marker (this.TypeCombinerReverse (this.nBox.Normalize ().Options (), this.pBox.Normalize ().Options ()));
		}

		public override System.String Translate (System.String dynamicSpace) {
			// n is bound to m1 and p to m2, keeping constructor order in the script.
			return System.String.Format (
				"simulation.Bind({0}, function(m1) {{\n  return simulation.Bind({1}, function(m2) {{\n    return simulation.Return (TranslationOptionModule.BinomialStream(m1, m2));\n  }})\n}})",
				this.nBox.Describe (dynamicSpace),
				this.pBox.Describe (dynamicSpace));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes space) {
			return new BinomialStreamBlock.BinomialStreamPlan (this, space);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes space, CodeExpression[] outputs) {
			return new BinomialStreamBlock.BinomialStreamPlan (this, space, outputs);
		}

		public override void EmitMember (CodeTypeMemberCollection decls, SimulationCodeTypes space, CodeGenOptions context) {
			// do nothing
		}

		public override void EmitStatements (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
			// do nothing
		}

		public override void EmitStatementsAt (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context, int outputIndex) {
			// do nothing
		}

		public override void EmitInitialization (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
			// do nothing
		}

		public override void EmitFinalization (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
			// do nothing
		}

		/// <summary>
		/// Inside an init unit the stream becomes an EmptyStreamExpression instead of a
		/// ProjectionTerm.
		/// </summary>
		public override Expression GetStatements () {
			if (this.initSpace == null || !this.initSpace.IsInitUnit ()) {
				// ProjectionTerm receives p before n, the reverse of the constructor order.
				return new App.Evaluation.ProjectionTerm (this.pBox, this.nBox);
			}
			return new EmptyStreamExpression ();
		}

		public override System.String ToString () {
			return "Stream.binomial(" + this.nBox + ", " + this.pBox + ")";
		}

		/// <summary>
		/// Represents a stream of 'binomial' expressions.
		/// </summary>
		protected partial class BinomialStreamPlan : CodeStreamBase, ICodeGenerator {
			private global::CacheMetricExpressions.IRoundOperator pExpression;
			private global::CacheMetricExpressions.IRoundOperator nExpression;
			public BinomialStreamPlan (BinomialStreamBlock box, SimulationCodeTypes space) {
				// Each cast throws InvalidCastException if the generator does not implement
				// IRoundOperator.
				this.nExpression = (IRoundOperator) box.nBox.CreateExpression (space);
				this.pExpression = (IRoundOperator) box.pBox.CreateExpression (space);
			}

			public BinomialStreamPlan (BinomialStreamBlock box, SimulationCodeTypes space, CodeExpression[] outputs) {
				this.nExpression = (IRoundOperator) box.nBox.CreateIndexedExpression (space, outputs);
				this.pExpression = (IRoundOperator) box.pBox.CreateIndexedExpression (space, outputs);
			}

			/// <summary>
			/// The generator also receives p before n.
			/// </summary>
			public virtual CodeExpression GetInitExpression (SimulationCodeTypes space) {
				return RandomBinomialMapGenerator.Generate (space, this.pExpression, this.nExpression);
			}
		}
	}
}
