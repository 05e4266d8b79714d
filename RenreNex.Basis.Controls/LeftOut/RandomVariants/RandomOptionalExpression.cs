/*
 * Represents a random call with two required operands and an optional third as a node in an
 * expression tree. The Resolve methods rebuild it for an evaluation context, and the Check methods
 * validate the two operands before deferring to the base class. ToSimulationCode produces a Bind
 * chain that ends in TranslationOptionModule.Random. CodeDom output goes to RandomParamEmitter,
 * either from the Emit methods or through RandomOptionalCodeFactory. The inherited cji and cjj
 * feed the emitters, GetSourceExpression and ToString.
 */
namespace RandomVariants
{
	public partial class RandomOptionalExpression : BlockComputations.DoubleSpaceExpression
	{
		/// <summary>
		/// cso holds the first operand and csp the second; every output lists cso before csp.
		/// </summary>
		private global::ExpressionTree.Operand csp;
		private global::ExpressionTree.Operand cso;
		/// <summary>
		/// Used by the Resolve methods; the third operand goes to the base constructor and may be
		/// null.
		/// </summary>
		protected RandomOptionalExpression(ExpressionSemantics.EvalContext context, ExpressionTree.Operand first, ExpressionTree.Operand second, ExpressionTree.Operand third)
		:
			base(context, third)
		{
			cso = first;
			csp = second;
		}
		
		/// <summary>
		/// No third operand: the base is built with its parameterless constructor.
		/// </summary>
		public RandomOptionalExpression(ExpressionTree.Operand first, ExpressionTree.Operand second)
		{
			cso = first;
			csp = second;
		}

		/// <summary>
		/// The third operand is passed to the base constructor rather than stored here.
		/// </summary>
		public RandomOptionalExpression(ExpressionTree.Operand first, ExpressionTree.Operand second, ExpressionTree.Operand third)
		:
			base(third)
		{
			cso = first;
			csp = second;
		}
		
		public override ExpressionTree.ExpressionNode ResolveTransact(ExpressionSemantics.EvalContext context)
		{
			ExpressionTree.Operand first = cso.G(context);
			ExpressionTree.Operand second = csp.G(context);
			// A missing cjj stays missing in the copy. A present cjj goes through g, even though
			// the two main operands go through G on this path.
			if (cjj == null) {
				return new RandomOptionalExpression(context, first, second, null);
			} else {
				return new RandomOptionalExpression(context, first, second, cjj.g(context));
			}
		}
		
		public override ExpressionTree.ExpressionNode ResolveInSpace(ExpressionSemantics.EvalContext context)
		{
			// All three operands go through g here.
			ExpressionTree.Operand first = cso.g(context);
			ExpressionTree.Operand second = csp.g(context);
			if (cjj == null) {
				return new RandomOptionalExpression(context, first, second, null);
			} else {
				return new RandomOptionalExpression(context, first, second, cjj.g(context));
			}
		}
		
		public override ExpressionSemantics.TypeRef CheckDomain ()
		{
			// Checks cso, then csp; the first failure returns TypeRef.ami without reaching
			// base.CheckDomain.
			if (!cso.v().b()) {
				return global::ExpressionSemantics.TypeRef.ami;
			} else if (!csp.v().b()) {
				return global::ExpressionSemantics.TypeRef.ami;
			} else {
				return base.CheckDomain();
			}
		}
		
		public override ExpressionSemantics.TypeRef CheckScalarArguments ()
		{
			// The CompilationError carries the failing operand; csp is examined only after cso
			// passes.
			if (!cso.W().b()) {
				throw new global::ExpressionCompilation.CompilationError(cso, "The argument must be a scalar expression");
			} else if (!csp.W().b()) {
				throw new global::ExpressionCompilation.CompilationError(csp, "The argument must be a scalar expression");
			} else {
				return base.CheckScalarArguments();
			}
		}
		
		public override string ToSimulationCode(string scope)
		{
			// With operands rendering as x and y, the result is simulation.Bind(x, function(a) {
			// return simulation.Bind(y, function(b) { return
			// simulation.Return(TranslationOptionModule.Random(a, b)); }); }).
			return string.Format("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})", cso.a(scope), csp.a(scope), ReturnText());
		}
		
		private string ReturnText()
		{
			// The names a and b have to match the parameters written by ToSimulationCode.
			return "simulation.Return(TranslationOptionModule.Random(a, b))";
		}
		
		public override CodeExpressions.ValueExpression CreateCodeGen()
		{
			return new RandomOptionalCodeFactory(this);
		}
		
