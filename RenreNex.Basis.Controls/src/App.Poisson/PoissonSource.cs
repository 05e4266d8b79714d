/*
 * Models a Poisson term with a mean mu and an optional second expression held in the inherited
 * argument. It renders the term as a typing Marker, a JavaScript snippet, CodeDom members and
 * statements, and an evaluation expression. Append and Prepend build a new term for a scope and
 * carry the argument along only when it is present. Every Emit hook passes source, mu and argument
 * to PoissonGeneratorPairBuilder, and the nested PoissonSourceCodeGen picks plain or
 * argument-taking builder calls. The inherited source also decides whether evaluation is wrapped
 * for an init unit and how ToString labels the term.
 */
using System;

using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using App.Facility;
using App.Functions;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Poisson
{
	/// <summary>
	/// Represents the 'poisson' function.
	/// </summary>
	public class PoissonSource : App.Blocks.ExpressionBase
	{
		/// <summary>
		/// Mean expression. It is replaced, not mutated, when the term is rebuilt for a scope.
		/// </summary>
		private Expression mu;

		/// <summary>
		/// constructor used for simplification
		/// </summary>
		protected PoissonSource(DataUnit scope, Expression mu, Expression generator)
			: base(scope, generator)
		{
			// Used by Append and Prepend. The generator may be null and is passed to the base
			// class together with the scope.
			this.mu = mu;
		}

		/// <summary>
		/// Create a new term.
		/// </summary>
		public PoissonSource(Expression mu)
		{
			// Calls the parameterless base constructor, so neither a scope nor a generator is
			// passed on.
			this.mu = mu;
		}

		/// <summary>
		/// Create a new term with the specified generator.
		/// </summary>
		public PoissonSource(Expression mu, Expression generator)
			: base(generator)
		{
			// Passes only the generator to the base class; no scope is given here.
			this.mu = mu;
		}

		/// <summary>
		/// mu always goes through Derivative. The argument is rebuilt only when present, and with
		/// Gradient even in this path, so the null check keeps Gradient from being called on a
		/// missing argument.
		/// </summary>
		public override CodeGenerator Append(DataUnit scope)
		{
			if (this.argument == null)
			{
				return new PoissonSource(scope, this.mu.Derivative(scope), null);
			}
			return new PoissonSource(scope, this.mu.Derivative(scope), this.argument.Gradient(scope));
		}

		/// <summary>
		/// Same shape as Append, but mu also goes through Gradient.
		/// </summary>
		public override CodeGenerator Prepend(DataUnit scope)
		{
			if (this.argument == null)
			{
				return new PoissonSource(scope, this.mu.Gradient(scope), null);
			}
			return new PoissonSource(scope, this.mu.Gradient(scope), this.argument.Gradient(scope));
		}

		/// <summary>
		/// Lenient check. A simplified mu that is not Option2 yields Marker.Tertiary instead of an
		/// error; otherwise the base class decides.
		/// </summary>
		public override Marker ToDescriptor()
		{
			if (!this.mu.Simplify().IsOption2())
			{
				return Marker.Tertiary;
			}
			return base.ToDescriptor();
		}

		/// <summary>
		/// Strict form. It normalizes mu and throws InvalidTermException on it, so the error points
		/// at the argument.
		/// </summary>
		public override Marker ToReference()
		{
			if (!this.mu.Normalize().IsOption2())
			{
				throw new InvalidTermException(this.mu, "The argument must be a scalar expression");
			}
			return base.ToReference();
		}

		/// <summary>
		/// Return javascript source code that defines the term.
		/// </summary>
		/// <param name="scope">the scope in which the term is defined</param>
		/// <returns>javascript source code</returns>
		public override string Translate(string scope)
		{
			// The argument does not appear in the script; only mu is bound. Example: if mu
			// describes as m, the result is simulation.Bind(m, function(mu) { return
			// simulation.Return(TranslationOptionModule.Poisson(mu)); }).
			return string.Format(
				"simulation.Bind({0}, function(mu) {{ return {1}; }})",
				this.mu.Describe(scope), ScriptBody());
		}

		private string ScriptBody()
		{
			return "simulation.Return(TranslationOptionModule.Poisson(mu))";
		}

		/// <summary>
		/// Translate the term to .NET.
		/// </summary>
		/// <param name="expr">the translation options</param>
		/// <returns>the code expression of C# language</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes expr)
		{
			return new PoissonSourceCodeGen(this, expr);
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
			return new PoissonSourceCodeGen(this, expr, args);
		}

		public override void EmitMember(
			System.CodeDom.CodeTypeMemberCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
			// The argument may be null here; it is passed to the builder as it is.
			PoissonGeneratorPairBuilder.AddPairMembers(cdecl, expr, param_t, this.source, this.mu, this.argument);
		}

		public override void EmitStatements(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
			PoissonGeneratorPairBuilder.AddPairStatements(cdecl, expr, param_t, this.source, this.mu, this.argument);
		}

		public override void EmitStatementsAt(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t,
			int param_i)
		{
			// The only hook that also passes the index param_i to the builder.
			PoissonGeneratorPairBuilder.AddIndexedPairStatements(cdecl, expr, param_t, param_i, this.source, this.mu, this.argument);
		}

		public override void EmitInitialization(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
			// Initialization uses the Unbound statement variant, while finalization below uses the
			// Plain one.
			PoissonGeneratorPairBuilder.AddPairStatementsUnbound(cdecl, expr, param_t, this.source, this.mu, this.argument);
		}

		public override void EmitFinalization(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
			PoissonGeneratorPairBuilder.AddPairStatementsPlain(cdecl, expr, param_t, this.source, this.mu, this.argument);
		}

		/// <summary>
		/// When the source is itself the init unit, the same PoissonFunction is wrapped in
		/// InitWrapper; otherwise it is returned bare.
		/// </summary>
		public override Expression GetStatements()
		{
			if (this.source.IsInitUnit())
			{
				return new InitWrapper(new PoissonFunction(this.mu, this.argument));
			}
			return new PoissonFunction(this.mu, this.argument);
		}

		public override string ToString()
		{
			// Example: mu m with argument g gives (m, g); with no argument it gives (m).
			string term = (this.argument != null) ?
				"(" + this.mu + ", " + this.argument + ")" : "(" + this.mu + ")";

			// Labels are checked in order: no source, source is the init unit, source is
			// init-owned (labelled with its init unit's id), then the source's own id. Example: an
			// init-owned source whose init unit has id 7 gives poisson:7 (m).
			if (this.source == null)
			{
				return "poisson " + term;
			}
			else if (this.source.IsInitUnit())
			{
				return "init (poisson:" + this.source.GetId().ToString() + " " + term + ")";
			}
			else if (this.source.IsInitOwned())
			{
				return "poisson:" + this.source.GetInitUnit().GetId().ToString() + " " + term;
			}
			else
			{
				return "poisson:" + this.source.GetId().ToString() + " " + term;
			}
		}

		/// <summary>
		/// Keeps the term and optional args and chooses between the plain and the argument-taking
		/// builder call each time it renders.
		/// </summary>
		protected class PoissonSourceCodeGen
			: App.CodeGeneration.DistributionBindingBase, IRoundOperator, ICodeGenerator
		{
			private PoissonSource expr;
			private System.CodeDom.CodeExpression[] args;

			/// <summary>
			/// Chains with null args, so the plain builder calls are always used for this form.
			/// </summary>
			public PoissonSourceCodeGen(
				PoissonSource expr,
				SimulationCodeTypes context)
				: this(expr, context, null)
			{
			}

			public PoissonSourceCodeGen(
				PoissonSource expr,
				SimulationCodeTypes context,
				System.CodeDom.CodeExpression[] args)
			{
				this.expr = expr;
				this.args = args;
			}

			/// <summary>
			/// True only when args exist and the source's context has a layer. Indexed args in a
			/// context without a layer fall back to the plain calls.
			/// </summary>
			private bool IsVariableArguments()
			{
				return this.args != null && this.expr.source.GetContext().GetLayer() != null;
			}

			/// <summary>
			/// Example: an indexed generator in a layered context calls
			/// CreatePairExpressionWithArguments(context, args, source); otherwise it calls
			/// CreatePairExpression(context, source).
			/// </summary>
			public virtual System.CodeDom.CodeExpression Render5(SimulationCodeTypes context)
			{
				if (!IsVariableArguments())
				{
					return PoissonGeneratorPairBuilder.CreatePairExpression(context, this.expr.source);
				}
				return PoissonGeneratorPairBuilder.CreatePairExpressionWithArguments(context, this.args, this.expr.source);
			}

			/// <summary>
			/// Same choice, using the Variant builder calls.
			/// </summary>
			public virtual System.CodeDom.CodeExpression RenderNegated(SimulationCodeTypes context)
			{
				if (!IsVariableArguments())
				{
					return PoissonGeneratorPairBuilder.CreatePairExpressionVariant(context, this.expr.source);
				}
				return PoissonGeneratorPairBuilder.CreatePairExpressionVariantWithArguments(context, this.args, this.expr.source);
			}

			/// <summary>
			/// Same choice, using the Seeded builder calls.
			/// </summary>
			public virtual System.CodeDom.CodeExpression RenderAlt(SimulationCodeTypes context)
			{
				if (!IsVariableArguments())
				{
					return PoissonGeneratorPairBuilder.CreateSeededPairExpression(context, this.expr.source);
				}
				return PoissonGeneratorPairBuilder.CreateSeededPairExpressionWithArguments(context, this.args, this.expr.source);
			}

			/// <summary>
			/// Same choice, using the Ordered builder calls.
			/// </summary>
			public virtual System.CodeDom.CodeExpression CreateGenValue(SimulationCodeTypes context)
			{
				if (!IsVariableArguments())
				{
					return PoissonGeneratorPairBuilder.CreatePairExpressionOrdered(context, this.expr.source);
				}
				return PoissonGeneratorPairBuilder.CreatePairExpressionOrderedWithArguments(context, this.args, this.expr.source);
			}
		}
	}
}
