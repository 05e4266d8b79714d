/*
 * Represents a randomParam call with two operands on SpaceScopedExpression. It shares
 * RandomParamEmitter with the optional random form, passing the inherited cjk and ctp, which the
 * constructors set to null. The Resolve methods rebuild the node for a context. The Check methods
 * validate both operands before deferring to the base class. Indexed statements and assignments
 * emit nothing. RandomParamCodeFactory selects emitter overloads depending on whether an argument
 * array was supplied.
 */
namespace RandomVariants
{
	public partial class RandomParamExpression : BlockComputations.SpaceScopedExpression
	{
		/// <summary>
		/// cue holds the first operand and cuf the second; outputs list cue first.
		/// </summary>
		private global::ExpressionTree.Operand cuf;
		private global::ExpressionTree.Operand cue;
		protected RandomParamExpression(ExpressionSemantics.EvalContext context, ExpressionTree.Operand first, ExpressionTree.Operand second)
		:
			base(context)
		{
			cue = first;
			cuf = second;
			// cug is cleared so that it is the null third argument of each RandomParamEmitter call
			// here.
			cug = null;
		}
		
		public RandomParamExpression(ExpressionTree.Operand first, ExpressionTree.Operand second)
		{
			cue = first;
			cuf = second;
			cug = null;
		}
		
		public override ExpressionTree.ExpressionNode ResolveTransact(ExpressionSemantics.EvalContext context)
		{
			// The protected constructor used here also clears cug, so the resolved copy keeps it
			// null.
			ExpressionTree.Operand first = cue.G(context);
			ExpressionTree.Operand second = cuf.G(context);
			return new RandomParamExpression(context, first, second);
		}
		
		public override ExpressionTree.ExpressionNode ResolveInSpace(ExpressionSemantics.EvalContext context)
		{
			// Same as ResolveTransact, but through g instead of G.
			ExpressionTree.Operand first = cue.g(context);
			ExpressionTree.Operand second = cuf.g(context);
			return new RandomParamExpression(context, first, second);
		}
		
		public override ExpressionSemantics.TypeRef CheckDomain ()
		{
			// Either failing operand yields TypeRef.ami, with cue tested first; otherwise the base
			// decides.
			if (!cue.v().b()) {
				return global::ExpressionSemantics.TypeRef.ami;
			} else if (!cuf.v().b()) {
				return global::ExpressionSemantics.TypeRef.ami;
			} else {
				return base.CheckDomain();
			}
		}
		
		public override ExpressionSemantics.TypeRef CheckScalarArguments ()
		{
			// The error names the first operand that is not scalar.
			if (!cue.W().b()) {
				throw new global::ExpressionCompilation.CompilationError(cue, "The argument must be a scalar expression");
			} else if (!cuf.W().b()) {
				throw new global::ExpressionCompilation.CompilationError(cuf, "The argument must be a scalar expression");
			} else {
				return base.CheckScalarArguments();
			}
		}
		
		public override string ToSimulationCode(string scope)
		{
			// With operands rendering as x and y, the inner return is
			// simulation.Return(TranslationOptionModule.RandomParam(a, b)) inside Bind(x, …) and
			// Bind(y, …).
			return string.Format("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})", cue.a(scope), cuf.a(scope), ReturnText());
		}
		
		private string ReturnText()
		{
			// a and b must match the parameter names written by ToSimulationCode.
			return "simulation.Return(TranslationOptionModule.RandomParam(a, b))";
		}
		
		public override CodeExpressions.ValueExpression CreateCodeGen()
		{
			return new RandomParamCodeFactory(this);
		}
		
		public override CodeExpressions.ValueExpression CreateCodeGenWithArgs(System.CodeDom.CodeExpression[] arguments)
		{
			return new RandomParamCodeFactory(this, arguments);
		}
		
		public override void EmitMembers(System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
		{
			// Passes cjk, both operands and the null cug.
			global::D.RandomParamEmitter.A(members, options, cjk, cue, cuf, cug);
		}
		
		public override void EmitStatements(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomParamEmitter.A(statements, options, cjk, cue, cuf, cug);
		}
		
		/// <summary>
		/// Adds nothing to the statement collection, for any index.
		/// </summary>
		public override void EmitIndexedStatements(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
		{
		}
		
		/// <summary>
		/// Leaves the statement collection unchanged.
		/// </summary>
		public override void EmitAssignments(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
		}
		
		public override void EmitDeclarations(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomParamEmitter.B(statements, options, cjk, cue, cuf, cug);
		}
		
		public override ExpressionTree.Operand GetSourceExpression()
		{
			// Returns a two-operand RandomParamFunction and never wraps it in ComputationLift.
			return new Functions.RandomParamFunction(cue, cuf);
		}

		public override string ToString()
		{
			// For example, operands 2 and 5 give "randomParam(2, 5)".
			return "randomParam(" + cue + ", " + cuf + ")";
		}
		
		protected partial class RandomParamCodeFactory : global::Translation.CallFrameBase, global::ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
		{
			/// <summary>
			/// cuh is null unless the factory came from CreateCodeGenWithArgs; A supplies cjk to
			/// every Build call.
			/// </summary>
			private System.CodeDom.CodeExpression[] cuh;
			private global::RandomVariants.RandomParamExpression A;
			public RandomParamCodeFactory(RandomParamExpression owner)
			: this(owner, null)
			{
			}
			
			public RandomParamCodeFactory(RandomParamExpression owner, System.CodeDom.CodeExpression[] arguments)
			{
				this.A = owner;
				cuh = arguments;
			}
			
			private bool HasArguments()
			{
				// Both the array and cjk.T().i() must be non-null; otherwise each Build method
				// calls its cjk-only overload.
				return cuh != null && this.A.cjk.T().i() != null;
			}
			
			public virtual System.CodeDom.CodeExpression BuildValueCode()
			{
				if (!HasArguments()) {
					return global::D.RandomParamEmitter.A(this.A.cjk);
				} else {
					return global::D.RandomParamEmitter.A(cuh, this.A.cjk);
				}
			}
			
			public virtual System.CodeDom.CodeExpression BuildAssignCode()
			{
				if (!HasArguments()) {
					return global::D.RandomParamEmitter.a(this.A.cjk);
				} else {
					return global::D.RandomParamEmitter.a(cuh, this.A.cjk);
				}
			}
			
			public virtual System.CodeDom.CodeExpression BuildAddressCode()
			{
				if (!HasArguments()) {
					return global::D.RandomParamEmitter.B(this.A.cjk);
				} else {
					return global::D.RandomParamEmitter.B(cuh, this.A.cjk);
				}
			}
			
			public virtual System.CodeDom.CodeExpression BuildDefaultCode()
			{
				if (!HasArguments()) {
					return global::D.RandomParamEmitter.b(this.A.cjk);
				} else {
					return global::D.RandomParamEmitter.b(cuh, this.A.cjk);
				}
			}
		}
	}
}
