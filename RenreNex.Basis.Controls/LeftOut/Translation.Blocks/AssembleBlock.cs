/*
 * Wraps one scalar-typed expression as a block node whose value is unit. The node can appear as a
 * type check, a code-generation call, a simulation script string or a constructor translation. The
 * body's kind comes from ToFormulaBlock or ToStrictFormulaBlock. CreateCall wraps the body's own
 * call result in the nested AssembleCodeExpression. GetTranslation chooses between an
 * AssembleConstructor and an IdentityBlock, depending on the context that InstantiateDeep
 * attaches.
 */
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
	/// The assemble of the block.
	/// </summary>
	public partial class AssembleBlock : OperationNode
	{
		/// <summary>
		/// The wrapped expression; only the constructors set it, and every check, rendering and
		/// translation below reads it.
		/// </summary>
		private global::CodeDomAdapters.Expression assemblyBody;
		/// <summary>
		/// Create a new assemble with the specified context and expression.
		/// </summary>
		protected AssembleBlock (CodeContext unit, Expression value)
		{
			this.assemblyParent = unit;
			this.assemblyBody = value;
		}

		/// <summary>
		/// Create a new assemble with the specified expression.
		/// </summary>
		public AssembleBlock (Expression value)
		{
			this.assemblyParent = null;
			this.assemblyBody = value;
		}

		public override CodeVisitor Instantiate (CodeContext unit)
		{
			return new BlockModule ().Instantiate (unit);
		}

		public override CodeVisitor InstantiateDeep (CodeContext unit)
		{
			// The copy carries the given context and a deep-specialized body; this node is left as
			// it was.
			return new AssembleBlock (unit, assemblyBody.SpecializeDeep (unit));
		}

		private ScalarKind checkType (ScalarKind kind)
		{
			if (ScalarKind.IsScalar (kind)) 
			{
				return ScalarKind.Unit;
			}
			// A non-scalar body yields the invalid marker here instead of an exception, so the
			// lenient path never throws on its own.
			return InvalidExpression.Instance;
		}

		private ScalarKind checkStrictType (ScalarKind kind)
		{
			if (ScalarKind.IsScalar (kind)) 
			{
				return ScalarKind.Unit;
			}
			// The error is attached to the body expression, so the report points at the operand
			// rather than at this block.
			throw new ExpressionException (assemblyBody, "Expected a scalar expression");
		}

		public override CodeExpressionInfo ToValueBlock ()
		{
			return new CodeExpressionInfo (this.checkType (assemblyBody.ToFormulaBlock ().GetKind ()));
		}

		public override CodeExpressionInfo ToStrictValueBlock ()
		{
			return new CodeExpressionInfo (this.checkStrictType (assemblyBody.ToStrictFormulaBlock ().GetKind ()));
		}

		public override CodeExpressionResult CreateCall ()
		{
			return new AssembleCodeExpression (this);
		}

		public override CodeExpressionResult CreateCall (CodeExpression[] xs)
		{
			return new AssembleCodeExpression (this, xs);
		}

		public override string RenderSimulation (string prefix)
		{
			var prefix2 = prefix;

			var text = this.assemblyBody.RenderSimulation(prefix2);
			// Produces a script that binds the body's simulation to d and returns
			// AssembleBlock(d); doubled braces become literal braces after formatting.
			return string.Format ("simulation.Bind({0}, function(d) {{\n" +
				"  return simulation.Return (TranslationOptionModule.AssembleBlock(d));\n" +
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
			// A null context counts as not suppressed, so a node without a context always yields
			// an AssembleConstructor.
			if (assemblyParent == null || !assemblyParent.IsSuppressed ()) 
			{
				return new AssembleConstructor (assemblyBody);
			}
			return new IdentityBlock ();
		}

		/// <summary>
		/// See a text representation for debugging purpose.
		/// </summary>
		public override string ToString ()
		{
			return "Block.assemble(" + assemblyBody + ")";
		}

		protected partial class AssembleCodeExpression : ILengthAccess, CodeExpressionResult
		{
			public AssembleCodeExpression (AssembleBlock block)
			{
				// The cast requires the body's call result to be a CodeEmitterBase, or
				// construction throws InvalidCastException.
				this.emitter = (CodeEmitterBase)block.assemblyBody.CreateCall ();
			}

			public AssembleCodeExpression (AssembleBlock block, CodeExpression[] xs)
			{
				this.emitter = (CodeEmitterBase)block.assemblyBody.CreateCall (xs);
			}

			public virtual CodeExpression ToCodeExpression()
			{
				// The emitter object itself is passed to AssembleCode.Call, not a scalar emission
				// drawn from it.
				return AssembleCode.Call (this.emitter);
			}
		}
	}
}
