namespace App.Translation
{
	public partial class FacilityTotalWaitTime : global::Translation.ComputationBase
	{
		private global::ExpressionTree.Operand cip;
		private global::ExpressionSemantics.EvalContext cio;
		/// <summary>
		/// Only Advance calls this, to tie the copy to a unit; the public constructor leaves cio
		/// null.
		/// </summary>
		protected
		FacilityTotalWaitTime (global::ExpressionSemantics.EvalContext This, global::ExpressionTree.Operand arg)
		{
			this.cio = This;
			this.cip = arg;
		}
		
		/// <summary>
		/// Create an expression.
		/// </summary>
		public FacilityTotalWaitTime (global::ExpressionTree.Operand arg)
		{
			this.cio = null;
			this.cip = arg;
		}
		
		/// <summary>
		/// Simplify the expression within the context of first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate (global::ExpressionSemantics.EvalContext unit)
		{
			// The argument plays no part here: the statistic is replaced by a wrapper around the
			// double constant 0.0, and that wrapper is then resolved in the same unit.
			global::ExpressionTree.ExpressionNode tmp = new global::StreamAndUnlinkExpressions.g ((global::ExpressionTree.Operand)(new global::StreamAndUnlinkExpressions.DoubleConstant (0.0)));
			return tmp.Generate (unit);
		}
		
		/// <summary>
		/// Duplicate the expression within the first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext unit)
		{
			// The copy keeps the unit in cio, which every emit step and binding reads, and carries
			// the argument copied into that unit.
			return new global::App.Translation.FacilityTotalWaitTime (unit, cip.g (unit));
		}
		
		/// <summary>
		/// Get type restriction.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			// Yields ami for a non-facility argument so callers can probe the type;
			// GetFacilityKind throws a CompilationError instead.
			if (global::ExpressionSemantics.ActionShape.L (cip.v ().A ())) {
				return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.apv);
			} else {
				return global::ExpressionSemantics.TypeRef.ami;
			}
		}

		public override global::ExpressionSemantics.TypeRef ResolveSourceEntity()
		{
			if (global::ExpressionSemantics.ActionShape.L (cip.W().A())) {
				return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.apv);
			} else {
				throw new global::ExpressionCompilation.CompilationError (cip, "Expected the facility entity");
			}
		}

		public override string BuildBindScript (string arg)
		{
			// Braces are doubled because string.Format reads single ones as placeholders; only {0}
			// is filled, with the argument rendered from arg.
			return string.Format (
				"simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityTotalWaitTimeDynamicsExpression (r);\n}})",
				cip.a (arg));
		}
	
		/// <summary>
		/// Generate the expression.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression ()
		{
			return
				new FacilityTotalWaitTimeBinding
				(this);
		}

		/// <summary>
		/// Generate the expression considering the instance index.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression (
			global::System.CodeDom.CodeExpression[] index)
		{
			return
				new FacilityTotalWaitTimeBinding
				(this, index);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitTypeMembers (
			global::System.CodeDom.CodeTypeMemberCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			// cio is null unless this expression came from Advance, and the helpers in D receive
			// it as it is.
			global::Translation.D.A (code, mode, this.cio, this.cip);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitStatements (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::Translation.D.A (code, mode, this.cio, this.cip);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode with the specified instance index.
		/// </summary>
		public override void EmitStatementsAt (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode,
			int index)
		{
			global::Translation.D.A (code, mode, index, this.cio, this.cip);
		}

		/// <summary>
		/// Generate the expression in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitDeclarations (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::Translation.D.a (code, mode, this.cio, this.cip);
		}

		public override void EmitPostStatements (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::Translation.D.B (code, mode, this.cio, this.cip);
		}

		/// <summary>
		/// Get simplified representation.
		/// </summary>
		public override global::ExpressionTree.Operand ResolveBlock()
		{
			return new global::Blocks.TotalWaitTimeFunction (cip);
		}

		public override string ToString ()
		{
			return "Facility.totalWaitTime(" + cip + ")";
		}

		protected class FacilityTotalWaitTimeBinding : global::ExpressionCompilation.ArgumentExpression, global::CodeExpressions.ValueExpression
		{
			private global::ExpressionSemantics.EvalContext A;
			public
			FacilityTotalWaitTimeBinding (FacilityTotalWaitTime This)
			{
				// The binding keeps only the unit, so its three expressions depend on cio alone.
				this.A = This.cio;
			}

			public
			FacilityTotalWaitTimeBinding (FacilityTotalWaitTime This, global::System.CodeDom.CodeExpression[] index)
			{
				this.A = This.cio;
			}
			
			public virtual global::System.CodeDom.CodeExpression GetMainExpression ()
			{
				return global::Translation.D.A (this.A);
			}

			public virtual global::System.CodeDom.CodeExpression GetAlternateExpression ()
			{ 
				return global::Translation.D.a (this.A);
			}

			public virtual global::System.CodeDom.CodeExpression GetFinalExpression ()
			{
				return global::Translation.D.B (this.A);
			}
		}
	}
}
