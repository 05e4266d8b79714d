/*
 * Wraps one scalar-typed expression as a block node whose value is unit. The node can appear as a
 * type check, a code-generation call, a simulation script string or a constructor translation.
 * Type checking reads the body's kind through ToFormulaBlock or ToStrictFormulaBlock. CreateCall
 * hands the body's own call result to the nested AdvanceCodeExpression, which emits it as a scalar
 * inside AdvanceCode.Call. InstantiateDeep copies the node together with a context, so
 * GetTranslation can ask whether that context is suppressed.
 */
using System.Reflection.Emit;
using System.CodeDom;

using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using C;
using d;
using Blocks;
using CodeGeneration;
using Constructors;
using Modules;
using CodeDomAdapters;
using Simulation.Qualeto.Blocks;

namespace Translation.Blocks
{
	/// <summary>
	/// The advance of the block.
	/// </summary>
	public partial class AdvanceBlock : OperationNode
	{
		/// <summary>
		/// The wrapped expression; only the constructors set it, and every check, rendering and
		/// translation below reads it.
		/// </summary>
		private global::CodeDomAdapters.Expression body;
		/// <summary>
		/// Create a new advance with the specified context and expression.
		/// </summary>
		protected AdvanceBlock (CodeContext unit, Expression value)
		{
			this.parentBlock = unit;
			this.body = value;
		}

		/// <summary>
		/// Create a new advance with the specified expression.
		/// </summary>
		public AdvanceBlock (Expression value)
		{
			// A node built without a context always translates to an AdvanceConstructor, because
			// GetTranslation treats a null context as not suppressed.
			this.parentBlock = null;
			this.body = value;
		}

		public override CodeVisitor Instantiate (CodeContext unit)
		{
			return new BlockModule ().Instantiate (unit);
		}

		public override CodeVisitor InstantiateDeep (CodeContext unit)
		{
			// The copy carries the given context and a deep-specialized body, while this node
			// stays unchanged.
			return new AdvanceBlock (unit, body.SpecializeDeep (unit));
		}

		private ScalarKind checkType (ScalarKind kind)
		{
			// The lenient check reports a non-scalar body by returning the invalid marker instead
			// of throwing, so callers must inspect the resulting kind.
			if (ScalarKind.IsScalar (kind)) 
			{
				return ScalarKind.Unit;
			}
			return InvalidExpression.Instance;
		}

		private ScalarKind checkStrictType (ScalarKind kind)
		{
			if (ScalarKind.IsScalar (kind)) 
			{
				return ScalarKind.Unit;
			}
			// Unlike checkType, a non-scalar body raises ExpressionException naming the body, so
			// strict checking stops at the first bad node.
			throw new ExpressionException (body, "Expected a scalar expression");
		}

		public override CodeExpressionInfo ToValueBlock ()
		{
			return new CodeExpressionInfo (this.checkType (body.ToFormulaBlock ().GetKind ()));
		}

		public override CodeExpressionInfo ToStrictValueBlock ()
		{
			return new CodeExpressionInfo (this.checkStrictType (body.ToStrictFormulaBlock ().GetKind ()));
		}

		public override CodeExpressionResult CreateCall ()
		{
			return new AdvanceCodeExpression (this);
		}

		public override CodeExpressionResult CreateCall (CodeExpression[] xs)
		{
			return new AdvanceCodeExpression (this, xs);
		}

		public override string RenderSimulation (string prefix)
		{
			var prefix2 = prefix;

			var text = this.body.RenderSimulation(prefix2);
			// Doubled braces are string.Format escapes and come out as single braces; the body's
			// script is bound to d and its result passed to AdvanceBlock.
			return string.Format ("simulation.Bind({0}, function(d) {{\n" +
				"  return simulation.Return (TranslationOptionModule.AdvanceBlock(d));\n" +
				"}})", text);
		}

		public override void EmitMembers (CodeTypeMemberCollection members, CodeGenContext context)
		{
		}

		public override void EmitStatements (CodeStatementCollection statements, CodeGenContext context)
		{
		}

		public override void EmitStatementsIndexed (CodeStatementCollection statements, CodeGenContext context, int index)
		{
		}

		public override void EmitStatementsStrict (CodeStatementCollection statements, CodeGenContext context)
		{
		}

		public override void EmitStatementsFinal (CodeStatementCollection statements, CodeGenContext context)
		{
		}

		public override Expression GetTranslation ()
		{
			// With a context marked suppressed, the node collapses to an IdentityBlock rather than
			// an advance constructor.
			if (parentBlock == null || !parentBlock.IsSuppressed ()) 
			{
				return new AdvanceConstructor (body);
			}
			return new IdentityBlock ();
		}

		/// <summary>
		/// See a text representation for debugging purpose.
		/// </summary>
		public override string ToString ()
		{
			return "Block.advance (" + body + ")";
		}

		protected partial class AdvanceCodeExpression : ILengthAccess, CodeExpressionResult
		{
			public AdvanceCodeExpression (AdvanceBlock block)
			{
				// The cast requires the body's call result to be a CodeEmitterBase; any other
				// result makes this constructor throw InvalidCastException.
				this.emitter = (CodeEmitterBase)block.body.CreateCall ();
			}

			public AdvanceCodeExpression (AdvanceBlock block, CodeExpression[] xs)
			{
				this.emitter = (CodeEmitterBase)block.body.CreateCall (xs);
			}

			public virtual CodeExpression ToCodeExpression()
			{
				// The emitter is asked for its scalar form, matching the scalar kind that the type
				// checks require of the body.
				return AdvanceCode.Call (this.emitter.EmitScalar ());
			}
		}
	}
}
