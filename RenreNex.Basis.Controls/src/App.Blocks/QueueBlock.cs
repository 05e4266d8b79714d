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
	/// Represents the 'queue' block function.
	/// </summary>
	public class QueueBlock : ComputeNodeBase
	{
		private DataUnit scope;
		private Expression p0;
		private Expression p1;

		/// <summary>
		/// constructor used for simplification
		/// </summary>
		protected QueueBlock(DataUnit scope, Expression p0, Expression p1)
			: base()
		{
			this.scope = scope;
			this.p0 = p0;
			this.p1 = p1;
		}
	
		/// <summary>
		/// Create a new term.
		/// </summary>
		public QueueBlock(Expression p0, Expression p1)
			: base()
		{
			this.scope = null;
			this.p0 = p0;
			this.p1 = p1;
		}
	
		public override CodeGenerator Append(DataUnit scope)
		{
			// Append discards both arguments and builds a fresh ExpressionBuilder in the given
			// scope.
			return new ExpressionBuilder().Append(scope);
		}
	
		public override CodeGenerator Prepend(DataUnit scope)
		{
			return new QueueBlock(scope, this.p0.Gradient(scope), this.p1.Gradient(scope));
		}

		/// <summary>
		/// Both conditions must hold: a queue (boxed) first argument and a scalar second argument.
		/// </summary>
		private TypeMask MonadOfResult(TypeMask n1, TypeMask n2)
		{
			if (TypeMask.IsBoxed(n1) && TypeMask.IsOptional(n2))
			{
				return TypeMask.TaggedFull;
			}
			else
			{
				return CounterDefaults.Empty;
			}
		}

		private TypeMask CheckMonadOfInput(TypeMask n1, TypeMask n2)
		{
			if (TypeMask.IsBoxed(n1) && TypeMask.IsOptional(n2))
			{
				return TypeMask.TaggedFull;
			}

			// The error names the failing argument: the second when the queue is valid, otherwise
			// the first, so a bad queue is reported before a bad increment.
			if (TypeMask.IsBoxed(n1))
			{
				throw new InvalidTermException(
					this.p1,
					"Expected the second argument to be an integer increment");
			}
			else
			{
				throw new InvalidTermException(
					this.p0,
					"Expected the first argument to be a queue");
			}
		}

		public override Marker ToDescriptor()
		{
			return new Marker(
				MonadOfResult(
					this.p0.Simplify().Options(), this.p1.Simplify().Options()));
		}

		public override Marker ToReference()
		{
			return new Marker(
				CheckMonadOfInput(
					this.p0.Normalize().Options(), this.p1.Normalize().Options()));
		}

		/// <summary>
		/// Return javascript source code that defines the term.
		/// </summary>
		/// <param name="scope">the scope in which the term is defined</param>
		/// <returns>javascript source code</returns>
		public override string Translate(string scope)
		{
			// The queue binds to 'q' first and the increment to 'n' inside it, so the queue is
			// evaluated first in the script.
			return string.Format(
				"simulation.Bind({0}, function(q) {{\n  return simulation.Bind({1}, function(n) {{\n    return simulation.Return (TranslationOptionModule.QueueBlock(q, n));\n  }})\n}})",
				this.p0.Describe(scope), this.p1.Describe(scope));
		}

		/// <summary>
		/// Translate the term to .NET.
		/// </summary>
		/// <param name="expr">the translation options</param>
		/// <returns>the code expression of C# language</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes expr)
		{
			return new QueueBlockCodeGen(this, expr);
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
			return new QueueBlockCodeGen(this, expr, args);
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
		/// Return the computation of a block that passes through a queue.
		/// </summary>
		public override Expression GetStatements()
		{
			// In an init unit the block becomes an identity block and the queue is not entered.
			if (this.scope == null || !this.scope.IsInitUnit())
			{
				return new App.Streams.QueueBlock(this.p0, this.p1);
			}
			else
			{
				return new IdentityBlock();
			}
		}
	
		public override string ToString()
		{
			return "Block.queue(" + this.p0 + ", " + this.p1 + ")";
		}

		protected class QueueBlockCodeGen
			: ISubtractOperator, ICodeGenerator
		{
			private ICeilOperator queue;
			private IRoundOperator increment;

			public QueueBlockCodeGen(
				QueueBlock expr,
				SimulationCodeTypes context)
			{
				// The queue generator must implement ICeilOperator and the increment
				// IRoundOperator, or these casts throw.
				this.queue = (ICeilOperator)expr.p0.CreateExpression(context);
				this.increment = (IRoundOperator)expr.p1.CreateExpression(context);
			}

			public QueueBlockCodeGen(
				QueueBlock expr,
				SimulationCodeTypes context,
				System.CodeDom.CodeExpression[] args)
			{
				// The same actual arguments are passed to both the queue and the increment.
				this.queue = (ICeilOperator)expr.p0.CreateIndexedExpression(context, args);
				this.increment = (IRoundOperator)expr.p1.CreateIndexedExpression(context, args);
			}

			public virtual System.CodeDom.CodeExpression Render(SimulationCodeTypes context)
			{
				return QueueBlockTemplate.Create(context, this.queue, this.increment);
			}
		}
	}
}
