using System.CodeDom;
using App.Blocks;
using App.CodeGeneration;
using App.Facility;
using App.Functions;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = CodeDomAdapters.CodeGenerator;
using ExpressionBase = App.Blocks.ExpressionBase;

namespace Random
{
	/// <summary>
	/// Represents a random integer computation value.
	/// </summary>
	public class RandomIntExpression : ExpressionBase
	{
		/// <summary>
		/// Creates a new random integer computation.
		/// </summary>
		public RandomIntExpression (Expression x, Expression y) : base()
		{
			this.xcomputation = x;
			this.ycomputation = y;
		}

		/// <summary>
		/// Creates a new random integer computation.
		/// </summary>
		protected RandomIntExpression (DataUnit e, Expression x, Expression y, Expression o) : base(e, o)
		{
			this.xcomputation = x;
			this.ycomputation = y;
		}

		/// <summary>
		/// Creates a new random integer computation with the third argument.
		/// </summary>
		public RandomIntExpression (Expression x, Expression y, Expression o) : base(o)
		{
			this.xcomputation = x;
			this.ycomputation = y;
		}

		/// <summary>
		/// Binds the computation to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit e)
		{
			// Append rebinds the two bounds with Derivative, but the optional third argument is
			// rebound with Gradient, the same call Prepend uses.
			Expression x1 = xcomputation.Derivative (e);
			Expression y1 = ycomputation.Derivative (e);

			// The third argument is optional; when it is null the rebound node keeps it null
			// instead of calling into it.
			if (argument != null) {
				return new RandomIntExpression (e, x1, y1, argument.Gradient (e));
			} else {
				return new RandomIntExpression (e, x1, y1, null);
			}
		}

		/// <summary>
		/// Evaluate an expression returning a new expression.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit e)
		{
			Expression x1 = xcomputation.Gradient (e);
			Expression y1 = ycomputation.Gradient (e);

			if (argument != null) {
				return new RandomIntExpression (e, x1, y1, argument.Gradient (e));
			} else {
				return new RandomIntExpression (e, x1, y1, null);
			}
		}

		/// <summary>
		/// Infer a type of the computation.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// A non-scalar bound yields Marker.Tertiary here, while ToReference throws for the
			// same input; both check the first bound before the second.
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
			// The first non-scalar bound is the one reported, so when both fail the error points
			// at the first argument.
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
			// The script binds the first bound to a and the second to b, and the body from
			// TranslateComputation depends on those exact names.
			return string.Format(
				"simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})",
				xcomputation.Describe (expr), ycomputation.Describe (expr), TranslateComputation ());
		}

		/// <summary>
		/// The names a and b must match the parameters declared in Translate.
		/// </summary>
		private string TranslateComputation ()
		{
			return "simulation.Return(TranslationOptionModule.RandomInt(a, b))";
		}

		/// <summary>
		/// Creates a code builder for the computation.
		/// </summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes pr)
		{
			return new RandomIntCodeBuilder (this, pr);
		}

		/// <summary>
		/// Creates a code builder for the computation with the specified parameters.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes pr, CodeExpression[] pars)
		{
			return new RandomIntCodeBuilder (this, pr, pars);
		}

		/// <summary>
		/// Contains definitions.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection moduleMembers, SimulationCodeTypes pr, CodeGenOptions decl)
		{
			CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.AddBoundedIntegerMembers (
				moduleMembers, pr, decl,
				source, xcomputation, ycomputation, argument);
		}

		/// <summary>
		/// Contains links.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection statementCollection, SimulationCodeTypes pr, CodeGenOptions decl)
		{
			CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.AddBoundedIntegerStatements (
				statementCollection, pr, decl,
				source, xcomputation, ycomputation, argument);
		}

		/// <summary>
		/// Contains links.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection statementCollection, SimulationCodeTypes pr, CodeGenOptions decl, int bindingLabel)
		{
			CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.AddBoundedIntegerIndexedStatements (
				statementCollection, pr, decl, bindingLabel,
				source, xcomputation, ycomputation, argument);
		}

		/// <summary>
		/// Contains resets.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection statementCollection, SimulationCodeTypes pr, CodeGenOptions decl)
		{
			CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.AddBoundedIntegerInitStatements (
				statementCollection, pr, decl,
				source, xcomputation, ycomputation, argument);
		}

		/// <summary>
		/// Contains the final definitions.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection statementCollection, SimulationCodeTypes pr, CodeGenOptions decl)
		{
			CacheHoldingMetrics.RandomIntegerWithBoundsCodeFactory.AddBoundedIntegerUpdateStatements (
				statementCollection, pr, decl,
				source, xcomputation, ycomputation, argument);
		}

		/// <summary>
		/// Convert the value to computation.
		/// </summary>
		public override Expression GetStatements ()
		{
			// Inside an init unit the bounded draw is wrapped in InitWrapper; otherwise it is
			// returned bare.
			if (source.IsInitUnit ()) {
				return new InitWrapper (new RandomIntBoundedFunction (xcomputation, ycomputation, argument));
			} else {
				return new RandomIntBoundedFunction (xcomputation, ycomputation, argument);
			}
		}

		/// <summary>
		/// Returns a string that represents the computation.
		/// </summary>
		public override string ToString ()
		{
			// The third argument is printed only when present, and each argument uses ?. so a null
			// one prints as empty text.
			string args = (argument != null
				? "(" + xcomputation?.ToString () + ", " + ycomputation?.ToString () + ", " + argument?.ToString () + ")"
				: "(" + xcomputation?.ToString () + ", " + ycomputation?.ToString () + ")");
			if (source == null) {
				return "randomInt " + args;
			} else {
				// An init unit is printed as init(...) with its own id, and a unit owned by an
				// init unit prints the id of that owning init unit.
				if (source.IsInitUnit ()) {
					return "init (randomInt:" + source.GetId ().ToString () + " " + args + ")";
				} else if (source.IsInitOwned ()) {
					return "randomInt:" + source.GetInitUnit ().GetId ().ToString () + " " + args;
				} else {
					return "randomInt:" + source.GetId ().ToString () + " " + args;
				}
			}
		}

		/// <summary>
		/// Represents a code builder for the computation.
		/// </summary>
		protected class RandomIntCodeBuilder : DistributionBindingBase, IRoundOperator, ICodeGenerator
		{
			/// <summary>
			/// Create a new code builder.
			/// </summary>
			public RandomIntCodeBuilder (RandomIntExpression parent, SimulationCodeTypes pr)
				: this (parent, pr, null)
			{
			}

			/// <summary>
			/// Create a new code builder.
			/// </summary>
			public RandomIntCodeBuilder (RandomIntExpression parent, SimulationCodeTypes pr, CodeExpression[] pars)
			{
				this.parent = parent;
				this.pars = pars;
			}

			private bool HasParameters
			{
				get
				{
					// Arguments are used only when they were supplied and the unit's context has
					// an index; otherwise every render falls back to the plain form.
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
			private RandomIntExpression parent;
		}

		private Expression xcomputation;
		private Expression ycomputation;
	}
}
