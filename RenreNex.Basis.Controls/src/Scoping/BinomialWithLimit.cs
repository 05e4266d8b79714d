/*
 * Models a binomial random expression over p and n with an optional third argument. It produces
 * type markers, a script string, CodeDom code through StatementBinomialDispatch and a
 * BinomialWithLimitPlan. Typing requires p and n to be scalar by IsOption2 and then defers to the
 * ExpressionBase base. The argument goes to the base constructor and to every dispatch call.
 * GetStatements wraps the term in InitWrapper for an init-unit source, and ToString labels the
 * expression with the source's or its init unit's id.
 */
namespace Scoping
{
	using System;
	using System.CodeDom;
	using App.CodeGeneration;
	using App.Facility;
	using App.Generators;
	using CacheMetricExpressions;
	using CodeDomAdapters;
	using ComputeNodes;
	using Core;
	using ModelGraph;
	using CodeGenerator = CodeDomAdapters.CodeGenerator;


	public partial class BinomialWithLimit : App.Blocks.ExpressionBase {
		private global::CodeDomAdapters.Expression nBox;
		private global::CodeDomAdapters.Expression pBox;

		/// <summary>
		/// Only this constructor passes the unit to the base along with the argument.
		/// </summary>
		protected BinomialWithLimit (DataUnit space, Expression p, Expression n, Expression argument) : base (space, argument) {
			this.pBox = p;
			this.nBox = n;
		}
		
		/// <summary>
		/// Leaves the argument to the base class default.
		/// </summary>
		public BinomialWithLimit (Expression p, Expression n) {
			this.pBox = p;
			this.nBox = n;
		}

		public BinomialWithLimit (Expression p, Expression n, Expression argument) : base (argument) {
			this.pBox = p;
			this.nBox = n;
		}

		/// <summary>
		/// p and n are rebuilt with Derivative, the argument with Gradient; a null argument stays
		/// null rather than being rebuilt.
		/// </summary>
		public override CodeGenerator Append (DataUnit space) {
			Expression p = this.pBox.Derivative (space);
			Expression n = this.nBox.Derivative (space);
			if (this.argument == null) {
				return new BinomialWithLimit (space, p, n, null);
			}
			return new BinomialWithLimit (space, p, n, this.argument.Gradient (space));
		}

		/// <summary>
		/// Here all three parts are rebuilt with Gradient.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit space) {
			Expression p = this.pBox.Gradient (space);
			Expression n = this.nBox.Gradient (space);
			if (this.argument == null) {
				return new BinomialWithLimit (space, p, n, null);
			}
			return new BinomialWithLimit (space, p, n, this.argument.Gradient (space));
		}

		public override Marker ToDescriptor () {
			if (!this.pBox.Simplify ().IsOption2 ()) {
				return Marker.Tertiary;
			}
			if (!this.nBox.Simplify ().IsOption2 ()) {
				return Marker.Tertiary;
			}
			return base.ToDescriptor ();
		}

		/// <summary>
		/// Checks the normalized forms and names the failing argument, p before n.
		/// </summary>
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
			// p and n are bound under their own names, which CreateComputationOption's fixed text
			// uses.
			return System.String.Format (
				"simulation.Bind({0}, function(p) {{ return simulation.Bind({1}, function(n) {{ return {2}; }}); }})",
				this.pBox.Describe (dynamicSpace),
				this.nBox.Describe (dynamicSpace),
				this.CreateComputationOption ());
		}

		private System.String CreateComputationOption () {
			return "simulation.Return(TranslationOptionModule.Binomial(p, n))";
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes space) {
			return new BinomialWithLimit.BinomialWithLimitPlan (this, space);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes space, CodeExpression[] outputs) {
			return new BinomialWithLimit.BinomialWithLimitPlan (this, space, outputs);
		}

		public override void EmitMember (CodeTypeMemberCollection decls, SimulationCodeTypes space, CodeGenOptions context) {
			StatementBinomialDispatch.AddVarAndGenFields (decls, space, context, this.source, this.pBox, this.nBox, this.argument);
		}

		public override void EmitStatements (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
			StatementBinomialDispatch.AddVarAndGenAssignments (output, space, context, this.source, this.pBox, this.nBox, this.argument);
		}

		public override void EmitStatementsAt (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context, int outputIndex) {
			// Unlike BinomialParamBlock, this block emits statements for an output index and
			// routes initialization to AddUnsupportedVarStatement.
			StatementBinomialDispatch.AddVarAndGenAssignmentsAtZero (output, space, context, outputIndex, this.source, this.pBox, this.nBox, this.argument);
		}

		public override void EmitInitialization (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
			StatementBinomialDispatch.AddUnsupportedVarStatement (output, space, context, this.source, this.pBox, this.nBox, this.argument);
		}

		public override void EmitFinalization (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
			StatementBinomialDispatch.AddVarUpdate (output, space, context, this.source, this.pBox, this.nBox, this.argument);
		}

		public override Expression GetStatements () {
			// Reads source without a null check, so a source unit must be set here, whereas
			// ToString handles a null source.
			if (this.source.IsInitUnit ()) {
				return new InitWrapper (new BinomialWithOptionalTerm (this.pBox, this.nBox, this.argument));
			}
			return new BinomialWithOptionalTerm (this.pBox, this.nBox, this.argument);
		}

		public override System.String ToString () {
			// The argument is listed only when present, e.g. "(p, n)" or "(p, n, a)".
			System.String args = this.argument != null
				? "(" + this.pBox + ", " + this.nBox + ", " + this.argument + ")"
				: "(" + this.pBox + ", " + this.nBox + ")";
			// Example with args "(p, n)": no source gives "binomial (p, n)"; an init unit with id
			// 7 gives "init (binomial:7 (p, n))"; an ordinary unit with id 7 gives "binomial:7 (p,
			// n)". An init-owned source shows its init unit's id instead.
			if (this.source == null) {
				return "binomial " + args;
			}
			if (this.source.IsInitUnit ()) {
				return "init (binomial:" + this.source.GetId ().ToString () + " " + args + ")";
			}
			if (this.source.IsInitOwned ()) {
				return "binomial:" + this.source.GetInitUnit ().GetId ().ToString () + " " + args;
			}
			return "binomial:" + this.source.GetId ().ToString () + " " + args;
		}

		/// <summary>
		/// It represents translation settings for the ⟪binomial⟫ random expression.
		/// </summary>
		protected partial class BinomialWithLimitPlan : DistributionBindingBase, IRoundOperator, ICodeGenerator {
			/// <summary>
			/// Null through the two-argument constructor, which keeps UseOutput false.
			/// </summary>
			private System.CodeDom.CodeExpression[] output;
			private global::Scoping.BinomialWithLimit box;
			public BinomialWithLimitPlan (BinomialWithLimit box, SimulationCodeTypes space) : this (box, space, null) {
			}

			public BinomialWithLimitPlan (BinomialWithLimit box, SimulationCodeTypes space, CodeExpression[] output) {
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
			/// Each renderer gives the plain reference when UseOutput is false and the
			/// outputs-indexed one otherwise, as plain, wrapped or scaled variable.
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
