/*
 * Combines a merged-link expression with a priority expression into a single compute node. Type
 * markers come from two parallel decision methods over the operands' options: ToDescriptor uses
 * Simplify and yields an Unknown mask on mismatch, while ToReference uses Normalize and throws.
 * Translate nests two simulation.Bind calls, and CodeDom output comes only from
 * PriorityLinkBinding, which builds generators for both operands and joins them. The Emit hooks
 * add nothing. GetStatements picks its result depending on whether the stored scope is an init
 * unit.
 */
using System;
using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using ComputeNodes;
using CacheMetricExpressions;
using ModelExpressions;
using App.CodeGeneration;
using App.Streams;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
	public class LinkByPriorityBlock : ComputeNodeBase
	{
		/// <summary>
		/// Null unless the node was made by Prepend through the protected constructor;
		/// GetStatements is the only member that reads it.
		/// </summary>
		private DataUnit evaluationScope;
		private Expression firstOperand;
		private Expression priorityOperand;

		protected LinkByPriorityBlock(DataUnit scope, Expression mergedLink, Expression priorityExpr)
		{
			this.evaluationScope = scope;
			this.firstOperand = mergedLink;
			this.priorityOperand = priorityExpr;
		}

		public LinkByPriorityBlock (Expression mergedLink, Expression priorityExpr)
		{
			this.evaluationScope = null;
			this.firstOperand = mergedLink;
			this.priorityOperand = priorityExpr;
		}

		public override CodeGenerator Append (DataUnit scope)
		{
			return new ExpressionBuilder ().Append (scope);
		}

		public override CodeGenerator Prepend (DataUnit scope)
		{
			// Both operands take their Gradient for the same scope, so the scoped copy keeps the
			// pair aligned to one scope.
			return new LinkByPriorityBlock (scope, this.firstOperand.Gradient (scope), this.priorityOperand.Gradient (scope));
		}

		/// <summary>
		/// Yields AlignedOptional only when the link mask is cached, its qualifier is full or
		/// optional, and the priority mask is optional; every other combination gives
		/// CounterDefaults.Unknown. For example, a cached optional link paired with a non-optional
		/// priority gives Unknown.
		/// </summary>
		private TypeMask ResolveTypeMask (TypeMask linkMask, TypeMask priorityMask)
		{
			if (TypeMask.IsCached (linkMask))
			{
				if (Qualifier.IsFull (linkMask.GetQualifier ()) || Qualifier.IsOptional (linkMask.GetQualifier ()))
				{
					if (TypeMask.IsOptional (priorityMask))
					{
						return TypeMask.AlignedOptional;
					}
					return CounterDefaults.Unknown;
				}
			}
			return CounterDefaults.Unknown;
		}

		/// <summary>
		/// Follows the same decision path as ResolveTypeMask, but each failure throws. A bad
		/// priority mask names the priority operand; a link mask that is not cached or has another
		/// qualifier names the link operand. The link is checked first, so when both are wrong the
		/// link error is the one raised.
		/// </summary>
		private TypeMask ResolveStrictTypeMask (TypeMask linkMask, TypeMask priorityMask)
		{
			if (TypeMask.IsCached (linkMask))
			{
				if (Qualifier.IsFull (linkMask.GetQualifier ()) || Qualifier.IsOptional (linkMask.GetQualifier ()))
				{
					if (TypeMask.IsOptional (priorityMask))
					{
						return TypeMask.AlignedOptional;
					}
					throw new InvalidTermException (this.priorityOperand, "Expected the priority expression");
				}
			}
			throw new InvalidTermException (this.firstOperand, "Expected the linkChain entity");
		}

		public override Marker ToDescriptor ()
		{
			// Both operands are simplified before their options are compared.
			return new Marker (this.ResolveTypeMask (this.firstOperand.Simplify ().Options (), this.priorityOperand.Simplify ().Options ()));
		}

		public override Marker ToReference ()
		{
			// Both operands are normalized here, so an unsuitable pair raises instead of producing
			// a marker.
			return new Marker (this.ResolveStrictTypeMask (this.firstOperand.Normalize ().Options (), this.priorityOperand.Normalize ().Options ()));
		}

		// JavaScript

		public override string Translate (string identStack)
		{
			// The link operand is bound to r, and inside that binding the priority operand is
			// bound to p; the pair is combined and wrapped in simulation.Return. Doubled braces
			// come out as literal braces.
			return String.Format (
				"simulation.Bind({0}, function(r) {{\n  return simulation.Bind({1}, function(p) {{\n    return simulation.Return (TranslationOptionModule.LinkBlockByPriority(r, p));\n  }});\n}})",
				firstOperand.Describe (identStack),
				priorityOperand.Describe (identStack));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes transLang)
		{
			return new LinkByPriorityBlock.PriorityLinkBinding (this, transLang);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes transLang, CodeExpression[] connectedArgs)
		{
			return new LinkByPriorityBlock.PriorityLinkBinding (this, transLang, connectedArgs);
		}

		/// <summary>
		/// None of the five Emit hooks adds members or statements; this node's CodeDom output comes
		/// through the bindings made by CreateExpression and CreateIndexedExpression.
		/// </summary>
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
			// With no scope, or a scope that is not an init unit, the node yields the
			// priority-link expression over both operands; inside an init unit it yields a
			// TerminateBlockExpression.
			if (this.evaluationScope == null || !this.evaluationScope.IsInitUnit ())
			{
				return new LinkBlockByPriority (this.firstOperand, this.priorityOperand);
			}
			return new TerminateBlockExpression ();
		}

		public override string ToString ()
		{
			return "Block.linkByPriority(" + firstOperand + ", " + priorityOperand + ")";
		}

		/// <summary>
		/// Holds the operands' generators and joins them only when Render is called.
		/// </summary>
		protected class PriorityLinkBinding : ISubtractOperator, ICodeGenerator
		{
			private ILogOperator firstBinding;
			private IRoundOperator secondBinding;

			public PriorityLinkBinding (LinkByPriorityBlock expr, SimulationCodeTypes transLang)
			{
				// The link operand's generator must implement ILogOperator and the priority
				// operand's must implement IRoundOperator; otherwise the cast throws
				// InvalidCastException while the binding is being built.
				this.firstBinding = (ILogOperator)expr.firstOperand.CreateExpression (transLang);
				this.secondBinding = (IRoundOperator)expr.priorityOperand.CreateExpression (transLang);
			}

			public PriorityLinkBinding (LinkByPriorityBlock expr, SimulationCodeTypes transLang, CodeExpression[] connectedArgs)
			{
				// Applies the same casts, with connectedArgs passed to both operands so they are
				// indexed alike.
				this.firstBinding = (ILogOperator)expr.firstOperand.CreateIndexedExpression (transLang, connectedArgs);
				this.secondBinding = (IRoundOperator)expr.priorityOperand.CreateIndexedExpression (transLang, connectedArgs);
			}

			public virtual CodeExpression Render (SimulationCodeTypes scope)
			{
				// The two child generators are passed to BuildLinkByPriorityDelegate in operand
				// order: the link first, then the priority.
				return CacheHoldingMetrics.ExpressionBuilder.BuildLinkByPriorityDelegate (scope, this.firstBinding, this.secondBinding);
			}
		}
	}
}
