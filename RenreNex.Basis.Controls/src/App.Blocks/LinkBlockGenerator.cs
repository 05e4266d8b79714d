/*
 * Models a link block as an expression-graph node with one chain operand and an optional unit
 * scope. Prepend rebinds the node to a unit and passes the operand through Gradient. GetStatements
 * uses that scope to choose between a LinkBlock and a TerminateBlockExpression. Operand typing has
 * a lenient path (ToDescriptor, over Simplify) and a strict path (ToReference, over Normalize).
 * Code output is delegated to the nested LinkBinding, and the Emit hooks add nothing.
 */
using System;
using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using ModelExpressions;
using App.CodeGeneration;
using App.Streams;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
	/// <summary>
	/// Expression node that links a transact into a link chain; it yields no value of its own, so
	/// it emits no members or statements.
	/// </summary>
	public class LinkBlockGenerator : ComputeNodeBase
	{
		/// <summary>
		/// Null unless the node came from Prepend; GetStatements treats null like a scope that is
		/// not an init unit.
		/// </summary>
		private DataUnit evaluationScope;
		private Expression firstOperand;

		/// <summary>
		/// Only Prepend calls this, passing the operand's Gradient result for the given scope.
		/// </summary>
		protected LinkBlockGenerator (DataUnit scope, Expression chain)
		{
			this.evaluationScope = scope;
			this.firstOperand = chain;
		}

		public LinkBlockGenerator (Expression chain)
		{
			this.evaluationScope = null;
			this.firstOperand = chain;
		}

		public override CodeGenerator Append (DataUnit scope)
		{
			// The node is not extended; appending goes to a new ExpressionBuilder.
			return new ExpressionBuilder ().Append (scope);
		}

		public override CodeGenerator Prepend (DataUnit scope)
		{
			return new LinkBlockGenerator (scope, this.firstOperand.Gradient (scope));
		}

		/// <summary>
		/// Accepts a cached mask whose qualifier is full or optional, which maps to
		/// AlignedOptional; any other mask yields CounterDefaults.Unknown rather than an error.
		/// </summary>
		private TypeMask ResolveTypeMask (TypeMask linkMask)
		{
			if (TypeMask.IsCached (linkMask))
			{
				if (Qualifier.IsFull (linkMask.GetQualifier ()) || Qualifier.IsOptional (linkMask.GetQualifier ()))
				{
					return TypeMask.AlignedOptional;
				}
			}
			return CounterDefaults.Unknown;
		}

		/// <summary>
		/// Same accepted cases as ResolveTypeMask, but any other mask throws InvalidTermException
		/// pointing at the chain operand.
		/// </summary>
		private TypeMask ResolveStrictTypeMask (TypeMask linkMask)
		{
			if (TypeMask.IsCached (linkMask))
			{
				if (Qualifier.IsFull (linkMask.GetQualifier ()) || Qualifier.IsOptional (linkMask.GetQualifier ()))
				{
					return TypeMask.AlignedOptional;
				}
			}
			throw new InvalidTermException (this.firstOperand, "Expected the linkChain entity");
		}

		public override Marker ToDescriptor ()
		{
			return new Marker (this.ResolveTypeMask (this.firstOperand.Simplify ().Options ()));
		}

		public override Marker ToReference ()
		{
			return new Marker (this.ResolveStrictTypeMask (this.firstOperand.Normalize ().Options ()));
		}

		public override string Translate (string identStack)
		{
			// The doubled braces survive String.Format as single braces in the emitted script;
			// only the operand's Describe output is inserted.
			return String.Format (
				"simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.LinkBlock(r));\n}})",
				firstOperand.Describe (identStack));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes transLang)
		{
			return new LinkBinding (this, transLang);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes transLang, CodeExpression[] connectedArgs)
		{
			return new LinkBinding (this, transLang, connectedArgs);
		}

		public override void EmitMember (CodeTypeMemberCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override void EmitStatements (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override void EmitStatementsAt (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope, int index)
		{
		}

		public override void EmitInitialization (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override void EmitFinalization (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
		}

		public override Expression GetStatements ()
		{
			// A missing scope or one that is not an init unit gives the real link; an init-unit
			// scope turns the block into a TerminateBlockExpression.
			if (this.evaluationScope == null || !this.evaluationScope.IsInitUnit ())
			{
				return new LinkBlock (this.firstOperand);
			}
			return new TerminateBlockExpression ();
		}

		public override string ToString ()
		{
			return "Block.link(" + firstOperand + ")";
		}

		/// <summary>
		/// Holds the chain's code form; the cast throws InvalidCastException if the operand does
		/// not produce an ILogOperator.
		/// </summary>
		protected class LinkBinding : ISubtractOperator, ICodeGenerator
		{
			private ILogOperator chain;

			public LinkBinding (LinkBlockGenerator expr, SimulationCodeTypes transLang)
			{
				this.chain = (ILogOperator)expr.firstOperand.CreateExpression (transLang);
			}

			public LinkBinding (LinkBlockGenerator expr, SimulationCodeTypes transLang, CodeExpression[] connectedArgs)
			{
				// The index expressions go to the operand unchanged, so the chain is rendered for
				// the same element as the caller.
				this.chain = (ILogOperator)expr.firstOperand.CreateIndexedExpression (transLang, connectedArgs);
			}

			public virtual CodeExpression Render (SimulationCodeTypes scope)
			{
				return CacheHoldingMetrics.LinkDelegateBuilder.BuildLinkDelegate (scope, this.chain);
			}
		}
	}
}
