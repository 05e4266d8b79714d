namespace BlockComputations
{
	public partial class FacilityUtilisationCountStats : global::Translation.ComputationBase
	{
		private global::ExpressionTree.Operand cix;
		private global::ExpressionSemantics.EvalContext ciw;
		/// <summary>
		/// Advance uses this to tie the copy to a unit; otherwise ciw stays null.
		/// </summary>
		protected
		FacilityUtilisationCountStats (global::ExpressionSemantics.EvalContext This, global::ExpressionTree.Operand arg)
		{
			this.ciw = This;
			this.cix = arg;
		}
		
		public FacilityUtilisationCountStats (global::ExpressionTree.Operand arg)
		{
			this.ciw = null;
			this.cix = arg;
		}
		
		/// <summary>
		/// Simplify the expression within the context of first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate (global::ExpressionSemantics.EvalContext unit)
		{
			// A fresh F.T sample is paired with the integer constant 0 in an
			// IntTimingStatsAddBlock; the argument is not read.
			global::ExpressionTree.Operand sample =
				(global::ExpressionTree.Operand)
				(new global::F.T ());
			
			global::ExpressionTree.ExpressionNode tmp =
				new global::StreamAndUnlinkExpressions.g
				 ((global::ExpressionTree.Operand)
				  (new global::Blocks.IntTimingStatsAddBlock
				   (sample,
				    (global::ExpressionTree.Operand)(new global::TypedExpressions.IntConstantExpression (0)))));
			
			// Resolving happens on the wrapper, so what comes back is whatever g yields in this
			// unit.
			return tmp.Generate (unit);
		}
		
		/// <summary>
		/// Duplicate the expression within the first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext unit)
		{
			// ciw on the copy is the unit that the emit steps and the binding pass on.
			return new global::BlockComputations.FacilityUtilisationCountStats (unit, cix.g (unit));
		}

		/// <summary>
		/// Get type restriction.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			// Probe form: ami for a non-facility argument, where GetFacilityKind raises a
			// CompilationError.
			if (global::ExpressionSemantics.ActionShape.L (cix.v ().A ())) {
				return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.are);
			} else {
				return global::ExpressionSemantics.TypeRef.ami;
			}
		}

		public override global::ExpressionSemantics.TypeRef ResolveSourceEntity()
		{
			if (global::ExpressionSemantics.ActionShape.L (cix.W().A())) {
				return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.are);
			} else {
				throw new global::ExpressionCompilation.CompilationError (cix, "Expected the facility entity");
			}
		}

		public override string BuildBindScript (string arg)
		{
			// The script binds the argument and hands it to the statistics function; doubled
			// braces are literal for string.Format.
			return string.Format (
				"simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityUtilisationCountStatsDynamicsExpression (r);\n}})",
				cix.a (arg));
		}

		/// <summary>
		/// Generate the expression.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression ()
		{
			return
				new FacilityUtilisationCountStatsBinding
				(this);
		}

		/// <summary>
		/// Generate the expression considering the instance index.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression (
			global::System.CodeDom.CodeExpression[] index)
		{
			return
				new FacilityUtilisationCountStatsBinding
				(this, index);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitTypeMembers (
			global::System.CodeDom.CodeTypeMemberCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			// The helpers in E get both fields; ciw is null for an expression made by the public
			// constructor.
			global::Translation.E.A (code, mode, this.ciw, this.cix);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitStatements (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::Translation.E.A (code, mode, this.ciw, this.cix);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode with the specified instance index.
		/// </summary>
		public override void EmitStatementsAt (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode,
			int index)
		{
			global::Translation.E.A (code, mode, index, this.ciw, this.cix);
		}

		/// <summary>
		/// Generate the expression in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitDeclarations (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::Translation.E.a (code, mode, this.ciw, this.cix);
		}

		public override void EmitPostStatements (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::Translation.E.B (code, mode, this.ciw, this.cix);
		}

		/// <summary>
		/// Get simplified representation.
		/// </summary>
		public override global::ExpressionTree.Operand ResolveBlock()
		{
			return new global::Blocks.m (cix);
		}

		public override string ToString ()
		{
			return "Facility.utilisationCountStats(" + cix + ")";
		}

		/// <summary>
		/// This binding defines only GetMainExpression, on top of CodeBuilderStatsBase.
		/// </summary>
		protected class FacilityUtilisationCountStatsBinding : global::d.CodeBuilderStatsBase, global::CodeExpressions.ValueExpression
		{
			private global::ExpressionSemantics.EvalContext A;
			public
			FacilityUtilisationCountStatsBinding (FacilityUtilisationCountStats This)
			{
				this.A = This.ciw;
			}

			public
			FacilityUtilisationCountStatsBinding (FacilityUtilisationCountStats This, global::System.CodeDom.CodeExpression[] index)
			{
				this.A = This.ciw;
			}
			
			public virtual global::System.CodeDom.CodeExpression GetMainExpression ()
			{
				return global::Translation.E.A (this.A);
			}
		}
	}
}
