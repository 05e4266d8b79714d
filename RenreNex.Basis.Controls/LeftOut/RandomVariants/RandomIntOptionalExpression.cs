/*
 * Represents a randomInt call with two required operands and an optional third as a node in an
 * expression tree, and turns it into several kinds of output. The Resolve methods rebuild the node
 * for an evaluation context, and the Check methods validate the two operands before deferring to
 * the base class. ToSimulationCode produces text for the simulation script. CodeDom output goes to
 * RandomIntEmitter, either directly from the Emit methods or through the nested
 * RandomIntOptionalCodeFactory that CreateCodeGen returns. The emitters, GetSourceExpression and
 * ToString read the inherited cji and cjj alongside the two operands held here.
 */
namespace RandomVariants
{
	public partial class RandomIntOptionalExpression : BlockComputations.DoubleSpaceExpression
	{
		/// <summary>
		/// ctf holds the first operand and ctg the second, whatever the declaration order suggests;
		/// every output passes ctf before ctg.
		/// </summary>
		private global::ExpressionTree.Operand ctg;
		private global::ExpressionTree.Operand ctf;
		/// <summary>
		/// Used by the Resolve methods: the context and the third operand go to the base
		/// constructor, and the third may be null.
		/// </summary>
		protected RandomIntOptionalExpression(ExpressionSemantics.EvalContext context, ExpressionTree.Operand first, ExpressionTree.Operand second, ExpressionTree.Operand third)
		:
			base(context, third)
		{
			ctf = first;
			ctg = second;
		}
		
		/// <summary>
		/// Two-operand form: the base class is built with its parameterless constructor, so no
		/// third operand reaches it.
		/// </summary>
		public RandomIntOptionalExpression(ExpressionTree.Operand first, ExpressionTree.Operand second)
		{
			ctf = first;
			ctg = second;
		}

		/// <summary>
		/// Three-operand form: the third operand is handed to the base constructor rather than
		/// stored in a field here.
		/// </summary>
		public RandomIntOptionalExpression(ExpressionTree.Operand first, ExpressionTree.Operand second, ExpressionTree.Operand third)
		:
			base(third)
		{
			ctf = first;
			ctg = second;
		}
		
		/// <summary>
		/// Returns a new node instead of changing this one, so the unresolved tree stays usable.
		/// </summary>
		public override ExpressionTree.ExpressionNode ResolveTransact(ExpressionSemantics.EvalContext context)
		{
			ExpressionTree.Operand first = ctf.G(context);
			ExpressionTree.Operand second = ctg.G(context);
			// A null cjj stays null in the copy, so the two-operand form survives resolution. Note
			// that cjj goes through g on this path, while the two main operands go through G.
			if (cjj == null) {
				return new RandomIntOptionalExpression(context, first, second, null);
			} else {
				return new RandomIntOptionalExpression(context, first, second, cjj.g(context));
			}
		}
		
		/// <summary>
		/// Same shape as ResolveTransact, but all three operands go through g.
		/// </summary>
		public override ExpressionTree.ExpressionNode ResolveInSpace(ExpressionSemantics.EvalContext context)
		{
			ExpressionTree.Operand first = ctf.g(context);
			ExpressionTree.Operand second = ctg.g(context);
			if (cjj == null) {
				return new RandomIntOptionalExpression(context, first, second, null);
			} else {
				return new RandomIntOptionalExpression(context, first, second, cjj.g(context));
			}
		}
		
		public override ExpressionSemantics.TypeRef CheckDomain ()
		{
			// The first operand is tested before the second. If either fails, TypeRef.ami is
			// returned and base.CheckDomain is never reached.
			if (!ctf.v().b()) {
				return global::ExpressionSemantics.TypeRef.ami;
			} else if (!ctg.v().b()) {
				return global::ExpressionSemantics.TypeRef.ami;
			} else {
				return base.CheckDomain();
			}
		}
		
		public override ExpressionSemantics.TypeRef CheckScalarArguments ()
		{
			// Only the first non-scalar operand is reported, and the CompilationError names it. A
			// bad second operand surfaces only once the first passes.
			if (!ctf.W().b()) {
				throw new global::ExpressionCompilation.CompilationError(ctf, "The argument must be a scalar expression");
			} else if (!ctg.W().b()) {
				throw new global::ExpressionCompilation.CompilationError(ctg, "The argument must be a scalar expression");
			} else {
				return base.CheckScalarArguments();
			}
		}
		
		public override string ToSimulationCode(string scope)
		{
			// Doubled braces become literal braces in the output. With operands rendering as x and
			// y, the result is simulation.Bind(x, function(a) { return simulation.Bind(y,
			// function(b) { return simulation.Return(TranslationOptionModule.RandomInt(a, b)); });
			// }).
			return string.Format("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})", ctf.a(scope), ctg.a(scope), ReturnText());
		}
		
