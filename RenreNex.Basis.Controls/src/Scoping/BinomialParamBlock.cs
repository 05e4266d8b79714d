/*
 * Models a binomialParam random expression over p and n. It produces type markers, a script
 * string, CodeDom code through StatementBinomialDispatch and a BinomialParamPlan. Typing first
 * requires both arguments to be scalar by IsOption2, giving Tertiary or an InvalidTermException on
 * failure, and then defers to the RandomBaseExpression base. The emit calls and the plan's
 * references both go through StatementBinomialDispatch with the inherited source unit. The plan
 * switches to references indexed by the outputs when outputs are given and the context has a
 * layer.
 */
namespace Scoping
{
	using System;
	using System.CodeDom;
	using App.Blocks;
	using App.CodeGeneration;
	using App.Generators;
	using CacheMetricExpressions;
	using CodeDomAdapters;
	using ComputeNodes;
	using Core;
	using ModelGraph;
	using CodeGenerator = CodeDomAdapters.CodeGenerator;


	public partial class BinomialParamBlock : RandomBaseExpression {
		private global::CodeDomAdapters.Expression nBox;
		private global::CodeDomAdapters.Expression pBox;
		/// <summary>
		/// Both constructors set this to null; it is passed as the last argument of each dispatch
		/// call.
		/// </summary>
		private global::CodeDomAdapters.Expression argumentBox;

		protected BinomialParamBlock (DataUnit space, Expression p, Expression n) : base (space) {
			this.pBox = p;
			this.nBox = n;
			this.argumentBox = null;
		}

		public BinomialParamBlock (Expression p, Expression n) {
			this.pBox = p;
			this.nBox = n;
			this.argumentBox = null;
		}

		/// <summary>
		/// p and n are rebuilt with Derivative here and with Gradient in Prepend; both pass the
		/// unit to the base constructor.
		/// </summary>
		public override CodeGenerator Append (DataUnit space) {
			Expression p = this.pBox.Derivative (space);
			Expression n = this.nBox.Derivative (space);
			return new BinomialParamBlock (space, p, n);
		}

		public override CodeGenerator Prepend (DataUnit space) {
			Expression p = this.pBox.Gradient (space);
			Expression n = this.nBox.Gradient (space);
			return new BinomialParamBlock (space, p, n);
		}

		public override Marker ToDescriptor () {
			if (!this.pBox.Simplify ().IsOption2 ()) {
				return Marker.Tertiary;
			}
			if (!this.nBox.Simplify ().IsOption2 ()) {
				return Marker.Tertiary;
			}
			// The base decides the marker only once both arguments have passed the scalar check.
			return base.ToDescriptor ();
		}

		public override Marker ToReference () {
			if (!this.pBox.Normalize ().IsOption2 ()) {
				throw new InvalidTermException (this.pBox, "The argument must be a scalar expression");
			}
			if (!this.nBox.Normalize ().IsOption2 ()) {
				throw new InvalidTermException (this.nBox, "The argument must be a scalar expression");
			}
			return base.ToReference ();
		}

		public override System.String Translate (System.String dynamicSpace) {
			// p and n are bound under their own names, which the fixed text of
			// CreateComputationOption uses.
			return System.String.Format (
				"simulation.Bind({0}, function(p) {{ return simulation.Bind({1}, function(n) {{ return {2}; }}); }})",
				this.pBox.Describe (dynamicSpace),
				this.nBox.Describe (dynamicSpace),
				this.CreateComputationOption ());
		}

		private System.String CreateComputationOption () {
			return "simulation.Return(TranslationOptionModule.BinomialParam(p, n))";
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes space) {
			return new BinomialParamBlock.BinomialParamPlan (this, space);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes space, CodeExpression[] outputs) {
			return new BinomialParamBlock.BinomialParamPlan (this, space, outputs);
		}

		public override void EmitMember (CodeTypeMemberCollection decls, SimulationCodeTypes space, CodeGenOptions context) {
			// Emits variable and generator fields; EmitStatements adds their assignments and
			// EmitFinalization the variable update, while EmitStatementsAt and EmitInitialization
			// add nothing.
			StatementBinomialDispatch.AddVarAndGenFields (decls, space, context, this.source, this.pBox, this.nBox, this.argumentBox);
		}

		public override void EmitStatements (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
			StatementBinomialDispatch.AddVarAndGenAssignments (output, space, context, this.source, this.pBox, this.nBox, this.argumentBox);
		}

		public override void EmitStatementsAt (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context, int outputIndex) {
		}

		public override void EmitInitialization (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
		}

		public override void EmitFinalization (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
			StatementBinomialDispatch.AddVarUpdate (output, space, context, this.source, this.pBox, this.nBox, this.argumentBox);
		}

		public override Expression GetStatements () {
			return new BinomialParamTerm (this.pBox, this.nBox);
		}

		public override System.String ToString () {
			return "binomialParam(" + this.pBox + ", " + this.nBox + ")";
		}

		/// <summary>
		/// It represents translation settings for the ⟪binomialParam⟫ expression.
		/// </summary>
		protected partial class BinomialParamPlan : DistributionBindingBase, IRoundOperator, ICodeGenerator {
			/// <summary>
			/// Null when built through the two-argument constructor, so UseOutput is false.
			/// </summary>
			private System.CodeDom.CodeExpression[] output;
			private global::Scoping.BinomialParamBlock box;
			public BinomialParamPlan (BinomialParamBlock box, SimulationCodeTypes space) : this (box, space, null) {
			}

			public BinomialParamPlan (BinomialParamBlock box, SimulationCodeTypes space, CodeExpression[] output) {
				this.box = box;
				this.output = output;
			}

			/// <summary>
			/// True only when outputs were given and the source's context has a layer.
			/// </summary>
			private System.Boolean UseOutput () {
				return this.output != null && this.box.source.GetContext ().GetLayer () != null;
			}

			/// <summary>
			/// Each renderer returns the plain reference when UseOutput is false and the
			/// outputs-indexed reference otherwise; Render5, RenderNegated and RenderAlt give the
			/// plain, wrapped and scaled variable.
			/// </summary>
			public virtual CodeExpression Render5 (SimulationCodeTypes space) {
				if (!this.UseOutput ()) {
					return StatementBinomialDispatch.GetVarReference (space, this.box.source);
				}
				return StatementBinomialDispatch.GetIndexedVarReference (space, this.output, this.box.source);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes space) {
				if (!this.UseOutput ()) {
					return StatementBinomialDispatch.GetWrappedVarReference (space, this.box.source);
				}
				return StatementBinomialDispatch.GetWrappedIndexedVarReference (space, this.output, this.box.source);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes space) {
				if (!this.UseOutput ()) {
					return StatementBinomialDispatch.GetScaledVarReference (space, this.box.source);
				}
				return StatementBinomialDispatch.GetScaledIndexedVarReference (space, this.output, this.box.source);
			}

			/// <summary>
			/// The generator reference follows the same plain-or-indexed choice.
			/// </summary>
			public virtual CodeExpression CreateGenValue (SimulationCodeTypes space) {
				if (!this.UseOutput ()) {
					return StatementBinomialDispatch.GetGenReference (space, this.box.source);
				}
				return StatementBinomialDispatch.GetIndexedGenReference (space, this.output, this.box.source);
			}
		}
	}
}
