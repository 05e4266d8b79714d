/*
 * Represents a random integer stream built from two operands. It resolves to ActionShape.aqn only
 * when ActionShape.B holds for both operand shapes. GenerateChained applies g with the context to
 * each operand and returns a new expression that keeps the context, and ResolveBlock later reads
 * that context to choose between a queueing RandomIntStream and an empty stream. The bind script
 * nests two simulation.Bind calls, so both operands are bound before RandomIntStream is called.
 * The nested factory turns each operand into an ArgumentExpression and passes both to the emitter
 * in first/second order.
 */
namespace BlockComputations
{
	public partial class RandomIntStreamExpression : global::Translation.ComputationBase
	{
		/// <summary>
		/// Holds the second operand, bound as m2 in the script and printed second by ToString.
		/// </summary>
		private global::ExpressionTree.Operand cty;
		/// <summary>
		/// Holds the first operand, bound as m1 in the script and printed first.
		/// </summary>
		private global::ExpressionTree.Operand ctx;
		/// <summary>
		/// Null for expressions made by the public constructor, and ResolveBlock then takes the
		/// RandomIntStream branch.
		/// </summary>
		private global::ExpressionSemantics.EvalContext ctw;
		protected RandomIntStreamExpression(ExpressionSemantics.EvalContext context, global::ExpressionTree.Operand first, global::ExpressionTree.Operand second)
		{
			ctw = context;
			ctx = first;
			cty = second;
		}
		
		public RandomIntStreamExpression(global::ExpressionTree.Operand first, global::ExpressionTree.Operand second)
		{
			ctw = null;
			ctx = first;
			cty = second;
		}
		
		public override global::ExpressionTree.ExpressionNode Generate(ExpressionSemantics.EvalContext context)
		{
			// Neither operand is used: an EmptyStream is copied into the given context.
			return new global::App.Translation.EmptyStream().CopyIntoSpace(context);
		}
		
		public override global::ExpressionTree.ExpressionNode GenerateChained(ExpressionSemantics.EvalContext context)
		{
			// Applies g with the context to the first operand and then to the second, and the new
			// expression keeps the context for ResolveBlock.
			return new RandomIntStreamExpression(context, ctx.g(context), cty.g(context));
		}
		
		/// <summary>
		/// This is the lenient rule: when both shapes pass ActionShape.B it returns aqn, and every
		/// other combination gives ComputationNothing.a without an error.
		/// </summary>
		private ExpressionSemantics.ActionShape DomainShape(ExpressionSemantics.ActionShape first, ExpressionSemantics.ActionShape second)
		{
			if (global::ExpressionSemantics.ActionShape.B(first) && global::ExpressionSemantics.ActionShape.B(second)) {
				return global::ExpressionSemantics.ActionShape.aqn;
			} 
			return global::ExpressionTree.ComputationNothing.a;
		}
		
		/// <summary>
		/// This is the strict rule: when both shapes pass ActionShape.B it returns aqn, and
		/// otherwise it reports the failing argument.
		/// </summary>
		private ExpressionSemantics.ActionShape ScalarShape(ExpressionSemantics.ActionShape first, ExpressionSemantics.ActionShape second)
		{
			if (global::ExpressionSemantics.ActionShape.B(first) && global::ExpressionSemantics.ActionShape.B(second)) {
				return global::ExpressionSemantics.ActionShape.aqn;
			} else if (global::ExpressionSemantics.ActionShape.B(first)) {
				// Reached only when the first shape passes and the second fails, so the error
				// points at cty.
				throw new global::ExpressionCompilation.CompilationError(cty, "Expected the second argument to be a scalar expression");
			} else {
				// Reached whenever the first shape fails, whatever the second is, so two failing
				// operands report only ctx.
				throw new global::ExpressionCompilation.CompilationError(ctx, "Expected the first argument to be a scalar expression");
			}
		}
		
		public override ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			return new ExpressionSemantics.TypeRef(DomainShape(ctx.v().A(), cty.v().A()));
		}
		
		public override ExpressionSemantics.TypeRef ResolveSourceEntity ()
		{
			// Uses W() where ResolveTargetEntity uses v(), and passes the shapes to the throwing
			// ScalarShape.
			return new ExpressionSemantics.TypeRef(ScalarShape(ctx.W().A(), cty.W().A()));
		}
		
		public override string BuildBindScript(string scope)
		{
			// With operand scripts p and q, the output binds p to m1, then binds q to m2 inside
			// it, and returns RandomIntStream(m1, m2) through simulation.Return.
			return string.Format("simulation.Bind({0}, function(m1) {{\n  return simulation.Bind({1}, function(m2) {{\n    return simulation.Return (TranslationOptionModule.RandomIntStream(m1, m2));\n  }})\n}})", ctx.a(scope), cty.a(scope));
		}

		public override CodeExpressions.ValueExpression CreateExpression()
		{
			return new RandomIntStreamCodeFactory(this);
		}
		
		public override CodeExpressions.ValueExpression CreateExpression(System.CodeDom.CodeExpression[] arguments)
		{
			return new RandomIntStreamCodeFactory(this, arguments);
		}
		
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
			// A null context short-circuits the condition before aC is called on ctw.
			if (ctw == null || !ctw.aC()) {
				return new global::App.Queueing.RandomIntStream(ctx, cty);
			} else {
				return new F.EmptyStream();
			}
		}
		
		public override string ToString()
		{
			return "Stream.randomInt(" + ctx + ", " + cty + ")";
		}	
		
		protected partial class RandomIntStreamCodeFactory : global::d.IEmptyStream, CodeExpressions.ValueExpression
		{
			private global::ExpressionCompilation.ArgumentExpression a;
			private global::ExpressionCompilation.ArgumentExpression A;
			public RandomIntStreamCodeFactory(RandomIntStreamExpression owner)
			{
				this.A = (global::ExpressionCompilation.ArgumentExpression)owner.ctx.A();
				this.a = (global::ExpressionCompilation.ArgumentExpression)owner.cty.A();
			}
			
			public RandomIntStreamCodeFactory(RandomIntStreamExpression owner, System.CodeDom.CodeExpression[] arguments)
			{
				this.A = (global::ExpressionCompilation.ArgumentExpression)owner.ctx.A(arguments);
				this.a = (global::ExpressionCompilation.ArgumentExpression)owner.cty.A(arguments);
			}
		
			public virtual System.CodeDom.CodeExpression BuildStreamCode()
			{
				// Passes the first operand's argument, then the second's, keeping the order used
				// by the script and by ToString.
				return global::D.RandomIntStreamEmitter.A(this.A.L(), this.a.L());
			}
		}
	}
}
