namespace BlockComputations
{
	public partial class FacilityUtilisationCount : global::Translation.ComputationBase
	{
		private global::ExpressionTree.Operand cit;
		private global::ExpressionSemantics.EvalContext cis;
		/// <summary>
		/// Only Advance calls this, to bind the copy to a unit; the public constructor sets cis to
		/// null.
		/// </summary>
		protected
		FacilityUtilisationCount (global::ExpressionSemantics.EvalContext This, global::ExpressionTree.Operand arg)
		{
			this.cis = This;
			this.cit = arg;
		}
		
		/// <summary>
		/// Create an expression.
		/// </summary>
		public FacilityUtilisationCount (global::ExpressionTree.Operand arg)
		{
			this.cis = null;
			this.cit = arg;
		}
		
		/// <summary>
		/// Simplify the expression within the context of first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate (global::ExpressionSemantics.EvalContext unit)
		{
			// Simplifying drops the facility argument and resolves a wrapper around the integer
			// constant 0 in the same unit.
			global::ExpressionTree.ExpressionNode tmp = new global::StreamAndUnlinkExpressions.g ((global::ExpressionTree.Operand)(new global::TypedExpressions.IntConstantExpression (0)));
			return tmp.Generate (unit);
		}
		/// <summary>
		/// Duplicate the expression within the first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext unit)
		{
			// The copy stores the unit in cis for the emit steps and bindings, together with the
			// argument copied into that unit.
			return new global::BlockComputations.FacilityUtilisationCount (unit, cit.g (unit));
		}

		/// <summary>
		/// Get type restriction.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			// Returns ami rather than throwing when the argument is not a facility, unlike
			// GetFacilityKind.
			if (global::ExpressionSemantics.ActionShape.L (cit.v ().A ())) {
				return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.apx);
			} else {
				return global::ExpressionSemantics.TypeRef.ami;
			}
		}

		public override global::ExpressionSemantics.TypeRef ResolveSourceEntity()
		{
			if (global::ExpressionSemantics.ActionShape.L (cit.W().A())) {
				return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.apx);
			} else {
				// The error is reported against the argument, not against this expression.
				throw new global::ExpressionCompilation.CompilationError (cit, "Expected the facility entity");
			}
		}

		public override string BuildBindScript (string arg)
		{
			// Doubled braces come out of string.Format as literal braces in the script; {0} is the
			// argument rendered from arg.
			return string.Format (
				"simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityUtilisationCountDynamicsExpression (r);\n}})",
				cit.a (arg));
		}
	
		/// <summary>
		/// Generate the expression.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression ()
		{
			return
				new FacilityUtilisationCountBinding
				(this);
		}

		/// <summary>
		/// Generate the expression considering the instance index.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression (
			global::System.CodeDom.CodeExpression[] index)
		{
			return
				new FacilityUtilisationCountBinding
				(this, index);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitTypeMembers (
			global::System.CodeDom.CodeTypeMemberCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			// All emit steps hand over cis and cit, with cis still null if the expression was
			// never advanced.
			global::Translation.d.A (code, mode, this.cis, this.cit);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitStatements (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::Translation.d.A (code, mode, this.cis, this.cit);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode with the specified instance index.
		/// </summary>
		public override void EmitStatementsAt (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode,
			int index)
		{
			global::Translation.d.A (code, mode, index, this.cis, this.cit);
		}

		/// <summary>
		/// Generate the expression in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitDeclarations (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::Translation.d.a (code, mode, this.cis, this.cit);
		}

		public override void EmitPostStatements (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::Translation.d.B (code, mode, this.cis, this.cit);
		}

		/// <summary>
		/// Get simplified representation.
		/// </summary>
		public override global::ExpressionTree.Operand ResolveBlock()
		{
			return new global::Blocks.UtilisationCountBlock (cit);
		}

		public override string ToString ()
		{
			return "Facility.utilisationCount(" + cit + ")";
		}

		protected class FacilityUtilisationCountBinding : global::ExpressionCompilation.ArgumentExpression, global::CodeExpressions.ValueExpression
		{
			private global::ExpressionSemantics.EvalContext A;
			public
			FacilityUtilisationCountBinding (FacilityUtilisationCount This)
			{
				// The binding holds just the unit; each getter passes it to the matching helper in
				// d.
				this.A = This.cis;
			}

			public
			FacilityUtilisationCountBinding (FacilityUtilisationCount This, global::System.CodeDom.CodeExpression[] index)
			{
				this.A = This.cis;
			}
			
			public virtual global::System.CodeDom.CodeExpression GetMainExpression ()
			{
				return global::Translation.d.A (this.A);
			}

			public virtual global::System.CodeDom.CodeExpression GetAlternateExpression ()
			{ 
				return global::Translation.d.a (this.A);
			}

			public virtual global::System.CodeDom.CodeExpression GetFinalExpression ()
			{
				return global::Translation.d.B (this.A);
			}
		}
	}
}
