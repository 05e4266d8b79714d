/*
 * Wraps a link-chain expression as a compute node that is used in three ways: as a type marker, as
 * a JavaScript snippet, and as CodeDom output. ToDescriptor and ToReference both test the
 * operand's options with TypeMask.IsCached; they differ in how they prepare the operand and in
 * what they do when the test fails. Every Emit hook and the nested ResidenceTimeBinding pass the
 * stored scope to ResidenceTimeGenerator, and the Emit hooks pass the operand as well. The scope
 * is null until Prepend builds a scoped copy through the protected constructor.
 */
using System;
using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using ComputeNodes;
using CacheMetricExpressions;
using App.CodeGeneration;
using App.Streams;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
	public class AverageResidenceBlock : ComputeNodeBase
	{
		/// <summary>
		/// Null for nodes built with the public constructor and set only through the protected one,
		/// which Prepend calls.
		/// </summary>
		private DataUnit evaluationScope;
		private Expression operand;

		public AverageResidenceBlock (Expression linkChain)
		{
			this.evaluationScope = null;
			this.operand = linkChain;
		}

		protected AverageResidenceBlock(DataUnit scope, Expression linkChain)
		{
			this.evaluationScope = scope;
			this.operand = linkChain;
		}

		/// <summary>
		/// Builds its result from a constant NaN term appended to scope; neither the operand nor
		/// the stored scope is read.
		/// </summary>
		public override CodeGenerator Append (DataUnit scope)
		{
			return new IExpressionEmitter (new DoubleValueTerm (double.NaN)).Append (scope);
		}

		public override CodeGenerator Prepend (DataUnit scope)
		{
			// Returns a new node rather than changing this one, so this instance keeps its own
			// scope and operand.
			return new AverageResidenceBlock (scope, operand.Gradient (scope));
		}

		public override Marker ToDescriptor ()
		{
			// This is the lenient check: it works on Simplify's result and falls back to
			// Marker.Tertiary when the options are not cached.
			if (TypeMask.IsCached (this.operand.Simplify ().Options ()))
			{
				return new Marker (TypeMask.OptionalNested);
			} else {
				return Marker.Tertiary;
			}
		}

		public override Marker ToReference ()
		{
			// This is the strict counterpart: it works on Normalize's result, and a non-cached
			// operand raises InvalidTermException carrying the operand.
			if (TypeMask.IsCached (this.operand.Normalize ().Options ()))
			{
				return new Marker (TypeMask.OptionalNested);
			} else {
				throw new InvalidTermException (this.operand, "Expected the LinkChain entity");
			}
		}

		// JavaScript

		public override string Translate (string identStack)
		{
			// The doubled braces are String.Format escapes that come out as single JavaScript
			// braces, and only {0} is replaced. For an operand described as X, the output is
			// simulation.Bind(X, function(r) {...}) around the inner return.
			return String.Format (
				"simulation.Bind({0}, function(r) {{\n" +
				"  return TranslationOptionModule.LinkChainAverageResidenceTimeDynamicsExpression (r);\n}}" +
				")",
				operand.Describe (identStack));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes transLang)
		{
			// The plain factory and the indexed factory both build a ResidenceTimeBinding, which
			// reads only the evaluation scope from this node.
			return new AverageResidenceBlock.ResidenceTimeBinding (this, transLang);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes transLang, CodeExpression[] connectedArgs)
		{
			return new AverageResidenceBlock.ResidenceTimeBinding (this, transLang, connectedArgs);
		}

		public override void EmitMember (CodeTypeMemberCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
			// Each Emit hook maps onto one ResidenceTimeGenerator helper: initialization uses the
			// reference statement, finalization uses the direct statement, and EmitStatementsAt
			// forwards its index unchanged.
			ResidenceTimeGenerator.AddCounterMember (codes, transLang, currentScope, this.evaluationScope, this.operand);
		}

		public override void EmitStatements (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
			ResidenceTimeGenerator.AddCounterStatement (codes, transLang, currentScope, this.evaluationScope, this.operand);
		}

		public override void EmitStatementsAt (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope, int index)
		{
			ResidenceTimeGenerator.AddIndexedCounterStatement (codes, transLang, currentScope, index, this.evaluationScope, this.operand);
		}

		public override void EmitInitialization (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{	
			ResidenceTimeGenerator.AddCounterReferenceStatement (codes, transLang, currentScope, this.evaluationScope, this.operand);
		}

		public override void EmitFinalization (CodeStatementCollection codes, SimulationCodeTypes transLang, CodeGenOptions currentScope)
		{
			ResidenceTimeGenerator.AddCounterDirectStatement (codes, transLang, currentScope, this.evaluationScope, this.operand);
		}

		public override Expression GetStatements ()
		{
			// The returned function carries only the operand, so the evaluation scope is dropped
			// here.
			return new LinkChainAverageResidenceTimeFunction (this.operand);
		}

		public override string ToString ()
		{
			return "LinkChain.averageResidenceTime(" + operand + ")";
		}

		/// <summary>
		/// Each Render method asks ResidenceTimeGenerator for a different expression under the
		/// given code types and the scope captured at construction.
		/// </summary>
		protected class ResidenceTimeBinding : IRoundOperator, ICodeGenerator
		{
			private DataUnit evaluationScope;

			public ResidenceTimeBinding (AverageResidenceBlock expr, SimulationCodeTypes transLang)
			{
				this.evaluationScope = expr.evaluationScope;
			}

			public ResidenceTimeBinding (AverageResidenceBlock expr, SimulationCodeTypes transLang, CodeExpression[] connectedArgs)
			{
				this.evaluationScope = expr.evaluationScope;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes scope)
			{
				return ResidenceTimeGenerator.GenerateDelayValue (scope, this.evaluationScope);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes scope)
			{
				return ResidenceTimeGenerator.GetCounterValueExpression (scope, this.evaluationScope);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes scope)
			{
				return ResidenceTimeGenerator.GetCounterTypeExpression (scope, this.evaluationScope);
			}
		}
	}
}
