/*
 * Represents a randomIntParam call with two operands, built on SpaceScopedExpression. It reuses
 * RandomIntEmitter, the emitter of the optional randomInt form, passing the inherited cjk and ctp,
 * which both constructors set to null. The Resolve methods rebuild the node for a context. The
 * Check methods validate both operands before deferring to the base class. Indexed statements and
 * assignments emit nothing. The nested RandomIntParamCodeFactory chooses emitter overloads
 * depending on whether call arguments were supplied.
 */
namespace RandomVariants
{
	public partial class RandomIntParamExpression : BlockComputations.SpaceScopedExpression
	{
		/// <summary>
		/// ctn holds the first operand and cto the second; outputs list ctn first.
		/// </summary>
		private global::ExpressionTree.Operand cto;
		private global::ExpressionTree.Operand ctn;
		protected RandomIntParamExpression(ExpressionSemantics.EvalContext context, ExpressionTree.Operand first, ExpressionTree.Operand second)
		:
			base(context)
		{
			ctn = first;
			cto = second;
			// Setting ctp to null makes it the null third argument of every RandomIntEmitter call
			// this class makes.
			ctp = null;
		}
		
		public RandomIntParamExpression(ExpressionTree.Operand first, ExpressionTree.Operand second)
		{
			ctn = first;
			cto = second;
			ctp = null;
		}
		
		public override ExpressionTree.ExpressionNode ResolveTransact(ExpressionSemantics.EvalContext context)
		{
			// The copy is built through the protected constructor, so ctp is null in the resolved
			// node too.
			ExpressionTree.Operand first = ctn.G(context);
			ExpressionTree.Operand second = cto.G(context);
			return new RandomIntParamExpression(context, first, second);
		}
		
		public override ExpressionTree.ExpressionNode ResolveInSpace(ExpressionSemantics.EvalContext context)
		{
			// Same as ResolveTransact, but through g instead of G.
			ExpressionTree.Operand first = ctn.g(context);
			ExpressionTree.Operand second = cto.g(context);
			return new RandomIntParamExpression(context, first, second);
		}
		
		public override ExpressionSemantics.TypeRef CheckDomain ()
		{
			// The first failing operand decides the result, TypeRef.ami; base.CheckDomain runs
			// only when both pass.
			if (!ctn.v().b()) {
				return global::ExpressionSemantics.TypeRef.ami;
			} else if (!cto.v().b()) {
				return global::ExpressionSemantics.TypeRef.ami;
			} else {
				return base.CheckDomain();
			}
		}
		
		public override ExpressionSemantics.TypeRef CheckScalarArguments ()
		{
			// Throws at the first non-scalar operand, naming it in the error.
			if (!ctn.W().b()) {
				throw new global::ExpressionCompilation.CompilationError(ctn, "The argument must be a scalar expression");
			} else if (!cto.W().b()) {
				throw new global::ExpressionCompilation.CompilationError(cto, "The argument must be a scalar expression");
			} else {
				return base.CheckScalarArguments();
			}
		}
		
		public override string ToSimulationCode(string scope)
		{
			// With operands rendering as x and y, the inner return becomes
			// simulation.Return(TranslationOptionModule.RandomIntParam(a, b)), nested inside
			// Bind(x, …) and Bind(y, …).
			return string.Format("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})", ctn.a(scope), cto.a(scope), ReturnText());
		}
		
		private string ReturnText()
		{
			// a and b must stay in step with the lambda parameter names in ToSimulationCode.
			return "simulation.Return(TranslationOptionModule.RandomIntParam(a, b))";
		}
		
		public override CodeExpressions.ValueExpression CreateCodeGen()
		{
			return new RandomIntParamCodeFactory(this);
		}
		
		public override CodeExpressions.ValueExpression CreateCodeGenWithArgs(System.CodeDom.CodeExpression[] arguments)
		{
			return new RandomIntParamCodeFactory(this, arguments);
		}
		
		public override void EmitMembers(System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
		{
			// Passes cjk with both operands and ctp, which is null.
			global::D.RandomIntEmitter.A(members, options, cjk, ctn, cto, ctp);
		}
		
		public override void EmitStatements(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomIntEmitter.A(statements, options, cjk, ctn, cto, ctp);
		}
		
		/// <summary>
		/// Adds nothing to the statement collection, whatever the index.
		/// </summary>
		public override void EmitIndexedStatements(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
		{
		}
		
		/// <summary>
		/// Leaves the collection unchanged.
		/// </summary>
		public override void EmitAssignments(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
		}
		
		public override void EmitDeclarations(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomIntEmitter.B(statements, options, cjk, ctn, cto, ctp);
		}
		
		public override ExpressionTree.Operand GetSourceExpression()
		{
			// Returns a RandomIntParamBlock rather than a function node, and never wraps it in
			// ComputationLift.
			return new Functions.RandomIntParamBlock(ctn, cto);
		}

		public override string ToString()
		{
			// For example, operands 1 and 6 give "randomIntParam(1, 6)".
			return "randomIntParam(" + ctn + ", " + cto + ")";
		}
		
		protected partial class RandomIntParamCodeFactory : global::Translation.CallFrameBase, global::ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
		{
			/// <summary>
			/// ctq is null unless the factory came from CreateCodeGenWithArgs; A supplies cjk to
			/// every Build call.
			/// </summary>
			private System.CodeDom.CodeExpression[] ctq;
			private global::RandomVariants.RandomIntParamExpression A;
			public RandomIntParamCodeFactory(RandomIntParamExpression owner)
			: this(owner, null)
			{
			}
			
			public RandomIntParamCodeFactory(RandomIntParamExpression owner, System.CodeDom.CodeExpression[] arguments)
			{
				this.A = owner;
				ctq = arguments;
			}
			
			private bool HasArguments()
			{
				// Both the array and cjk.T().i() must be non-null, or every Build method falls
				// back to its cjk-only overload.
				return ctq != null && this.A.cjk.T().i() != null;
			}
			
			public virtual System.CodeDom.CodeExpression BuildValueCode()
			{
				if (!HasArguments()) {
					return global::D.RandomIntEmitter.A(this.A.cjk);
				} else {
					return global::D.RandomIntEmitter.A(ctq, this.A.cjk);
				}
			}
			
			public virtual System.CodeDom.CodeExpression BuildAssignCode()
			{
				if (!HasArguments()) {
					return global::D.RandomIntEmitter.a(this.A.cjk);
				} else {
					return global::D.RandomIntEmitter.a(ctq, this.A.cjk);
				}
			}
			
			public virtual System.CodeDom.CodeExpression BuildAddressCode()
			{
				if (!HasArguments()) {
					return global::D.RandomIntEmitter.B(this.A.cjk);
				} else {
					return global::D.RandomIntEmitter.B(ctq, this.A.cjk);
				}
			}
			
			public virtual System.CodeDom.CodeExpression BuildDefaultCode()
			{
				if (!HasArguments()) {
					return global::D.RandomIntEmitter.b(this.A.cjk);
				} else {
					return global::D.RandomIntEmitter.b(ctq, this.A.cjk);
				}
			}
		}
	}
}
