/*
 * Represents a two-operand randomInt call with no optional operand, built on
 * SingleSpaceExpression. Both Resolve methods assert a transact-space precondition on the context
 * before rebuilding the node. The Check methods return a fixed TypeRef from ActionShape.apv
 * instead of asking the base class. CodeDom output goes to RandomIntPairEmitter with the inherited
 * cjh. The nested RandomIntPairCodeFactory copies the operands from its owner when it is
 * constructed.
 */
namespace RandomVariants
{
	public partial class RandomIntPairExpression : BlockComputations.SingleSpaceExpression
	{
		/// <summary>
		/// csw holds the first operand and csx the second; every emitter call and the simulation
		/// text use csw first.
		/// </summary>
		private global::ExpressionTree.Operand csx;
		private global::ExpressionTree.Operand csw;
		protected RandomIntPairExpression(ExpressionSemantics.EvalContext context, ExpressionTree.Operand first, ExpressionTree.Operand second)
		:
			base(context)
		{
			csw = first;
			csx = second;
		}
		
		public RandomIntPairExpression(ExpressionTree.Operand first, ExpressionTree.Operand second)
		{
			csw = first;
			csx = second;
		}
		
		public override ExpressionTree.ExpressionNode ResolveTransact(ExpressionSemantics.EvalContext context)
		{
			// Requires context.T().C() to be true. A false result is reported through the Trace
			// listeners with the given message, and the check is compiled only when TRACE is
			// defined.
			System.Diagnostics.Trace.Assert(context.T().C(), "unit.Space.IsTransactSpace");
			return new RandomIntPairExpression(context, csw.G(context), csx.G(context));
		}
		
		public override ExpressionTree.ExpressionNode ResolveInSpace(ExpressionSemantics.EvalContext context)
		{
			// Shares the precondition of ResolveTransact, but the operands go through g instead of
			// G.
			System.Diagnostics.Trace.Assert(context.T().C(), "unit.Space.IsTransactSpace");
			return new RandomIntPairExpression(context, csw.g(context), csx.g(context));
		}
		
		public override ExpressionSemantics.TypeRef CheckDomain ()
		{
			// The first operand is checked before the second, and either failure yields
			// TypeRef.ami.
			if (!csw.v().b()) {
				return global::ExpressionSemantics.TypeRef.ami;
			} else if (!csx.v().b()) {
				return global::ExpressionSemantics.TypeRef.ami;
			} else {
				// A success returns a fresh TypeRef from ActionShape.apv; base.CheckDomain is
				// never consulted.
				return new ExpressionSemantics.TypeRef(global::ExpressionSemantics.ActionShape.apv);
			}
		}
		
		public override ExpressionSemantics.TypeRef CheckScalarArguments ()
		{
			// The CompilationError names whichever operand fails first. On success, the result
			// matches the one CheckDomain returns on success.
			if (!csw.W().b()) {
				throw new global::ExpressionCompilation.CompilationError(csw, "The argument must be a scalar expression");
			} else if (!csx.W().b()) {
				throw new global::ExpressionCompilation.CompilationError(csx, "The argument must be a scalar expression");
			} else {
				return new ExpressionSemantics.TypeRef(global::ExpressionSemantics.ActionShape.apv);
			}
		}
		
		public override string ToSimulationCode(string scope)
		{
			// With operands rendering as p and q, the output nests Bind(p, …a) around Bind(q, …b)
			// and returns TranslationOptionModule.RandomIntBlockExpression(a, b).
			return string.Format("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})", csw.a(scope), csx.a(scope), ReturnText());
		}
		
		private string ReturnText()
		{
			return "simulation.Return(TranslationOptionModule.RandomIntBlockExpression(a, b))";
		}
		
		public override CodeExpressions.ValueExpression CreateCodeGen()
		{
			return new RandomIntPairCodeFactory(this);
		}
		
		public override CodeExpressions.ValueExpression CreateCodeGenWithArgs(System.CodeDom.CodeExpression[] arguments)
		{
			return new RandomIntPairCodeFactory(this, arguments);
		}
		
		public override void EmitMembers(System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
		{
			// Unlike the optional form, only two operands follow cjh; there is no third.
			global::D.RandomIntPairEmitter.A(members, options, cjh, csw, csx);
		}
		
		public override void EmitStatements(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomIntPairEmitter.A(statements, options, cjh, csw, csx);
		}
		
		public override void EmitIndexedStatements(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
		{
			global::D.RandomIntPairEmitter.A(statements, options, index, cjh, csw, csx);
		}
		
		public override void EmitAssignments(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomIntPairEmitter.a(statements, options, cjh, csw, csx);
		}
		
		public override void EmitDeclarations(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomIntPairEmitter.B(statements, options, cjh, csw, csx);
		}
		
		public override ExpressionTree.Operand GetSourceExpression()
		{
			// Always returns the two-operand RandomIntFunction, never wrapped in ComputationLift.
			return new Functions.RandomIntFunction(csw, csx);
		}

		public override string ToString()
		{
			// No space before the parenthesis. For example, operands 1 and 6 give "randomInt(1,
			// 6)".
			return "randomInt(" + csw + ", " + csx + ")"; 
		}
		
		protected partial class RandomIntPairCodeFactory : global::Translation.CallFrameBase, global::ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
		{
			/// <summary>
			/// csy and a hold the owner's first and second operands, and csz holds the optional
			/// argument array.
			/// </summary>
			private global::ExpressionTree.Operand a;
			private global::ExpressionTree.Operand csy;
			private System.CodeDom.CodeExpression[] csz;
			private global::RandomVariants.RandomIntPairExpression A;
			public RandomIntPairCodeFactory(RandomIntPairExpression owner)
			: this(owner, null)
			{
			}
			
			public RandomIntPairCodeFactory(RandomIntPairExpression owner, System.CodeDom.CodeExpression[] arguments)
			{
				this.A = owner;
				// The operand references are copied from the owner once, at construction.
				csy = owner.csw;
				this.a = owner.csx;
				csz = arguments;
			}
			
			private bool HasArguments()
			{
				// Only BuildDefaultCode consults this check. An empty but non-null array counts as
				// present when cjh.T().i() is non-null.
				return csz != null && this.A.cjh.T().i() != null;
			}

			public virtual System.CodeDom.CodeExpression BuildValueCode()
			{
				// BuildValueCode, BuildAssignCode and BuildAddressCode always pass cjh plus the
				// copied operands and ignore csz.
				return global::D.RandomIntPairEmitter.A(this.A.cjh, csy, this.a);
			}
			
			public virtual System.CodeDom.CodeExpression BuildAssignCode()
			{
				return global::D.RandomIntPairEmitter.a(this.A.cjh, csy, this.a);
			}
			
			public virtual System.CodeDom.CodeExpression BuildAddressCode()
			{
				return global::D.RandomIntPairEmitter.B(this.A.cjh, csy, this.a);
			}
			
			public virtual System.CodeDom.CodeExpression BuildDefaultCode()
			{
				// Without arguments, only cjh is passed; with them, csz comes first.
				if (!HasArguments()) {
					return global::D.RandomIntPairEmitter.A(this.A.cjh);
				} else {
					return global::D.RandomIntPairEmitter.A(csz, this.A.cjh);
				}
			}
		}
	}
}
