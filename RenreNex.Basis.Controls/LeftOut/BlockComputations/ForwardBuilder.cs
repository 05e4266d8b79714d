namespace BlockComputations
{
	public partial class ForwardBuilder : global::Translation.ComputationBase
	{
		private global::ExpressionSemantics.EvalContext cjl;
		/// <summary>
		/// Keeps the unit so that Resolve and Advance each return a copy tied to the given unit.
		/// </summary>
		protected
		ForwardBuilder (global::ExpressionSemantics.EvalContext This)
		{
			this.cjl = This;
		}
		
		/// <summary>
		/// Create an expression.
		/// </summary>
		public ForwardBuilder ()
		{
			this.cjl = null;
		}

		/// <summary>
		/// Simplify the expression within the context of first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate (global::ExpressionSemantics.EvalContext unit)
		{
			// There is no argument to simplify, so resolving just rebinds to the unit.
			return
				new global::BlockComputations.ForwardBuilder (unit);
		}

		/// <summary>
		/// Duplicate the expression within the first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext unit)
		{
			return
				new global::BlockComputations.ForwardBuilder (unit);
		}

		/// <summary>
		/// Get type restriction.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			// The kind is fixed at aqh, so both the probing and the checking form always succeed.
			return
				new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.aqh);
		}

		public override global::ExpressionSemantics.TypeRef ResolveSourceEntity()
		{
			return
				new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.aqh);
		}

		public override string BuildBindScript (string arg)
		{
			// The script is a constant call that returns the identity block.
			return
				"simulation.Return(TranslationOptionModule.IdentityBlock())";
		}
	
		/// <summary>
		/// Generate the expression.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression ()
		{
			return
				new IdentityBinding();
		}

		/// <summary>
		/// Generate the expression considering the instance index.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression (
			global::System.CodeDom.CodeExpression[] index)
		{
			// The instance index makes no difference to the identity binding.
			return
				new IdentityBinding();
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitTypeMembers (
			global::System.CodeDom.CodeTypeMemberCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitStatements (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode with the specified instance index.
		/// </summary>
		public override void EmitStatementsAt (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode,
			int index)
		{
		}

		/// <summary>
		/// Generate the expression in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitDeclarations (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
		}

		/// <summary>
		/// Nothing is emitted for the identity block at any stage.
		/// </summary>
		public override void EmitPostStatements (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
		}

		/// <summary>
		/// Get simplified representation.
		/// </summary>
		public override global::ExpressionTree.Operand ResolveBlock()
		{
			// Returns the static Operand.aoi instead of building a block.
			return global::ExpressionTree.Operand.aoi;
		}

		public override string ToString ()
		{
			return "Block.identity";
		}
		
		private class IdentityBinding : global::d.CountExpressionBase, global::CodeExpressions.ValueExpression
		{
			public
			IdentityBinding ()
			{
			}

			public virtual global::System.CodeDom.CodeExpression GetMainExpression ()
			{
				return global::c.w.A ();
			}
		}
	}
}
