/*
 * Models waiting on a signal computation, optionally storing its value under a name. It produces a
 * type marker, a script string, an AwaitPlan and a LabelTerm. The computation must pass
 * TypeMask.IsRanged: ToDescriptor reports a failure as Error, and ToReference throws. A null name
 * selects the unnamed forms of Translate and ToString. Otherwise the name travels unchanged into
 * the script text, the LabelTerm and AwaitMapGenerator.
 */
namespace App.Translation
{
	using System;
	using System.CodeDom;
	using App.CodeGeneration;
	using App.Evaluation;
	using App.Facility;
	using App.Generators;
	using CacheMetricExpressions;
	using CodeDomAdapters;
	using global::Core;
	using global::ModelGraph;
	using CodeGenerator = global::CodeDomAdapters.CodeGenerator;


	public partial class AwaitBlock : ComputeNodeBase {
		/// <summary>
		/// May be null, meaning the awaited value is not assigned to a name.
		/// </summary>
		private string name;
		private global::CodeDomAdapters.Expression computationBox;
		/// <summary>
		/// Set only through Prepend; null from the public constructor, which makes GetStatements
		/// return a LabelTerm.
		/// </summary>
		private global::ModelGraph.DataUnit initSpace;

		protected AwaitBlock (DataUnit space, Expression computation, System.String name) {
			this.initSpace = space;
			this.computationBox = computation;
			this.name = name;
		}

		public AwaitBlock (Expression computation, System.String name) {
			this.initSpace = null;
			this.computationBox = computation;
			this.name = name;
		}

		public override CodeGenerator Append (DataUnit space) {
			return new App.Blocks.ExpressionBuilder ().Append (space);
		}
		
		public override CodeGenerator Prepend (DataUnit space) {
			// Only the computation is rebuilt through Gradient; the name is kept as is.
			return new AwaitBlock (space, this.computationBox.Gradient (space), this.name);
		}

		/// <summary>
		/// Any ranged computation type gives TaggedOptional; every other type gives Error.
		/// </summary>
		private TypeMask TypeCombinerDirect (TypeMask compTyp) {
			if (TypeMask.IsRanged (compTyp)) {
				return TypeMask.TaggedOptional;
			}
			return CounterDefaults.Error;
		}

		/// <summary>
		/// Throwing twin of TypeCombinerDirect, used by ToReference on the normalized computation.
		/// </summary>
		private TypeMask TypeCombinerReverse (TypeMask compTyp) {
			if (TypeMask.IsRanged (compTyp)) {
				return TypeMask.TaggedOptional;
			}
			throw new InvalidTermException (this.computationBox, "Expected a signal expression");
		}

		public override Marker ToDescriptor () {
			return new Marker (this.TypeCombinerDirect (this.computationBox.Simplify ().Options ()));
		}

		public override Marker ToReference () {
			return new Marker (this.TypeCombinerReverse (this.computationBox.Normalize ().Options ()));
		}

		public override System.String Translate (System.String dynamicSpace) {
			// The name is pasted directly into the script as the first argument of
			// AwaitAssignBlock, with the bound value s second.
			if (this.name != null) {
				return System.String.Format (
					"simulation.Bind({0}, function(s) {{\n  return simulation.Return (TranslationOptionModule.AwaitAssignBlock({1}, s));\n}})", 
					this.computationBox.Describe (dynamicSpace),
					this.name);
			}
			return System.String.Format (
				"simulation.Bind({0}, function(s) {{\n  return simulation.Return (TranslationOptionModule.AwaitBlock(s));\n}})", 
				this.computationBox.Describe (dynamicSpace));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes space) {
			return new AwaitBlock.AwaitPlan (this, space);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes space, CodeExpression[] outputs) {
			return new AwaitBlock.AwaitPlan (this, space, outputs);
		}

		/// <summary>
		/// No member or statement code is emitted; the await code comes only from AwaitPlan.Render.
		/// </summary>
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
		/// Outside an init unit the await becomes a LabelTerm carrying the name. Inside
		/// one it becomes an IdentityBlock.
		/// </summary>
		public override Expression GetStatements () {
			if (this.initSpace == null || !this.initSpace.IsInitUnit ()) {
				return new App.Evaluation.LabelTerm (this.computationBox, this.name);
			}
			return new IdentityBlock ();
		}

		public override System.String ToString () {
			if (this.name == null) {
				return "Block.await (" + this.computationBox + ")";
			}
			return "Block.await (transact." + this.name + " <- " + this.computationBox + ")";
		}

		/// <summary>
		/// Represents translation settings for the ⟪await⟫ computations.
		/// </summary>
		protected partial class AwaitPlan : ISubtractOperator, ICodeGenerator {
			private CacheMetricExpressions.ExpressionBase computationExpression;
			private string valueName;
			public AwaitPlan (AwaitBlock box, SimulationCodeTypes space) {
				// The cast throws InvalidCastException if the computation's generator is not an
				// ExpressionBase.
				this.computationExpression = (CacheMetricExpressions.ExpressionBase) box.computationBox.CreateExpression (space);
				this.valueName = box.name;
			}

			public AwaitPlan (AwaitBlock box, SimulationCodeTypes space, CodeExpression[] outputs) {
				this.computationExpression = (CacheMetricExpressions.ExpressionBase) box.computationBox.CreateIndexedExpression (space, outputs);
				this.valueName = box.name;
			}

			/// <summary>
			/// Forwards the computation and the name, which may be null, to AwaitMapGenerator.
			/// </summary>
			public virtual CodeExpression Render (SimulationCodeTypes space) {
				return AwaitMapGenerator.Generate (space, this.computationExpression, valueName);
			}
		}
	}
}