		private string ReturnText()
		{
			// The names a and b must match the lambda parameters written by ToSimulationCode, or
			// the generated script refers to unbound names.
			return "simulation.Return(TranslationOptionModule.RandomInt(a, b))";
		}
		
		public override CodeExpressions.ValueExpression CreateCodeGen()
		{
			// The factory built here has no argument array, so every Build call takes the cji-only
			// emitter overloads.
			return new RandomIntOptionalCodeFactory(this);
		}
		
		public override CodeExpressions.ValueExpression CreateCodeGenWithArgs(System.CodeDom.CodeExpression[] arguments)
		{
			return new RandomIntOptionalCodeFactory(this, arguments);
		}
		
		public override void EmitMembers(System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
		{
			// Each Emit method forwards cji, ctf, ctg and cjj in that order; only
			// EmitIndexedStatements also passes the index.
			global::D.RandomIntEmitter.A(members, options, cji, ctf, ctg, cjj);
		}
		
		public override void EmitStatements(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomIntEmitter.A(statements, options, cji, ctf, ctg, cjj);
		}
		
		public override void EmitIndexedStatements(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
		{
			global::D.RandomIntEmitter.A(statements, options, index, cji, ctf, ctg, cjj);
		}
		
		public override void EmitAssignments(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomIntEmitter.a(statements, options, cji, ctf, ctg, cjj);
		}
		
		public override void EmitDeclarations(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomIntEmitter.B(statements, options, cji, ctf, ctg, cjj);
		}
		
		public override ExpressionTree.Operand GetSourceExpression()
		{
			// cji must be non-null here because aC is called on it directly. The same aC result
			// that wraps the function in ComputationLift also selects the init form in ToString.
			if (cji.aC()) {
				return new Blocks.ComputationLift(new Functions.RandomIntFunction(ctf, ctg, cjj));
			} else {
				return new Functions.RandomIntFunction(ctf, ctg, cjj);
			}
		}
		
		public override string ToString()
		{
			string args;
			if (cjj != null) {
				// The third operand appears in the argument text only when cjj is present.
				args = "(" + ctf + ", " + ctg + ", " + cjj + ")";
			} else {
				args = "(" + ctf + ", " + ctg + ")";
			}
			// cji is tested for null first, so the later aC and ac calls never run on null. For
			// example, operands 1 and 6 with no cjj and no cji give "randomInt (1, 6)".
			if (cji == null) {
				return "randomInt " + args;
			} else if (cji.aC()) {
				return "init (randomInt:" + cji.R() + " " + args + ")";
			} else if (cji.ac()) {
				return "randomInt:" + cji.aD().R() + " " + args;
			} else {
				return "randomInt:" + cji.R() + " " + args;
			}
		}
		
		protected partial class RandomIntOptionalCodeFactory : global::Translation.CallFrameBase, global::ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
		{
			/// <summary>
			/// cth is the argument array, which is null when the factory comes from CreateCodeGen.
			/// A is the owning expression, whose cji is read on every Build call.
			/// </summary>
			private System.CodeDom.CodeExpression[] cth;
			private global::RandomVariants.RandomIntOptionalExpression A;
			public RandomIntOptionalCodeFactory(RandomIntOptionalExpression owner)
			: this(owner, null)
			{
			}
			
			public RandomIntOptionalCodeFactory(RandomIntOptionalExpression owner, System.CodeDom.CodeExpression[] arguments)
			{
				this.A = owner;
				cth = arguments;
			}
			
			private bool HasArguments()
			{
				// An empty array still counts as given. When this returns false, each Build method
				// uses the RandomIntEmitter overload that takes only cji.
				return cth != null && this.A.cji.T().i() != null;
			}
			
			public virtual System.CodeDom.CodeExpression BuildValueCode()
			{
				if (!HasArguments()) {
					return global::D.RandomIntEmitter.A(this.A.cji);
				} else {
					return global::D.RandomIntEmitter.A(cth, this.A.cji);
				}
			}
			
			public virtual System.CodeDom.CodeExpression BuildAssignCode()
			{
				if (!HasArguments()) {
					return global::D.RandomIntEmitter.a(this.A.cji);
				} else {
					return global::D.RandomIntEmitter.a(cth, this.A.cji);
				}
			}
			
			public virtual System.CodeDom.CodeExpression BuildAddressCode()
			{
				if (!HasArguments()) {
					return global::D.RandomIntEmitter.B(this.A.cji);
				} else {
					return global::D.RandomIntEmitter.B(cth, this.A.cji);
				}
			}
			
			public virtual System.CodeDom.CodeExpression BuildDefaultCode()
			{
				if (!HasArguments()) {
					return global::D.RandomIntEmitter.b(this.A.cji);
				} else {
					return global::D.RandomIntEmitter.b(cth, this.A.cji);
				}
			}
		}
	}
}
