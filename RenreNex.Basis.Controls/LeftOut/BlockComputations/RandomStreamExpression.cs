/*
 * Models a two-operand random stream node that is rewritten for an evaluation context and then
 * turned into script text, a runtime operand or generated code. GenerateChained copies the node
 * with the context and both operands rewritten through g, and ResolveBlock later uses that context
 * to choose between a RandomStream and an EmptyStream operand. Shapes are resolved in two modes:
 * ResolveTargetEntity reports a mismatch as ComputationNothing.a, while ResolveSourceEntity throws
 * a CompilationError against the offending operand. Code comes from the nested
 * RandomStreamCodeFactory, and all five Emit hooks are empty.
 */
namespace BlockComputations
{
	public partial class RandomStreamExpression : global::Translation.ComputationBase
	{
		/// <summary>
		/// Second operand; the constructors assign it from their second parameter.
		/// </summary>
		private global::ExpressionTree.Operand cup;
		/// <summary>
		/// First operand.
		/// </summary>
		private global::ExpressionTree.Operand cuo;
		/// <summary>
		/// Context given by GenerateChained through the protected constructor; the public
		/// constructor leaves it null, which ResolveBlock handles the same way as a context whose
		/// aC() is false.
		/// </summary>
		private global::ExpressionSemantics.EvalContext cun;
		protected RandomStreamExpression(ExpressionSemantics.EvalContext context, global::ExpressionTree.Operand first, global::ExpressionTree.Operand second)
		{
			cun = context;
			cuo = first;
			cup = second;
		}
		
		public RandomStreamExpression(global::ExpressionTree.Operand first, global::ExpressionTree.Operand second)
		{
			cun = null;
			cuo = first;
			cup = second;
		}
		
		/// <summary>
		/// Keeps neither operand: the result is a fresh EmptyStream passed through CopyIntoSpace
		/// with the given context.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate(ExpressionSemantics.EvalContext context)
		{
			return new global::App.Translation.EmptyStream().CopyIntoSpace(context);
		}
		
		public override global::ExpressionTree.ExpressionNode GenerateChained(ExpressionSemantics.EvalContext context)
		{
			// Builds a new node rather than changing this one, so this node keeps its own context
			// and operands.
			return new RandomStreamExpression(context, cuo.g(context), cup.g(context));
		}
		
		/// <summary>
		/// Lenient check used by ResolveTargetEntity: aqn only when ActionShape.B holds for both
		/// shapes, otherwise ComputationNothing.a with no error.
		/// </summary>
		private ExpressionSemantics.ActionShape DomainShape(ExpressionSemantics.ActionShape first, ExpressionSemantics.ActionShape second)
		{
			if (global::ExpressionSemantics.ActionShape.B(first) && global::ExpressionSemantics.ActionShape.B(second)) {
				return global::ExpressionSemantics.ActionShape.aqn;
			} 
			return global::ExpressionTree.ComputationNothing.a;
		}
		
		/// <summary>
		/// Strict check used by ResolveSourceEntity, with the same test. If B fails for the first
		/// shape, the error names the first operand whatever the second is, so when both fail the
		/// first operand is reported.
		/// </summary>
		private ExpressionSemantics.ActionShape ScalarShape(ExpressionSemantics.ActionShape first, ExpressionSemantics.ActionShape second)
		{
			if (global::ExpressionSemantics.ActionShape.B(first) && global::ExpressionSemantics.ActionShape.B(second)) {
				return global::ExpressionSemantics.ActionShape.aqn;
			} else if (global::ExpressionSemantics.ActionShape.B(first)) {
				throw new global::ExpressionCompilation.CompilationError(cup, "Expected the second argument to be a scalar expression");
			} else {
				throw new global::ExpressionCompilation.CompilationError(cuo, "Expected the first argument to be a scalar expression");
			}
		}
		
		public override ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			return new ExpressionSemantics.TypeRef(DomainShape(cuo.v().A(), cup.v().A()));
		}
		
		public override ExpressionSemantics.TypeRef ResolveSourceEntity ()
		{
			return new ExpressionSemantics.TypeRef(ScalarShape(cuo.W().A(), cup.W().A()));
		}
		
		public override string BuildBindScript(string scope)
		{
			// Braces are doubled for string.Format. The first operand is bound to m1, and the
			// second is bound to m2 inside it. With operands rendering as a and b, the script
			// reads simulation.Bind(a, function(m1) { return simulation.Bind(b, function(m2) { ...
			// RandomStream(m1, m2) ... }) }).
			return string.Format("simulation.Bind({0}, function(m1) {{\n  return simulation.Bind({1}, function(m2) {{\n    return simulation.Return (TranslationOptionModule.RandomStream(m1, m2));\n  }})\n}})", cuo.a(scope), cup.a(scope));
		}

		public override CodeExpressions.ValueExpression CreateExpression()
		{
			return new RandomStreamCodeFactory(this);
		}
		
		public override CodeExpressions.ValueExpression CreateExpression(System.CodeDom.CodeExpression[] arguments)
		{
			return new RandomStreamCodeFactory(this, arguments);
		}
		
		/// <summary>
		/// These hooks add nothing to the generated type or statement lists.
		/// </summary>
		public override void EmitTypeMembers(System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
		{
		}

		public override void EmitStatements(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
		}

		public override void EmitStatementsAt(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
		{
		}

		public override void EmitPostStatements(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
		}

		public override void EmitDeclarations(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
		}

		public override global::ExpressionTree.Operand ResolveBlock()
		{
			// A null context or one whose aC() is false yields a runtime RandomStream over both
			// operands; any other context yields an EmptyStream.
			if (cun == null || !cun.aC()) {
				return new global::App.Expressions.RandomStream(cuo, cup);
			} else {
				return new F.EmptyStream();
			}
		}
		
		public override string ToString()
		{
			// Operands A and B render as "Stream.random(A, B)".
			return "Stream.random(" + cuo + ", " + cup + ")";
		}	
		
		protected partial class RandomStreamCodeFactory : global::d.IEmptyStream, CodeExpressions.ValueExpression
		{
			/// <summary>
			/// Holds the second operand's result, while A holds the first's; the capitalisation
			/// runs opposite to the parameter order.
			/// </summary>
			private global::ExpressionCompilation.ArgumentExpression a;
			private global::ExpressionCompilation.ArgumentExpression A;
			public RandomStreamCodeFactory(RandomStreamExpression owner)
			{
				// The cast throws InvalidCastException if A() returns something that is not an
				// ArgumentExpression; the overload that takes arguments casts in the same way.
				this.A = (global::ExpressionCompilation.ArgumentExpression)owner.cuo.A();
				this.a = (global::ExpressionCompilation.ArgumentExpression)owner.cup.A();
			}
			
			public RandomStreamCodeFactory(RandomStreamExpression owner, System.CodeDom.CodeExpression[] arguments)
			{
				this.A = (global::ExpressionCompilation.ArgumentExpression)owner.cuo.A(arguments);
				this.a = (global::ExpressionCompilation.ArgumentExpression)owner.cup.A(arguments);
			}
		
			public virtual System.CodeDom.CodeExpression BuildStreamCode()
			{
				// The first operand goes first and the second goes second.
				return global::D.RandomStreamEmitter.A(this.A.k(), this.a.k());
			}
		}
	}
}
