using System.CodeDom;

namespace BlockExpressions
{
	/// <summary>Represents a block form.</summary>
	public partial class UnlinkBlock2 : global::Expressions.ExpressionTranslator
	{
		private global::ExpressionTree.Operand a;
		private global::ExpressionTree.Operand bok;
		/// <summary>Initializes a new instance of the class.</summary>
		/// <param name="block">The input block.</param>
		/// <param name="chain">The link chain.</param>
		public UnlinkBlock2(global::ExpressionTree.Operand block, global::ExpressionTree.Operand chain)
		{
			this.bok = block;
			this.a = chain;
		}

		/// <summary>
		/// A is static and shared by every instance. It starts at 1, so the first Unlink call names
		/// its space "(unlink-block-1)" and the next one "(unlink-block-2)".
		/// </summary>
		static UnlinkBlock2()
		{
			A = 1L;
		}
		
		/// <summary>Closes the expression returning an identical expression
		/// that has no free variables.</summary>
		/// <param name="env">Stores the information about the formed unit of the translation.</param>
		public override global::ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext env)
		{
			return new global::Blocks.IdentityBlock().Translate(env);
		}
			
		/// <summary>Unpack the expression.</summary>
		/// <param name="env">Stores the information about the formed unit of the translation.</param>
		public override global::ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext env)
		{
			// first of all, we should unpack
			// the block, so that all calculations
			// were formed in the context of
			// the current unit if the translation

			string name = null;
			ExpressionSemantics.Space space = env.T();
			// The counter is read and then incremented, so each call gets a distinct space name
			// within one run.
			name = "(unlink-block-" + A++ + ")";
			global::C.BlockVariable unlinkSpace = new DerivedSpace(space, name);

			// The delay space hangs off the unlink space, and the transact and calc spaces both
			// hang off the delay space. Each name extends its parent's name with a fixed suffix.
			global::C.BlockVariable delaySpace = new Y(env.T(), unlinkSpace.d() + ".(delay)");
			global::C.BlockVariable transactSpace = new global::Expressions.TransactBlock((ExpressionSemantics.Space)delaySpace, delaySpace.d() + ".(transact)");
			x calcSpace = new x((ExpressionSemantics.Space)delaySpace, delaySpace.d() + ".(calc-transact)");

			// create the free variables

			ExpressionSemantics.EvalContext valueVar = unlinkSpace.e().b("(value)");
			ExpressionSemantics.EvalContext chainVar = transactSpace.e().b("(link-chain)");
			ExpressionSemantics.EvalContext blockVar = calcSpace.e().b("(block)");
			ExpressionSemantics.EvalContext entityVar = unlinkSpace.e().b("(entity)");

			// register the value identifier

			env.v().F(valueVar);

			// bind the free variables

			global::StreamAndUnlinkExpressions.UnlinkBlockExpression expression = new global::StreamAndUnlinkExpressions.UnlinkBlockExpression(valueVar, chainVar, blockVar, entityVar);
			// The expression and the entity take the variables as constructor arguments. So the
			// variables must exist before these lines and are bound only afterwards.
			global::StreamAndUnlinkExpressions.UnlinkBlockExpression.UnlinkBlockEntity entity = new global::StreamAndUnlinkExpressions.UnlinkBlockExpression.UnlinkBlockEntity(expression);
			
			chainVar.A((global::ExpressionTree.ExpressionNode)this.bok);
			blockVar.A((global::ExpressionTree.ExpressionNode)(global::ExpressionTree.Operand)(new global::App.Expressions.RequireBlockChain(this.a)));
			entityVar.A((global::ExpressionTree.ExpressionNode)entity);
			// The value variable is bound to an expression that itself holds that variable.
			valueVar.A((global::ExpressionTree.ExpressionNode)expression);

			// unpack the block expression

			return new global::App.Expressions.ExpressionWrapper(valueVar);
		}
			
		/// <summary>Return a string representation of the expression.</summary>
		public override string ToString()
		{
			// The chain operand is printed wrapped in transfer(...).
			return "Block.unlink(" + this.bok + ", transfer(" + this.a + "))";
		}
	}
}
