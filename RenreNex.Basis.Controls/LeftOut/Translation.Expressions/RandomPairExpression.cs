/*
 * Represents a two-operand random call on SingleSpaceExpression, with no optional operand. Both
 * Resolve methods assert a transact-space precondition on the context before rebuilding the node.
 * The Check methods return a fixed TypeRef from ActionShape.apv. CodeDom output goes to
 * RandomPairEmitter with the inherited cjh. The nested RandomPairCodeFactory copies the owner's
 * operands when it is constructed.
 */
namespace Translation.Expressions
{
	public partial class RandomPairExpression : BlockComputations.SingleSpaceExpression
	{
		/// <summary>
		/// csf holds the first operand and csg the second; all outputs use csf first.
		/// </summary>
		private global::ExpressionTree.Operand csg;
		private global::ExpressionTree.Operand csf;
		protected RandomPairExpression(ExpressionSemantics.EvalContext context, ExpressionTree.Operand first, ExpressionTree.Operand second)
		:
			base(context)
		{
			csf = first;
			csg = second;
		}
		
		public RandomPairExpression(ExpressionTree.Operand first, ExpressionTree.Operand second)
		{
			csf = first;
			csg = second;
		}
		
		public override ExpressionTree.ExpressionNode ResolveTransact(ExpressionSemantics.EvalContext context)
		{
			// Requires context.T().C() to be true. A false result is reported through the Trace
			// listeners with this message, and the check is compiled only when TRACE is defined.
			System.Diagnostics.Trace.Assert(context.T().C(), "unit.Space.IsTransactSpace");
			return new RandomPairExpression(context, csf.G(context), csg.G(context));
		}
		
		public override ExpressionTree.ExpressionNode ResolveInSpace(ExpressionSemantics.EvalContext context)
		{
			// Shares the precondition of ResolveTransact, but the operands go through g.
			System.Diagnostics.Trace.Assert(context.T().C(), "unit.Space.IsTransactSpace");
			return new RandomPairExpression(context, csf.g(context), csg.g(context));
		}
		
		public override ExpressionSemantics.TypeRef CheckDomain ()
		{
			// csf is tested before csg, and the first failure returns TypeRef.ami.
			if (!csf.v().b()) {
				return global::ExpressionSemantics.TypeRef.ami;
			} else if (!csg.v().b()) {
				return global::ExpressionSemantics.TypeRef.ami;
			} else {
				// A success builds a new TypeRef from ActionShape.apv without consulting the base
				// class.
				return new ExpressionSemantics.TypeRef(global::ExpressionSemantics.ActionShape.apv);
			}
		}
		
		public override ExpressionSemantics.TypeRef CheckScalarArguments ()
		{
			// Reports the first non-scalar operand. On success, the result matches the one
			// CheckDomain returns on success.
			if (!csf.W().b()) {
				throw new global::ExpressionCompilation.CompilationError(csf, "The argument must be a scalar expression");
			} else if (!csg.W().b()) {
				throw new global::ExpressionCompilation.CompilationError(csg, "The argument must be a scalar expression");
			} else {
				return new ExpressionSemantics.TypeRef(global::ExpressionSemantics.ActionShape.apv);
			}
		}
		
		public override string ToSimulationCode(string scope)
		{
			// With operands rendering as x and y, the inner return is
			// simulation.Return(TranslationOptionModule.RandomBlockExpression(a, b)), nested
			// inside Bind(x, …) and Bind(y, …).
			return string.Format("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})", csf.a(scope), csg.a(scope), ReturnText());
		}
		
		private string ReturnText()
		{
			return "simulation.Return(TranslationOptionModule.RandomBlockExpression(a, b))";
		}
		
		public override CodeExpressions.ValueExpression CreateCodeGen()
		{
			return new RandomPairCodeFactory(this);
		}
		
		public override CodeExpressions.ValueExpression CreateCodeGenWithArgs(System.CodeDom.CodeExpression[] arguments)
		{
			return new RandomPairCodeFactory(this, arguments);
		}
		
		public override void EmitMembers(System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
		{
			// Only cjh and the two operands are passed; this form has no third operand.
			global::D.RandomPairEmitter.A(members, options, cjh, csf, csg);
		}
		
		public override void EmitStatements(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomPairEmitter.A(statements, options, cjh, csf, csg);
		}
		
		public override void EmitIndexedStatements(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
		{
			global::D.RandomPairEmitter.A(statements, options, index, cjh, csf, csg);
		}
		
		public override void EmitAssignments(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomPairEmitter.a(statements, options, cjh, csf, csg);
		}
		
		public override void EmitDeclarations(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomPairEmitter.B(statements, options, cjh, csf, csg);
		}
		
		public override ExpressionTree.Operand GetSourceExpression()
		{
			// The same RandomFunction class as the optional form, built here from two operands
			// only and never wrapped.
			return new Functions.RandomFunction(csf, csg);
		}
		
		public override string ToString()
		{
			// For example, operands 0 and 1 give "random(0, 1)", with no space before the
			// parenthesis.
			return "random(" + csf + ", " + csg + ")";
		}
		
		protected partial class RandomPairCodeFactory : global::Translation.CallFrameBase, global::ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
		{
			/// <summary>
			/// csh and a hold the owner's first and second operands; csi holds the optional
			/// argument array.
			/// </summary>
			private global::ExpressionTree.Operand a;
			private global::ExpressionTree.Operand csh;
			private System.CodeDom.CodeExpression[] csi;
			private global::Translation.Expressions.RandomPairExpression A;
			public RandomPairCodeFactory(RandomPairExpression owner)
			: this(owner, null)
			{
			}
			
			public RandomPairCodeFactory(RandomPairExpression owner, System.CodeDom.CodeExpression[] arguments)
			{
				this.A = owner;
				// The operand references are taken from the owner once, when the factory is built.
				csh = owner.csf;
				this.a = owner.csg;
				csi = arguments;
			}
			
			private bool HasArguments()
			{
				// Consulted only by BuildDefaultCode. A non-empty check is not made, so an empty
				// array counts when cjh.T().i() is non-null.
				return csi != null && this.A.cjh.T().i() != null;
			}
			
			public virtual System.CodeDom.CodeExpression BuildValueCode()
			{
				// BuildValueCode, BuildAssignCode and BuildAddressCode always pass cjh with the
				// copied operands and ignore csi.
				return global::D.RandomPairEmitter.A(this.A.cjh, csh, this.a);
			}
			
			public virtual System.CodeDom.CodeExpression BuildAssignCode()
			{
				return global::D.RandomPairEmitter.a(this.A.cjh, csh, this.a);
			}
			
			public virtual System.CodeDom.CodeExpression BuildAddressCode()
			{
				return global::D.RandomPairEmitter.B(this.A.cjh, csh, this.a);
			}
			
			public virtual System.CodeDom.CodeExpression BuildDefaultCode()
			{
				// Without arguments only cjh is passed; otherwise csi comes first.
				if (!HasArguments()) {
					return global::D.RandomPairEmitter.A(this.A.cjh);
				} else {
					return global::D.RandomPairEmitter.A(csi, this.A.cjh);
				}
			}
		}
	}
}
