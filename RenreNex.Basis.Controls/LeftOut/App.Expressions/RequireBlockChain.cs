/*
 * Wraps an operand so that it must have a block chain shape, and otherwise passes it through. The
 * result shape is the operand's own shape, the script is the inner script unchanged, and the code
 * builder forwards BuildExpression to the inner builder. Translation rebuilds the wrapper around
 * the translated operand, so the check stays in the tree.
 */
using System.CodeDom;

namespace App.Expressions
{
	/// <summary>
	/// Represents a require block chain function.
	/// </summary>
	/// <remarks>
	/// requireBlockChain(expr).
	/// </remarks>
	public class RequireBlockChain : global::Expressions.ComputedExpression
	{
		private global::ExpressionTree.Operand inner;
		
		/// <remarks>
		/// Creates a new RequireBlockChain object.
		/// </remarks>
		public RequireBlockChain(global::ExpressionTree.Operand inner)
		{
			this.inner = inner;
		}
		
		#pragma warning disable 1591
		public override global::ExpressionTree.Operand Translate(global::ExpressionSemantics.EvalContext u)
		{
			// Only inner is translated, since the wrapper carries no other state.
			return new RequireBlockChain (inner.Translate (u));
		}

		public override global::ExpressionTree.Operand TranslateDirect(global::ExpressionSemantics.EvalContext u)
		{
			return new RequireBlockChain (inner.TranslateDirect (u));
		}

		/// <summary>
		/// Lenient check: a block chain shape is returned unchanged rather than replaced by a
		/// generic shape. Anything else gives ComputationNothing.
		/// </summary>
		private global::ExpressionSemantics.ActionShape CheckShape(global::ExpressionSemantics.ActionShape m)
		{
			if (global::ExpressionSemantics.ActionShape.IsBlockChain (m))
			{
				return m;
			}
			else
			{
				return global::ExpressionTree.ComputationNothing.Instance;
			}
		}

		/// <summary>
		/// Strict check: a non-block-chain operand throws a CompilationError that points at inner,
		/// not at this wrapper.
		/// </summary>
		private global::ExpressionSemantics.ActionShape RequireShape(global::ExpressionSemantics.ActionShape m)
		{
			if (global::ExpressionSemantics.ActionShape.IsBlockChain (m))
			{
				return m;
			}
			else
			{
				throw new global::ExpressionCompilation.CompilationError (inner, "The argument must be a block chain expression");
			}
		}

		public override global::ExpressionSemantics.TypeRef ResultKind()
		{
			return new global::ExpressionSemantics.TypeRef (CheckShape (inner.ResultKind ().Shape ()));
		}

		public override global::ExpressionSemantics.TypeRef RequireKind()
		{
			return new global::ExpressionSemantics.TypeRef (RequireShape (inner.RequireKind ().Shape ()));
		}
		
		public override string ToScript(string s)
		{
			// Has no script of its own, because the check happens only during type queries.
			return inner.ToScript (s);
		}
		
		public override global::CodeExpressions.ValueExpression CreateCodeExpression()
		{
			return new RequireBlockChain.RequireBlockChainCodeBuilder(this);
		}
		
		public override global::CodeExpressions.ValueExpression CreateCodeExpression(CodeExpression[] e)
		{
			return new RequireBlockChain.RequireBlockChainCodeBuilder(this, e);
		}
		#pragma warning restore 1591

		public override string ToString()
		{
			return "requireBlockChain(" + inner + ")";
		}
		
		/// <summary>
		/// Builds the code of the require block chain function.
		/// </summary>
		/// <remarks>
		/// requireBlockChain(expr).
		/// </remarks>
		protected class RequireBlockChainCodeBuilder: global::d.CountExpressionBase, global::CodeExpressions.ValueExpression
		{
			/// <summary>
			/// Builder of the wrapped operand, cast at construction to d.CountExpressionBase. A
			/// builder of another type throws InvalidCastException when this builder is created.
			/// </summary>
			private global::d.CountExpressionBase inner;
			
			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			public RequireBlockChainCodeBuilder(RequireBlockChain a)
			{
				this.inner = (global::d.CountExpressionBase)a.inner.CreateCodeExpression ();
			}
			
			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			public RequireBlockChainCodeBuilder(RequireBlockChain a, CodeExpression[] args)
			{
				this.inner = (global::d.CountExpressionBase)a.inner.CreateCodeExpression (args);
			}
			
			/// <summary>
			/// Builds the code of the inner block chain.
			/// </summary>
			public virtual CodeExpression BuildExpression()
			{
				// Pure delegation, so the generated code is that of the wrapped operand.
				return this.inner.BuildExpression ();
			}
		}
	}
}
