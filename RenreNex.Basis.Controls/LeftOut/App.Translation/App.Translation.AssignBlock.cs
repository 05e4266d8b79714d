using System.CodeDom;

namespace App.Translation
{
	/// <summary>Represents a definition of an assignment.</summary>
	public partial class AssignBlock : global::Translation.ComputationBase
	{
		// for internal use
		protected AssignBlock(ExpressionSemantics.EvalContext env, string field, ExpressionTree.Operand value)
		{
			// Rebuild uses this to attach the unit. The public constructor leaves it null.
			this.bzg = env;
			this.bzh = field;
			this.bzi = value;
		}

		/// <summary>Initializes a new instance of the class.</summary>
		public AssignBlock(string field, ExpressionTree.Operand value)
		{
			this.bzg = null;
			this.bzh = field;
			this.bzi = value;
		}

		/// <summary>Closes the expression returning an identical expression
		/// that has no free variables.</summary>
		/// <param name="env">Stores the information about the formed unit of the translation.</param>
		public override ExpressionTree.ExpressionNode Reduce(ExpressionSemantics.EvalContext env)
		{
			// Neither the field nor the value is carried over; the result comes entirely from
			// ForwardBuilder.
			return new global::BlockComputations.ForwardBuilder().F(env);
		}

		/// <summary>Unpack the expression.</summary>
		/// <param name="env">Stores the information about the formed unit of the translation.</param>
		public override ExpressionTree.ExpressionNode Rebuild(ExpressionSemantics.EvalContext env)
		{
			return new AssignBlock(env, this.bzh, this.bzi.g(env));
		}
		
		private ExpressionSemantics.ActionShape ResolveValueType(ExpressionSemantics.ActionShape valueType)
		{
			// Only a value that passes the scalar test gives type aqi; any other value gives
			// "nothing", and the strict variant throws.
			if (global::ExpressionSemantics.ActionShape.B(valueType))
			{
				return global::ExpressionSemantics.ActionShape.aqi;
			}
			return ExpressionTree.ComputationNothing.a;
		}
		
		private ExpressionSemantics.ActionShape ResolveStrictValueType(ExpressionSemantics.ActionShape valueType)
		{
			if (global::ExpressionSemantics.ActionShape.B(valueType))
			{
				return global::ExpressionSemantics.ActionShape.aqi;
			}
			throw new ExpressionCompilation.CompilationError(this.bzi,
				"Expected a scalar expression");
		}
		
		/// <summary>Gets the expression type.</summary>
		public override ExpressionSemantics.TypeRef AsValue()
		{
			return new ExpressionSemantics.TypeRef(this.ResolveValueType(this.bzi.v().A()));
		}
		
		/// <summary>Gets the exclusive expression type.</summary>
		public override ExpressionSemantics.TypeRef AsStrictValue()
		{
			return new ExpressionSemantics.TypeRef(this.ResolveStrictValueType(this.bzi.W().A()));
		}

		/// <summary>Prepares the environment for the translation.</summary>
		/// <param name="prefix">The prefix used for translation.</param>
		public override string ToSource(string prefix)
		{
			// The field text is written into the script as a quoted string, as the first argument of
			// AssignmentBlock.
			return string.Format("simulation.Bind({0}, function(x) {{\n  return simulation.Return (TranslationOptionModule.AssignmentBlock(\"{1}\", x));\n}})",
				this.bzi.a(prefix),
				this.bzh);
		}

		/// <summary>Generate a code.</summary>
		public override CodeExpressions.ValueExpression BuildCode()
		{
			return new AssignExpression(this);
		}

		/// <summary>Generate a code.</summary>
		public override CodeExpressions.ValueExpression BuildCodeWith(CodeExpression[] arguments)
		{
			return new AssignExpression(this, arguments);
		}

		/// <summary>Adds no type members.</summary>
		/// <param name="members">The collection of type members.</param>
		/// <param name="options">The generation options.</param>
		public override void EmitMembers(
			CodeTypeMemberCollection members,
			ExpressionSemantics.GenOptions options)
		{
			// do nothing
		}

		/// <summary>Adds no statements.</summary>
		/// <param name="statements">The collection of statements.</param>
		/// <param name="options">The generation options.</param>
		public override void EmitStatements(
			CodeStatementCollection statements,
			ExpressionSemantics.GenOptions options)
		{
			// do nothing
		}

		/// <summary>Adds no statements.</summary>
		/// <param name="statements">The collection of statements.</param>
		/// <param name="options">The generation options.</param>
		/// <param name="count">The count.</param>
		public override void EmitStatementsAt(
			CodeStatementCollection statements,
			ExpressionSemantics.GenOptions options,
			int count)
		{
			// do nothing
		}

		/// <summary>Adds no initialization statements.</summary>
		/// <param name="statements">The collection of statements.</param>
		/// <param name="options">The generation options.</param>
		public override void EmitInit(
			CodeStatementCollection statements,
			ExpressionSemantics.GenOptions options)
		{
			// do nothing
		}

		/// <summary>Adds no final statements.</summary>
		/// <param name="statements">The collection of statements.</param>
		/// <param name="options">The generation options.</param>
		public override void EmitFinal(
			CodeStatementCollection statements,
			ExpressionSemantics.GenOptions options)
		{
			// do nothing
		}

		/// <summary>Return the dependency parent.</summary>
		public override ExpressionTree.Operand GetReplacement()
		{
			// An instance with no unit, as built by the public constructor, always takes the
			// second branch.
			if ((this.bzg != null) && this.bzg.aC())
			{
				return new global::Blocks.IdentityBlock();
			}
			else
			{
				// The replacement keeps both the field name and the value operand.
				return new F.du(this.bzh, this.bzi);
			}
		}

		/// <summary>Return a string representation of the expression.</summary>
		public override string ToString()
		{
			// Field "count" and value v print as "Block.assign (transact.count <- v)".
			return "Block.assign (transact." + this.bzh + " <- " + this.bzi + ")";
		}
		
		/// <summary>Represents a definition.</summary>
		protected partial class AssignExpression : d.CountExpressionBase, CodeExpressions.ValueExpression
		{
			/// <summary>Initializes a new instance of the class.</summary>
			public AssignExpression(
				AssignBlock block)
			{
				this.A = block.bzh;
				// The value must generate a ExpressionCompilation.ArgumentExpression; otherwise the cast throws
				// InvalidCastException.
				this.bzj = (ExpressionCompilation.ArgumentExpression)block.bzi.A();
			}

			/// <summary>Initializes a new instance of the class.</summary>
			public AssignExpression(
				AssignBlock block,
				System.CodeDom.CodeExpression[] arguments)
			{
				this.A = block.bzh;
				this.bzj = (ExpressionCompilation.ArgumentExpression)block.bzi.A(arguments);
			}

			/// <summary>Gets the portion value.</summary>
			/// <remarks>The code depends on the generated unit.</remarks>
			public virtual System.CodeDom.CodeExpression ToCode()
			{
				// The field name and the value's code are combined into one expression.
				return C.z.A(this.A, this.bzj.k());
			}
		}
	}
}
