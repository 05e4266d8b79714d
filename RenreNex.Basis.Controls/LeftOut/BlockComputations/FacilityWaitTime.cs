namespace BlockComputations
{
	public partial class FacilityWaitTime : global::Translation.ComputationBase
	{
		private global::ExpressionTree.Operand cjb;
		private global::ExpressionSemantics.EvalContext cja;
		/// <summary>
		/// Only Advance calls this, giving the copy its unit; the public constructor leaves cja
		/// null.
		/// </summary>
		protected
		FacilityWaitTime (global::ExpressionSemantics.EvalContext This, global::ExpressionTree.Operand arg)
		{
			this.cja = This;
			this.cjb = arg;
		}
		
		/// <summary>
		/// Create an expression.
		/// </summary>
		public FacilityWaitTime (global::ExpressionTree.Operand arg)
		{
			this.cja = null;
			this.cjb = arg;
		}

		/// <summary>
		/// Simplify the expression within the context of first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate (global::ExpressionSemantics.EvalContext unit)
		{
			// Simplifying swaps the expression for a wrapper around a new F.r sample; the argument
			// is dropped.
			global::ExpressionTree.Operand sample =
				(global::ExpressionTree.Operand)
				(new global::F.r ());

			global::ExpressionTree.ExpressionNode tmp =
				new global::StreamAndUnlinkExpressions.g
				 (sample);

			return tmp.Generate (unit);
		}

		/// <summary>
		/// Duplicate the expression within the first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext unit)
		{
			// The copy holds the unit in cja, which the emit steps and binding use, and the
			// argument copied into that unit.
			return new global::BlockComputations.FacilityWaitTime (unit, cjb.g (unit));
		}

		/// <summary>
		/// Get type restriction.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			// Returns ami for a non-facility argument; GetFacilityKind throws a CompilationError
			// in that case.
			if (global::ExpressionSemantics.ActionShape.L (cjb.v ().A ())) {
				return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.arc);
			} else {
				return global::ExpressionSemantics.TypeRef.ami;
			}
		}

		public override global::ExpressionSemantics.TypeRef ResolveSourceEntity()
		{
			if (global::ExpressionSemantics.ActionShape.L (cjb.W().A())) {
				return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.arc);
			} else {
				throw new global::ExpressionCompilation.CompilationError (cjb, "Expected the facility entity");
			}
		}

		public override string BuildBindScript (string arg)
		{
			// {0} takes the argument rendered from arg; the doubled braces come out as single
			// braces in the script.
			return string.Format (
				"simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityWaitTimeDynamicsExpression (r);\n}})",
				cjb.a (arg));
		}
	
		/// <summary>
		/// Generate the expression.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression ()
		{
			return
				new FacilityWaitTimeBinding
				(this);
		}

		/// <summary>
		/// Generate the expression considering the instance index.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression (
			global::System.CodeDom.CodeExpression[] index)
		{
			return
				new FacilityWaitTimeBinding
				(this, index);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitTypeMembers (
			global::System.CodeDom.CodeTypeMemberCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			// The helpers in e receive cja as it is, which is null before Advance.
			global::Translation.e.A (code, mode, this.cja, this.cjb);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitStatements (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::Translation.e.A (code, mode, this.cja, this.cjb);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode with the specified instance index.
		/// </summary>
		public override void EmitStatementsAt (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode,
			int index)
		{
			global::Translation.e.A (code, mode, index, this.cja, this.cjb);
		}

		/// <summary>
		/// Generate the expression in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitDeclarations (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::Translation.e.a (code, mode, this.cja, this.cjb);
		}

		public override void EmitPostStatements (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::Translation.e.B (code, mode, this.cja, this.cjb);
		}

		/// <summary>
		/// Get simplified representation.
		/// </summary>
		public override global::ExpressionTree.Operand ResolveBlock()
		{
			return new global::Blocks.o (cjb);
		}

		public override string ToString ()
		{
			return "Facility.waitTime(" + cjb + ")";
		}

		/// <summary>
		/// The binding keeps the unit only and defines just GetMainExpression over its base d.P.
		/// </summary>
		protected class FacilityWaitTimeBinding : global::d.P, global::CodeExpressions.ValueExpression
		{
			private global::ExpressionSemantics.EvalContext A;
			public
			FacilityWaitTimeBinding (FacilityWaitTime This)
			{
				this.A = This.cja;
			}

			public
			FacilityWaitTimeBinding (FacilityWaitTime This, global::System.CodeDom.CodeExpression[] index)
			{
				this.A = This.cja;
			}
			
			public virtual global::System.CodeDom.CodeExpression GetMainExpression ()
			{
				return global::Translation.e.A (this.A);
			}
		}
	}
}
