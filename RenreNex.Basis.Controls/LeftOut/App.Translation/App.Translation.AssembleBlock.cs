using System.CodeDom;
 
namespace App.Translation
{
	/// <summary>Represents a block wrapper in the functional expressions.</summary>
	public partial class AssembleBlock : global::Translation.ComputationBase
	{
		// for internal use
		protected AssembleBlock(ExpressionSemantics.EvalContext env, ExpressionTree.Operand block)
		{
			// Rebuild uses this to attach the unit. The public constructor leaves it null.
			this.bzc = env;
			this.bzd = block;
		}

		/// <summary>Initializes a new instance of the class.</summary>
		public AssembleBlock(ExpressionTree.Operand block)
		{
			this.bzc = null;
			this.bzd = block;
		}

		/// <summary>Closes the expression returning an identical expression
		/// that has no free variables.</summary>
		/// <param name="env">Stores the information about the formed unit of the translation.</param>
		public override ExpressionTree.ExpressionNode Reduce(ExpressionSemantics.EvalContext env)
		{
			// The block operand is not carried over; the result comes entirely from
			// ForwardBuilder.
			return new global::BlockComputations.ForwardBuilder().F(env);
		}

		/// <summary>Unpack the expression.</summary>
		/// <param name="env">Stores the information about the formed unit of the translation.</param>
		public override ExpressionTree.ExpressionNode Rebuild(ExpressionSemantics.EvalContext env)
		{
			return new AssembleBlock(env, this.bzd.g(env));
		}
		
		private ExpressionSemantics.ActionShape ResolveBlockType(ExpressionSemantics.ActionShape blockType)
		{
			// Only a block that passes the scalar test gets type aqi; any other block gives
			// "nothing", and the strict variant throws.
			if (global::ExpressionSemantics.ActionShape.B(blockType))
			{
				return global::ExpressionSemantics.ActionShape.aqi;
			}
			return ExpressionTree.ComputationNothing.a;
		}
		
		private ExpressionSemantics.ActionShape ResolveStrictBlockType(ExpressionSemantics.ActionShape blockType)
		{
			if (global::ExpressionSemantics.ActionShape.B(blockType))
			{
				return global::ExpressionSemantics.ActionShape.aqi;
			}
			throw new ExpressionCompilation.CompilationError(this.bzd,
				"Expected a scalar expression");
		}
		
		/// <summary>Gets the expression type.</summary>
		public override ExpressionSemantics.TypeRef AsValue()
		{
			return new ExpressionSemantics.TypeRef(this.ResolveBlockType(this.bzd.v().A()));
		}
		
		/// <summary>Gets the exclusive expression type.</summary>
		public override ExpressionSemantics.TypeRef AsStrictValue()
		{
			return new ExpressionSemantics.TypeRef(this.ResolveStrictBlockType(this.bzd.W().A()));
		}

		/// <summary>Prepares the environment for the translation.</summary>
		/// <param name="prefix">The prefix used for translation.</param>
		public override string ToSource(string prefix)
		{
			// The block is evaluated first and its value d is passed to AssembleBlock.
			return string.Format("simulation.Bind({0}, function(d) {{\n  return simulation.Return (TranslationOptionModule.AssembleBlock(d));\n}})",
				this.bzd.a(prefix));
		}

		/// <summary>Generate a code.</summary>
		public override CodeExpressions.ValueExpression BuildCode()
		{
			return new AssembleExpression(this);
		}

		/// <summary>Generate a code.</summary>
		public override CodeExpressions.ValueExpression BuildCodeWith(CodeExpression[] arguments)
		{
			return new AssembleExpression(this, arguments);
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
			if ((this.bzc != null) && this.bzc.aC())
			{
				return new global::Blocks.IdentityBlock();
			}
			else
			{
				// The block operand is passed unchanged into the replacement.
				return new F.dt(this.bzd);
			}
		}

		/// <summary>Return a string representation of the expression.</summary>
		public override string ToString()
		{
			return "Block.assemble(" + this.bzd + ")";
		}
		
		/// <summary>Represents a definition.</summary>
		protected partial class AssembleExpression : d.CountExpressionBase, CodeExpressions.ValueExpression
		{
			/// <summary>Initializes a new instance of the class.</summary>
			public AssembleExpression(
				AssembleBlock block)
			{
				// The block must generate a ExpressionCompilation.ArgumentExpression; otherwise the cast throws
				// InvalidCastException.
				this.A = (ExpressionCompilation.ArgumentExpression)block.bzd.A();
			}

			/// <summary>Initializes a new instance of the class.</summary>
			public AssembleExpression(
				AssembleBlock block,
				System.CodeDom.CodeExpression[] arguments)
			{
				this.A = (ExpressionCompilation.ArgumentExpression)block.bzd.A(arguments);
			}

			/// <summary>Gets the portion value.</summary>
			/// <remarks>The code depends on the generated unit.</remarks>
			public virtual System.CodeDom.CodeExpression ToCode()
			{
				// The code is built from the block's argument expression alone.
				return C.Z.A(this.A);
			}
		}
	}
}
