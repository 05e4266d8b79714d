using System;

using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using App.CodeGeneration;
using App.Evaluation;
using App.Expressions;
using App.Streams;
using App.Translation;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
	/// <summary>
	/// Represents the 'stream_poisson' function.
	/// </summary>
	public class PoissonStream : ComputeNodeBase
	{
		private DataUnit scope;
		private Expression mu;

		/// <summary>
		/// constructor used for simplification
		/// </summary>
		protected PoissonStream(DataUnit scope, Expression mu)
			: base()
		{
			this.scope = scope;
			this.mu = mu;
		}
	
		/// <summary>
		/// Create a new term.
		/// </summary>
		public PoissonStream(Expression mu)
			: base()
		{
			// A null scope means the term has not been placed yet; GetStatements treats it like a
			// non-init scope.
			this.scope = null;
			this.mu = mu;
		}
	
		public override CodeGenerator Append(DataUnit scope)
		{
			// Append always yields an empty stream in the given scope, dropping the argument.
			return new EmptyStream().Append(scope);
		}
	
		public override CodeGenerator Prepend(DataUnit scope)
		{
			return new PoissonStream(scope, this.mu.Gradient(scope));
		}

		/// <summary>
		/// A scalar argument gives a full typed stream; otherwise it gives the empty mask instead
		/// of failing.
		/// </summary>
		private TypeMask MonadOfResult(TypeMask n)
		{
			if (TypeMask.IsOptional(n))
			{
				return TypeMask.TypedFull;
			}
			else
			{
				return CounterDefaults.Empty;
			}
		}

		/// <summary>
		/// This is the strict form of MonadOfResult and throws on a non-scalar argument.
		/// </summary>
		private TypeMask CheckMonadOfInput(TypeMask n)
		{
			if (TypeMask.IsOptional(n))
			{
				return TypeMask.TypedFull;
			}
			else
			{
				throw new InvalidTermException(
					this.mu,
					"Expected the argument to be a scalar expression");
			}
		}

		public override Marker ToDescriptor()
		{
			return new Marker(
				MonadOfResult(
					this.mu.Simplify().Options()));
		}

		public override Marker ToReference()
		{
			return new Marker(
				CheckMonadOfInput(
					this.mu.Normalize().Options()));
		}

		/// <summary>
		/// Return javascript source code that defines the term.
		/// </summary>
		/// <param name="scope">the scope in which the term is defined</param>
		/// <returns>javascript source code</returns>
		public override string Translate(string scope)
		{
			// "\n" and the indentation only shape the generated script; the doubled braces stay
			// literal.
			return string.Format(
				"simulation.Bind({0}, function(mu) {{\n  return simulation.Return (TranslationOptionModule.PoissonStream(mu));\n}})",
				this.mu.Describe(scope));
		}

		/// <summary>
		/// Translate the term to .NET.
		/// </summary>
		/// <param name="expr">the translation options</param>
		/// <returns>the code expression of C# language</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes expr)
		{
			return new PoissonStreamCodeGen(this, expr);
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
			return new PoissonStreamCodeGen(this, expr, args);
		}

		/// <summary>
		/// No members or statements are emitted; the stream is produced only by RenderStream.
		/// </summary>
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
		/// Return the computation of a discrete random variable stream with Poisson distribution with the specified mean.
		/// </summary>
		public override Expression GetStatements()
		{
			// Inside an init unit the stream is replaced by an empty stream.
			if (this.scope == null || !this.scope.IsInitUnit())
			{
				return new PoissonStreamComputation(this.mu);
			}
			else
			{
				return new EmptyStreamExpression();
			}
		}
	
		public override string ToString()
		{
			return "Stream.poisson(" + this.mu + ")";
		}

		protected class PoissonStreamCodeGen
			: App.Expressions.CodeStreamBase, ICodeGenerator
		{
			private IRoundOperator mu;

			public PoissonStreamCodeGen(
				PoissonStream expr,
				SimulationCodeTypes context)
			{
				// The argument's code generator must implement IRoundOperator, or this cast throws
				// InvalidCastException.
				this.mu = (IRoundOperator)expr.mu.CreateExpression(context);
			}

			public PoissonStreamCodeGen(
				PoissonStream expr,
				SimulationCodeTypes context,
				System.CodeDom.CodeExpression[] args)
			{
				this.mu = (IRoundOperator)expr.mu.CreateIndexedExpression(context, args);
			}

			public virtual System.CodeDom.CodeExpression GetInitExpression(SimulationCodeTypes context)
			{
				// The argument is rendered inside the template, not through any member of this
				// term.
				return CacheHoldingMetrics.PoissonMapBuilder.CreateRandomPoissonMapExpression(context, this.mu);
			}
		}
	}
}
