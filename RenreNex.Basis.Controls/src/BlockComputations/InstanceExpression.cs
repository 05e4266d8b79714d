namespace BlockComputations
{
	public partial class InstanceExpression : global::Translation.ComputationBase
	{
		private global::ExpressionTree.ExpressionNode cjn;
		private global::ExpressionSemantics.EvalContext cjm;
		/// <summary>
		/// Create an expression bound to the equation, assigning it to the first specified unit.
		/// </summary>
		public InstanceExpression (global::ExpressionSemantics.EvalContext unit)
		{
			this.cjm = unit;
			this.cjn = null;
		}

		/// <summary>
		/// Create an expression bound to the equation, assigning it to the first specified unit,
		/// and redefining the instance unit with the second one.
		/// </summary>
		public InstanceExpression (global::ExpressionSemantics.EvalContext unit,
		          global::ExpressionTree.ExpressionNode old_unit)
		{
			this.cjm = unit;
			this.cjn = old_unit;
		}

		/// <summary>
		/// Simplify the expression within the context of first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate (global::ExpressionSemantics.EvalContext unit)
		{
			// Units are compared by reference: both must belong to the same system of equations.
			if (unit.GetSystem() != cjm.GetSystem()) {
				throw
					new global::System.ArgumentException (
						"The system of equations must be the same");
			}

			// When cjm has instance index information, the unit's index must be accepted by it;
			// without it, any unit passes.
			if (cjm.GetSpace ().GetIndex () != null && !cjm.GetSpace ().GetIndex ().IsCompatibleWith (unit.GetSpace ().GetIndex ())) {
				throw new global::System.ArgumentException ("The instance index is invalid");
			}

			if ((this.cjn != null)) {
				// A replacement unit, when given, is advanced into the unit instead of resolving
				// cjm.
				return this.cjn.GenerateChained (unit);
			} else {
				global::ExpressionSemantics.EvalContext x = cjm.Resolve ();
				// The unit records the unit from cjm.aD() before deciding which expression to
				// return.
				unit.GetChildren ().Add (x);
				// A new expression is built only when aD() gave a different unit; otherwise this
				// one is reused.
				if (x != cjm) {
					return
						new InstanceExpression (
							x);
				} else {
					return this;
				}
			}
		}

		/// <summary>
		/// Duplicate the expression within the first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext unit)
		{
			if (unit.GetSystem() != cjm.GetSystem()) {
				throw
					new global::System.ArgumentException (
						"The system of equations must be the same");
			}

			if (cjm.GetSpace ().GetIndex () != null && !cjm.GetSpace ().GetIndex ().IsCompatibleWith (unit.GetSpace ().GetIndex ())) {
				throw new global::System.ArgumentException ("The instance index is invalid");
			}

			// Unlike Resolve, duplicating records cjm itself and ignores the replacement unit.
			unit.GetChildren ().Add (cjm);

			return this;
		}

		/// <summary>
		/// Get type restriction.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			return cjm.GetTypeRef ();
		}

		public override global::ExpressionSemantics.TypeRef ResolveSourceEntity()
		{
			return cjm.GetTypeRef ();
		}

		public override string BuildBindScript (string arg)
		{
			// Example: arg "m" and cjm.R() rendering as 4 give m.get_Map().eval().get_Item(4).
			return string.Format (
				"{0}.get_Map().eval().get_Item({1})",
				arg, this.cjm.GetKey ());
		}

		/// <summary>
		/// Get the approximate value.
		/// </summary>
		public override global::System.Nullable<double> GetDoubleValue ()
		{
			// Approximate values and bindings come from cjm.Z(); this expression adds nothing of
			// its own.
			return cjm.GetExpression ().GetDoubleValue ();
		}

		public override global::System.Nullable<int> GetIntValue ()
		{
			return cjm.GetExpression ().GetIntValue ();
		}

		/// <summary>
		/// Generate the expression.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression ()
		{
			return cjm.GetExpression ().CreateExpression ();
		}

		/// <summary>
		/// Generate the expression considering the instance index.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression (
			global::System.CodeDom.CodeExpression[] index)
		{
			return cjm.GetExpression ().CreateExpression (index);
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

		public override void EmitPostStatements (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
		}

		public override string ToString ()
		{
			if (cjn == null) {
				return "instance (" + cjm.GetDisplayName () + ")";
			} else {
				return "instance (" + cjm.GetDisplayName () + ", " + cjn + ")";
			}
		}

		public override global::ExpressionTree.Operand ResolveBlock()
		{
			return
				new global::Blocks.MapLookupBlock (cjm);
		}
	}
}