		public override CodeExpressions.ValueExpression CreateCodeGenWithArgs(System.CodeDom.CodeExpression[] arguments)
		{
			// The supplied arguments reach the factory, which uses them only when HasArguments
			// holds.
			return new RandomOptionalCodeFactory(this, arguments);
		}
		
		public override void EmitMembers(System.CodeDom.CodeTypeMemberCollection members, ExpressionSemantics.GenOptions options)
		{
			// Each Emit method passes cji, cso, csp and cjj in that order; EmitIndexedStatements
			// also inserts the index before cji.
			global::D.RandomParamEmitter.A(members, options, cji, cso, csp, cjj);
		}
		
		public override void EmitStatements(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomParamEmitter.A(statements, options, cji, cso, csp, cjj);
		}
		
		public override void EmitIndexedStatements(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options, int index)
		{
			global::D.RandomParamEmitter.A(statements, options, index, cji, cso, csp, cjj);
		}
		
		public override void EmitAssignments(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomParamEmitter.a(statements, options, cji, cso, csp, cjj);
		}
		
		public override void EmitDeclarations(System.CodeDom.CodeStatementCollection statements, ExpressionSemantics.GenOptions options)
		{
			global::D.RandomParamEmitter.B(statements, options, cji, cso, csp, cjj);
		}
		
		public override ExpressionTree.Operand GetSourceExpression()
		{
			// Needs a non-null cji because aC is called without a check. When aC is true, the
			// RandomFunction is wrapped in ComputationLift, matching the init form in ToString.
			if (cji.aC()) {
				return new Blocks.ComputationLift(new Functions.RandomFunction(cso, csp, cjj));
			} else {
				return new Functions.RandomFunction(cso, csp, cjj);
			}
		}
		
		public override string ToString()
		{
			string args;
			// cjj is listed as a third argument only when present.
			if (cjj != null) {
				args = "(" + cso + ", " + csp + ", " + cjj + ")";
			} else {
				args = "(" + cso + ", " + csp + ")";
			}
			// The null test comes first so the aC and ac calls are safe from null. For example,
			// cji set with aC true and operands 0 and 1 give "init (random:" + cji.R() + " (0,
			// 1))".
			if (cji == null) {
				return "random " + args;
			} else if (cji.aC()) {
				return "init (random:" + cji.R() + " " + args + ")";
			} else if (cji.ac()) {
				return "random:" + cji.aD().R() + " " + args;
			} else {
				return "random:" + cji.R() + " " + args;
			}
		}
		
		protected partial class RandomOptionalCodeFactory : global::Translation.CallFrameBase, global::ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
		{
			/// <summary>
			/// csq is the argument array, or null when the factory came from CreateCodeGen; A is
			/// the owning expression.
			/// </summary>
			private System.CodeDom.CodeExpression[] csq;
			private global::RandomVariants.RandomOptionalExpression A;
			public RandomOptionalCodeFactory(RandomOptionalExpression owner)
			: this(owner, null)
			{
			}
			
			public RandomOptionalCodeFactory(RandomOptionalExpression owner, System.CodeDom.CodeExpression[] arguments)
			{
				this.A = owner;
				csq = arguments;
			}
			
			private bool HasArguments()
			{
				// A non-null but empty array still counts. If either test fails, each Build method
				// takes the overload that passes only cji.
				return csq != null && this.A.cji.T().i() != null;
			}
			
			public virtual System.CodeDom.CodeExpression BuildValueCode()
			{
				if (!HasArguments()) {
					return global::D.RandomParamEmitter.A(this.A.cji);
				} else {
					return global::D.RandomParamEmitter.A(csq, this.A.cji);
				}
			}
			
			public virtual System.CodeDom.CodeExpression BuildAssignCode()
			{
				if (!HasArguments()) {
					return global::D.RandomParamEmitter.a(this.A.cji);
				} else {
					return global::D.RandomParamEmitter.a(csq, this.A.cji);
				}
			}
			
			public virtual System.CodeDom.CodeExpression BuildAddressCode()
			{
				if (!HasArguments()) {
					return global::D.RandomParamEmitter.B(this.A.cji);
				} else {
					return global::D.RandomParamEmitter.B(csq, this.A.cji);
				}
			}
			
			public virtual System.CodeDom.CodeExpression BuildDefaultCode()
			{
				if (!HasArguments()) {
					return global::D.RandomParamEmitter.b(this.A.cji);
				} else {
					return global::D.RandomParamEmitter.b(csq, this.A.cji);
				}
			}
		}
	}
}
