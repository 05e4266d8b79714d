/*
 * Models a Poisson-parameter term over a mean expression mu and renders it as a typing Marker, a
 * JavaScript snippet, CodeDom members and statements, and an evaluation expression. ToDescriptor
 * and ToReference first check that mu is Option2, leniently in the first and by throwing in the
 * second, and then defer to the base class. The Emit hooks pass the inherited source, mu and
 * generator to PoissonGeneratorPairBuilder. The nested PoissonParamCodeGen picks, for each render
 * form, either a plain builder call or a variant that takes indexed arguments.
 */
using System;

using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using App.Functions;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Poisson
{
	/// <summary>
	/// Represents the 'poissonParam' function.
	/// </summary>
	public class PoissonParamSource : App.Blocks.RandomBaseExpression
	{
		/// <summary>
		/// Mean expression. Append and Prepend never change it in place; they build a new term from
		/// its Derivative or Gradient.
		/// </summary>
		private Expression mu;
		/// <summary>
		/// Both constructors set this to null, so the pair builders below are always given a null
		/// generator.
		/// </summary>
		private Expression generator;

		/// <summary>
		/// constructor used for simplification
		/// </summary>
		protected PoissonParamSource(DataUnit scope, Expression mu)
			: base(scope)
		{
			// Used by Append and Prepend. The scope is passed to the base class, which makes it
			// the term's source.
			this.mu = mu;
			this.generator = null;
		}

		/// <summary>
		/// Create a new term.
		/// </summary>
		public PoissonParamSource(Expression mu)
		{
			this.mu = mu;
			this.generator = null;
		}

		/// <summary>
		/// Returns a new term bound to scope with mu replaced by mu.Derivative(scope) and leaves
		/// this instance unchanged. Prepend does the same with Gradient.
		/// </summary>
		public override CodeGenerator Append(DataUnit scope)
		{
			return new PoissonParamSource(scope, this.mu.Derivative(scope));
		}

		public override CodeGenerator Prepend(DataUnit scope)
		{
			return new PoissonParamSource(scope, this.mu.Gradient(scope));
		}

		/// <summary>
		/// Lenient check. When the simplified mu is not Option2 it returns Marker.Tertiary instead
		/// of throwing, so typing can continue; otherwise the base class decides.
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
		/// Strict counterpart of ToDescriptor. It uses Normalize instead of Simplify and throws
		/// InvalidTermException on mu, so the error is reported at the argument rather than at the
		/// whole term.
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
			// The callback parameter is named mu because ScriptBody refers to that name, so
			// renaming one requires renaming the other. The doubled braces are format escapes.
			// Example: if mu describes as m, the result is simulation.Bind(m, function(mu) {
			// return simulation.Return(TranslationOptionModule.PoissonParam(mu)); }).
			return string.Format(
				"simulation.Bind({0}, function(mu) {{ return {1}; }})",
				this.mu.Describe(scope), ScriptBody());
		}

		private string ScriptBody()
		{
			return "simulation.Return(TranslationOptionModule.PoissonParam(mu))";
		}

		/// <summary>
		/// Translate the term to .NET.
		/// </summary>
		/// <param name="expr">the translation options</param>
		/// <returns>the code expression of C# language</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes expr)
		{
			// The plain and indexed forms share one generator class; here a null args array marks
			// the plain form.
			return new PoissonParamCodeGen(this, expr);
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
			return new PoissonParamCodeGen(this, expr, args);
		}

		public override void EmitMember(
			System.CodeDom.CodeTypeMemberCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
			// Passes the same source, mu and generator as EmitStatements and EmitFinalization, so
			// all three builder calls work from one set of inputs.
			PoissonGeneratorPairBuilder.AddPairMembers(cdecl, expr, param_t, this.source, this.mu, this.generator);
		}

		public override void EmitStatements(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
			PoissonGeneratorPairBuilder.AddPairStatements(cdecl, expr, param_t, this.source, this.mu, this.generator);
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
			// Finalization uses the plain statement variant. This class adds nothing in
			// EmitStatementsAt or EmitInitialization.
			PoissonGeneratorPairBuilder.AddPairStatementsPlain(cdecl, expr, param_t, this.source, this.mu, this.generator);
		}

		public override Expression GetStatements()
		{
			// Evaluation is built from mu alone, with no init-unit wrapping.
			return new PoissonParamComputation(this.mu);
		}

		public override string ToString()
		{
			return "poissonParam(" + this.mu + ")";
		}

		/// <summary>
		/// Keeps the term and optional args and defers every render choice until a context is
		/// supplied.
		/// </summary>
		protected class PoissonParamCodeGen
			: App.CodeGeneration.DistributionBindingBase, IRoundOperator, ICodeGenerator
		{
			private PoissonParamSource expr;
			private System.CodeDom.CodeExpression[] args;

			/// <summary>
			/// Chains to the indexed constructor with null args, so IsVariableArguments is false
			/// for this form.
			/// </summary>
			public PoissonParamCodeGen(
				PoissonParamSource expr,
				SimulationCodeTypes context)
				: this(expr, context, null)
			{
			}

			public PoissonParamCodeGen(
				PoissonParamSource expr,
				SimulationCodeTypes context,
				System.CodeDom.CodeExpression[] args)
			{
				this.expr = expr;
				this.args = args;
			}

			/// <summary>
			/// True only when args were given and the source's context has a layer. With args but
			/// no layer, the plain builder calls are used and args are ignored.
			/// </summary>
			private bool IsVariableArguments()
			{
				return this.args != null && this.expr.source.GetContext().GetLayer() != null;
			}

			/// <summary>
			/// Example: a generator built by CreateExpression calls CreatePairExpression(context,
			/// source). One built by CreateIndexedExpression in a layered context calls
			/// CreatePairExpressionWithArguments(context, args, source).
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
			/// Same plain-or-arguments choice, using the Variant builder calls.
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
