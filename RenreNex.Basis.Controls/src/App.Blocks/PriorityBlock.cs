using System;
using System.CodeDom;

using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using App.CodeGeneration;
using App.Facility;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
	/// <summary>
	/// Represents the 'priority' block function.
	/// </summary>
	public class PriorityBlock : ComputeNodeBase
	{
		private DataUnit scope;
		private Expression p0;

		/// <summary>
		/// constructor used for simplification
		/// </summary>
		protected PriorityBlock(DataUnit scope, Expression p0)
			: base()
		{
			this.scope = scope;
			this.p0 = p0;
		}
	
		/// <summary>
		/// Create a new term.
		/// </summary>
		public PriorityBlock(Expression p0)
			: base()
		{
			this.scope = null;
			this.p0 = p0;
		}
	
		public override CodeGenerator Append(DataUnit scope)
		{
			// Append ignores the priority and builds a fresh ExpressionBuilder in the given scope.
			return new ExpressionBuilder().Append(scope);
		}
	
		public override CodeGenerator Prepend(DataUnit scope)
		{
			return new PriorityBlock(scope, this.p0.Gradient(scope));
		}

		/// <summary>
		/// A scalar argument gives a tagged optional block; otherwise the empty mask.
		/// </summary>
		private TypeMask MonadOfResult(TypeMask n)
		{
			if (TypeMask.IsOptional(n))
			{
				return TypeMask.TaggedOptional;
			}
			else
			{
				return CounterDefaults.Empty;
			}
		}

		/// <summary>
		/// Throws when the priority is not scalar; the message asks for an integer expression.
		/// </summary>
		private TypeMask CheckMonadOfInput(TypeMask n)
		{
			if (TypeMask.IsOptional(n))
			{
				return TypeMask.TaggedOptional;
			}
			else
			{
				throw new InvalidTermException(
					this.p0,
					"Expected an integer expression");
			}
		}

		public override Marker ToDescriptor()
		{
			return new Marker(
				MonadOfResult(
					this.p0.Simplify().Options()));
		}

		public override Marker ToReference()
		{
			return new Marker(
				CheckMonadOfInput(
					this.p0.Normalize().Options()));
		}

		/// <summary>
		/// Return javascript source code that defines the term.
		/// </summary>
		/// <param name="scope">the scope in which the term is defined</param>
		/// <returns>javascript source code</returns>
		public override string Translate(string scope)
		{
			// The priority value is bound to 'n' before the block is built in the script.
			return string.Format(
				"simulation.Bind({0}, function(n) {{\n  return simulation.Return (TranslationOptionModule.PriorityBlock(n));\n}})",
				this.p0.Describe(scope));
		}

		/// <summary>
		/// Translate the term to .NET.
		/// </summary>
		/// <param name="expr">the translation options</param>
		/// <returns>the code expression of C# language</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes expr)
		{
			return new PriorityBlockCodeGen(this, expr);
		}

		/// <summary>
		/// Translate the term to .NET using the specified actual arguments.
		/// </summary>
		/// <param name="expr">the translation options</param>
		/// <returns>the code expression of C# language</returns>
		public override ICodeGenerator CreateIndexedExpression(
			SimulationCodeTypes expr,
			System.CodeDom.CodeExpression[] args)
		{
			return new PriorityBlockCodeGen(this, expr, args);
		}

		public override void EmitMember(
			System.CodeDom.CodeTypeMemberCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
		}

		public override void EmitStatements(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
		}

		public override void EmitStatementsAt(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t,
			int param_i)
		{
		}

		public override void EmitInitialization(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
		}

		public override void EmitFinalization(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
		}

		/// <summary>
		/// Return the computation of a discrete event block with the given priority.
		/// </summary>
		public override Expression GetStatements()
		{
			// In an init unit the block becomes an identity block, so items pass through without a
			// priority being set.
			if (this.scope == null || !this.scope.IsInitUnit())
			{
				return new App.Streams.PriorityBlock(this.p0);
			}
			else
			{
				return new IdentityBlock();
			}
		}
	
		public override string ToString()
		{
			return "Block.priority(" + this.p0 + ")";
		}

		protected class PriorityBlockCodeGen
			: ISubtractOperator, ICodeGenerator
		{
			private IRoundOperator priority;

			public PriorityBlockCodeGen(
				PriorityBlock expr,
				SimulationCodeTypes context)
			{
				// The priority's code generator must implement IRoundOperator, or this cast
				// throws.
				this.priority = (IRoundOperator)expr.p0.CreateExpression(context);
			}

			public PriorityBlockCodeGen(
				PriorityBlock expr,
				SimulationCodeTypes context,
				System.CodeDom.CodeExpression[] args)
			{
				this.priority = (IRoundOperator)expr.p0.CreateIndexedExpression(context, args);
			}

			public virtual System.CodeDom.CodeExpression Render(SimulationCodeTypes context)
			{
				// This term emits no members or statements; all of its code comes from this
				// template call.
				return CacheHoldingMetrics.PriorityMapBuilder.CreatePriorityMapExpression(context, this.priority);
			}
		}
	}
}
