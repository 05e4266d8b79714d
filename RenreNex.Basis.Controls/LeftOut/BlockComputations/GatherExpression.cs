namespace BlockComputations
{
	public partial class GatherExpression : global::Translation.ComputationBase
	{
		private global::ExpressionTree.Operand cjf;
		private global::ExpressionSemantics.EvalContext cje;
		/// <summary>
		/// Advance uses this to keep the unit in cje, which Unwrap checks.
		/// </summary>
		protected
		GatherExpression (global::ExpressionSemantics.EvalContext This, global::ExpressionTree.Operand arg)
		{
			this.cje = This;
			this.cjf = arg;
		}
		
		/// <summary>
		/// Create an expression.
		/// </summary>
		public GatherExpression (global::ExpressionTree.Operand arg)
		{
			this.cje = null;
			this.cjf = arg;
		}

		/// <summary>
		/// Simplify the expression within the context of first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate (global::ExpressionSemantics.EvalContext unit)
		{
			// Simplifying ignores the argument and yields the identity block resolved in the unit.
			return new global::BlockComputations.ForwardBuilder ().Generate (unit);
		}

		/// <summary>
		/// Duplicate the expression within the first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext unit)
		{
			return new global::BlockComputations.GatherExpression (unit, cjf.g (unit));
		}

		/// <summary>
		/// Get type restriction.
		/// </summary>
		private global::ExpressionSemantics.ActionShape TryRestrictType (global::ExpressionSemantics.ActionShape t)
		{
			if (global::ExpressionSemantics.ActionShape.B (t)) {
				return global::ExpressionSemantics.ActionShape.aqi;
			} else {
				// A non-scalar shape yields ComputationNothing.a here instead of an error.
				return global::ExpressionTree.ComputationNothing.a;
			}
		}

		/// <summary>
		/// Get type restriction.
		/// </summary>
		private global::ExpressionSemantics.ActionShape RestrictType (global::ExpressionSemantics.ActionShape t)
		{
			if (global::ExpressionSemantics.ActionShape.B (t)) {
				return global::ExpressionSemantics.ActionShape.aqi;
			} else {
				throw new global::ExpressionCompilation.CompilationError (cjf, "Expected a scalar expression");
			}
		}

		/// <summary>
		/// Get type restriction.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			// Only a scalar argument passes; the result type is then aqi whatever the input shape
			// was.
			return
				new global::ExpressionSemantics.TypeRef (
					TryRestrictType (cjf.v ().A ()));
		}

		public override global::ExpressionSemantics.TypeRef ResolveSourceEntity()
		{
			return
				new global::ExpressionSemantics.TypeRef (
					RestrictType (cjf.W().A()));
		}

		public override string BuildBindScript (string arg)
		{
			// Unlike the facility expressions, the gathered block is wrapped in simulation.Return
			// inside the bound function.
			return string.Format (
				"simulation.Bind({0}, function(d) {{\n  return simulation.Return (TranslationOptionModule.GatherBlock(d));\n}})",
				cjf.a (arg));
		}
	
		/// <summary>
		/// Generate the expression.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression ()
		{
			return
				new GatherBinding
				(this);
		}

		/// <summary>
		/// Generate the expression considering the instance index.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression (
			global::System.CodeDom.CodeExpression[] index)
		{
			return
				new GatherBinding
				(this, index);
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
		/// No code is emitted at any stage; the block reaches the output only through the binding
		/// and Unwrap.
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
			// Without a unit, or when cje.aC() is false, the argument is gathered; otherwise the
			// identity block stands in.
			if (cje == null || (cje.aC () == false)) {
				return new global::Blocks.GatherBlock (cjf);
			} else {
				return new global::Blocks.IdentityBlock ();
			}
		}

		public override string ToString ()
		{
			return "Block.gather(" + cjf + ")";
		}

		protected class GatherBinding : global::d.CountExpressionBase, global::CodeExpressions.ValueExpression
		{
			private global::ExpressionCompilation.ArgumentExpression A;
			public
			GatherBinding (GatherExpression This)
			{
				// The cast goes through object, so a value of another type fails only at run time
				// with an InvalidCastException.
				this.A = (global::ExpressionCompilation.ArgumentExpression)(object)This.cjf.A ();
			}

			public
			GatherBinding (GatherExpression This, global::System.CodeDom.CodeExpression[] index)
			{
				this.A = (global::ExpressionCompilation.ArgumentExpression)(object)This.cjf.A (index);
			}

			public virtual global::System.CodeDom.CodeExpression GetMainExpression ()
			{
				return global::c.V.A (this.A);
			}
		}
	}
}
