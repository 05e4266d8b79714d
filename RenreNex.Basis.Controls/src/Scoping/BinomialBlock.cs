/*
 * Models a binomial expression over p and n, rebuilt only for units in a transact space. It
 * produces a type marker, a script string, CodeDom members and statements, and a
 * BinomialBlockPlan. Both arguments must be scalar by IsOption2. ToDescriptor turns a failure into
 * Marker.Tertiary, ToReference throws, and success gives OptionalNested. Every emit hook calls
 * BinomialDispatch with the inherited expression, p and n. The plan reads values back through
 * BinomialDispatch with the same expression, and AssignPlan can consume them through
 * IRoundOperator.
 */
namespace Scoping
{
	using System;
	using System.CodeDom;
	using System.Diagnostics;
	using App.Blocks;
	using App.CodeGeneration;
	using App.Generators;
	using CacheMetricExpressions;
	using CodeDomAdapters;
	using ComputeNodes;
	using Core;
	using ModelGraph;
	using CodeGenerator = CodeDomAdapters.CodeGenerator;


	public partial class BinomialBlock : SpaceExpressionBase {
		private global::CodeDomAdapters.Expression nBox;
		private global::CodeDomAdapters.Expression pBox;

		protected BinomialBlock (DataUnit space, Expression p, Expression n) : base (space) {
			this.pBox = p;
			this.nBox = n;
		}
		
		public BinomialBlock (Expression p, Expression n) {
			this.pBox = p;
			this.nBox = n;
		}

		/// <summary>
		/// Trace.Assert requires the unit's context to be a transact space; Append rebuilds both
		/// arguments with Derivative, while Prepend uses Gradient.
		/// </summary>
		public override CodeGenerator Append (DataUnit space) {
			Trace.Assert (space.GetContext ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			return new BinomialBlock (space, this.pBox.Derivative (space), this.nBox.Derivative (space));
		}

		public override CodeGenerator Prepend (DataUnit space) {
			Trace.Assert (space.GetContext ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			return new BinomialBlock (space, this.pBox.Gradient (space), this.nBox.Gradient (space));
		}

		public override Marker ToDescriptor () {
			// p is checked first, so a non-scalar p yields Tertiary without n being simplified.
			if (!this.pBox.Simplify ().IsOption2 ()) {
				return Marker.Tertiary;
			}
			if (!this.nBox.Simplify ().IsOption2 ()) {
				return Marker.Tertiary;
			}
			return new Marker (TypeMask.OptionalNested);
		}

		public override Marker ToReference () {
			// Same checks on normalized forms, throwing with the failing argument, p before n.
			if (!this.pBox.Normalize ().IsOption2 ()) {
				throw new InvalidTermException (this.pBox, "The argument must be a scalar expression");
			}
			if (!this.nBox.Normalize ().IsOption2 ()) {
				throw new InvalidTermException (this.nBox, "The argument must be a scalar expression");
			}
			return new Marker (TypeMask.OptionalNested);
		}

		public override System.String Translate (System.String dynamicSpace) {
			// p is bound to a and n to b, the names the fixed text from CreateComputationOption
			// uses.
			return System.String.Format (
				"simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})",
				this.pBox.Describe (dynamicSpace),
				this.nBox.Describe (dynamicSpace),
				this.CreateComputationOption ());
		}

		private System.String CreateComputationOption () {
			return "simulation.Return(TranslationOptionModule.BinomialBlockExpression(a, b))";
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes space) {
			return new BinomialBlock.BinomialBlockPlan (this, space);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes space, CodeExpression[] outputs) {
			return new BinomialBlock.BinomialBlockPlan (this, space, outputs);
		}

		public override void EmitMember (CodeTypeMemberCollection decls, SimulationCodeTypes space, CodeGenOptions context) {
			BinomialDispatch.AddGeneratedField (decls, space, context, this.expression, this.pBox, this.nBox);
		}

		public override void EmitStatements (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
			BinomialDispatch.AddFieldAssignment (output, space, context, this.expression, this.pBox, this.nBox);
		}

		public override void EmitStatementsAt (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context, int outputIndex) {
			BinomialDispatch.AddFieldAssignmentAtZero (output, space, context, outputIndex, this.expression, this.pBox, this.nBox);
		}

		public override void EmitInitialization (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
			// Initialization is routed to AddUnsupportedStatement; finalization adds a field
			// update.
			BinomialDispatch.AddUnsupportedStatement (output, space, context, this.expression, this.pBox, this.nBox);
		}

		public override void EmitFinalization (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
			BinomialDispatch.AddFieldUpdate (output, space, context, this.expression, this.pBox, this.nBox);
		}

		public override Expression GetStatements () {
			return new BinomialWithOptionalTerm (this.pBox, this.nBox);
		}

		public override System.String ToString () {
			return "binomial(" + this.pBox + ", " + this.nBox + ")";
		}

		/// <summary>
		/// It represents translation settings for the ⟪binomial⟫ expression.
		/// </summary>
		protected partial class BinomialBlockPlan : DistributionBindingBase, IRoundOperator, ICodeGenerator {
			/// <summary>
			/// Copies of the block's arguments, taken at construction.
			/// </summary>
			private global::CodeDomAdapters.Expression nBox;
			private global::CodeDomAdapters.Expression pBox;
			/// <summary>
			/// Null when built through the two-argument constructor, which makes UseOutput false.
			/// </summary>
			private System.CodeDom.CodeExpression[] output;
			private global::Scoping.BinomialBlock box;
			public BinomialBlockPlan (BinomialBlock box, SimulationCodeTypes space) : this (box, space, null) {
			}

			public BinomialBlockPlan (BinomialBlock box, SimulationCodeTypes space, CodeExpression[] output) {
				this.box = box;
				this.pBox = box.pBox;
				this.nBox = box.nBox;
				this.output = output;
			}

			/// <summary>
			/// Indexed references are used only when outputs were supplied and the expression's
			/// context has a layer.
			/// </summary>
			private System.Boolean UseOutput () {
				return this.output != null && this.box.expression.GetContext ().GetLayer () != null;
			}

			/// <summary>
			/// Render5, RenderNegated and RenderAlt ignore the outputs and ask BinomialDispatch for
			/// the primary, secondary or tertiary value. AssignPlan uses Render5 for optional
			/// references and RenderNegated for sized ones.
			/// </summary>
			public virtual CodeExpression Render5 (SimulationCodeTypes space) {
				return BinomialDispatch.GetPrimaryValueExpression (space, this.box.expression, this.pBox, this.nBox);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes space) {
				return BinomialDispatch.GetSecondaryValueExpression (space, this.box.expression, this.pBox, this.nBox);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes space) {
				return BinomialDispatch.GetTertiaryValueExpression (space, this.box.expression, this.pBox, this.nBox);
			}

			/// <summary>
			/// Only the generator reference honours UseOutput, choosing the indexed or indexless
			/// field.
			/// </summary>
			public virtual CodeExpression CreateGenValue (SimulationCodeTypes space) {
				if (!this.UseOutput ()) {
					return BinomialDispatch.GetIndexlessFieldReference (space, this.box.expression);
				}
				return BinomialDispatch.GetIndexedFieldReference (space, this.output, this.box.expression);
			}
		}
	}
}
