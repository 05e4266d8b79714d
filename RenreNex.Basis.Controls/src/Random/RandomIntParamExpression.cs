using System.CodeDom;
using App.Blocks;
using App.CodeGeneration;
using App.Functions;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace Random
{
	/// <summary>
	/// Represents a random integer computation value with user-defined parameters.
	/// </summary>
	public class RandomIntParamExpression : RandomBaseExpression
	{
		/// <summary>
		/// Creates a new random integer computation value.
		/// </summary>
		public RandomIntParamExpression (Expression x, Expression y) : base()
		{
			this.xcomputation = x;
			this.ycomputation = y;
			// This node never takes a third argument, so ocomputation stays null and the shared
			// generator calls receive null for it.
			this.ocomputation = null;
		}

		/// <summary>
		/// Create a new computation value.
		/// </summary>
		protected RandomIntParamExpression (DataUnit e, Expression x, Expression y) : base(e)
		{
			this.xcomputation = x;
			this.ycomputation = y;
			this.ocomputation = null;
		}

		/// <summary>
		/// Binds the computation to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit e)
		{
			Expression x1 = xcomputation.Derivative (e);
			Expression y1 = ycomputation.Derivative (e);

			// Append rebinds with Derivative and Prepend with Gradient; both leave the third
			// argument out.
			return new RandomIntParamExpression (e, x1, y1);
		}

		/// <summary>
		/// Evaluate an expression returning a new expression.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit e)
		{
			Expression x1 = xcomputation.Gradient (e);
			Expression y1 = ycomputation.Gradient (e);

			return new RandomIntParamExpression (e, x1, y1);
		}

		/// <summary>
		/// Infer a type of the computation.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// A non-scalar bound yields Marker.Tertiary here, while ToReference throws for the
			// same input, with the first bound checked before the second.
			if (!xcomputation.Simplify().IsOption2()) {
				return Marker.Tertiary;
			} else if (!ycomputation.Simplify().IsOption2()) {
				return Marker.Tertiary;
			} else {
				return base.ToDescriptor ();
			}
		}

		/// <summary>
		/// Infer a value type of the computation.
		/// </summary>
		public override Marker ToReference ()
		{
			if (!xcomputation.Normalize().IsOption2()) {
			    throw new InvalidTermException (xcomputation, "The argument must be a scalar expression");
			} else if (!ycomputation.Normalize().IsOption2()) {
			    throw new InvalidTermException (ycomputation, "The argument must be a scalar expression");
			} else {
				return base.ToReference ();
			}
		}

		/// <summary>
		/// Translate the computation value to a script.
		/// </summary>
		public override string Translate (string expr)
		{
			// The first bound is bound to a and the second to b, and TranslateComputation relies
			// on those exact names.
			return string.Format(
				"simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})",
				xcomputation.Describe (expr), ycomputation.Describe (expr), TranslateComputation ());
		}

		private string TranslateComputation ()
		{
			// The names a and b must match the parameters declared in Translate.
			return "simulation.Return(TranslationOptionModule.RandomIntParam(a, b))";
		}

		/// <summary>
		/// Creates a code builder for the computation.
		/// </summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes pr)
		{
			return new RandomIntParamCodeBuilder (this, pr);
		}

		/// <summary>
		/// Creates a code builder for the computation with the specified parameters.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes pr, CodeExpression[] pars)
		{
			return new RandomIntParamCodeBuilder (this, pr, pars);
		}

		/// <summary>
		/// Contains definitions.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection moduleMembers, SimulationCodeTypes pr, CodeGenOptions decl)
		{
			// Only member, statement and finalization output is produced; the indexed and
			// initialization emitters are empty for this node.
			CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.AddBoundedIntegerMembers (
				moduleMembers, pr, decl, 
				source, xcomputation, ycomputation, ocomputation);
		}

		/// <summary>
		/// Contains links.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection statementCollection, SimulationCodeTypes pr, CodeGenOptions decl)
		{
			CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.AddBoundedIntegerStatements (
				statementCollection, pr, decl,
				source, xcomputation, ycomputation, ocomputation);
		}

		/// <summary>
		/// Contains links.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection statementCollection, SimulationCodeTypes pr, CodeGenOptions decl, int bindingLabel)
		{
		}

		/// <summary>
		/// Contains resets.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection statementCollection, SimulationCodeTypes pr, CodeGenOptions decl)
		{
		}

		/// <summary>
		/// Contains the final definitions.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection statementCollection, SimulationCodeTypes pr, CodeGenOptions decl)
		{
			CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.AddBoundedIntegerUpdateStatements (
				statementCollection, pr, decl,
				source, xcomputation, ycomputation, ocomputation);
		}

		/// <summary>
		/// Convert the value to computation.
		/// </summary>
		public override Expression GetStatements ()
		{
			// The result is never wrapped in InitWrapper, whatever the unit.
			return new RandomIntParamFunction (xcomputation, ycomputation);
		}

		/// <summary>
		/// Returns a string that represents the computation.
		/// </summary>
		public override string ToString ()
		{
			return "randomIntParam(" + xcomputation?.ToString () + ", " + ycomputation?.ToString () + ")";
		}

		/// <summary>
		/// Represents a code builder for the computation.
		/// </summary>
		protected class RandomIntParamCodeBuilder : DistributionBindingBase, IRoundOperator, ICodeGenerator
		{
			/// <summary>
			/// Create a new code builder.
			/// </summary>
			public RandomIntParamCodeBuilder (RandomIntParamExpression parent, SimulationCodeTypes pr)
				: this (parent, pr, null)
			{
			}

			/// <summary>
			/// Create a new code builder.
			/// </summary>
			public RandomIntParamCodeBuilder (RandomIntParamExpression parent, SimulationCodeTypes pr, CodeExpression[] pars)
			{
				this.parent = parent;
				this.pars = pars;
			}

			private bool HasParameters
			{
				get
				{
					// Arguments are used only when they were supplied and the unit's context has
					// an index.
					return (pars != null) && (parent.source.GetContext ().GetLayer () != null);
				}
			}

			/// <summary>
			/// Represent the computation as a code expression.
			/// </summary>
			public virtual CodeExpression Render5 (SimulationCodeTypes pr)
			{
				if (!this.HasParameters) {
					return CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.BuildBoundedIntegerExpression (pr, parent.source);
				} else {
					return CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.BuildBoundedIntegerFromArgsExpression (pr, pars, parent.source);
				}
			}

			/// <summary>
			/// Represent the computation as an alternative code expression.
			/// </summary>
			public virtual CodeExpression RenderNegated (SimulationCodeTypes pr)
			{
				if (!this.HasParameters) {
					return CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.BuildBoundedIntegerLazyExpression (pr, parent.source);
				} else {
					return CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.BuildBoundedIntegerLazyFromArgsExpression (pr, pars, parent.source);
				}
			}

			/// <summary>
			/// Represent the computation as an offset code expression.
			/// </summary>
			public virtual CodeExpression RenderAlt (SimulationCodeTypes pr)
			{
				if (!this.HasParameters) {
					return CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.BuildBoundedIntegerStrictExpression (pr, parent.source);
				} else {
					return CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.BuildBoundedIntegerStrictFromArgsExpression (pr, pars, parent.source);
				}
			}

			/// <summary>
			/// Represent the computation as a scaled code expression.
			/// </summary>
			public virtual CodeExpression CreateGenValue (SimulationCodeTypes pr)
			{
				if (!this.HasParameters) {
					return CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.BuildBoundedIntegerAltExpression (pr, parent.source);
				} else {
					return CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.BuildBoundedIntegerAltFromArgsExpression (pr, pars, parent.source);
				}
			}

			private CodeExpression[] pars;
			private RandomIntParamExpression parent;
		}

		private Expression xcomputation;
		private Expression ycomputation;
		private Expression ocomputation;
	}
}
