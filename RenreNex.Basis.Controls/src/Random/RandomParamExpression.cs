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
	/// Represents a random computation value with user-defined parameters.
	/// </summary>
	public class RandomParamExpression : RandomBaseExpression
	{
		/// <summary>
		/// Creates a new random computation value.
		/// </summary>
		public RandomParamExpression (Expression x, Expression y) : base()
		{
			this.xcomputation = x;
			this.ycomputation = y;
			// This node never takes a third argument, so ocomputation stays null and the factory
			// calls receive null for it.
			this.ocomputation = null;
		}

		/// <summary>
		/// Create a new computation value.
		/// </summary>
		protected RandomParamExpression (DataUnit e, Expression x, Expression y) : base(e)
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

			// Append rebinds with Derivative and Prepend with Gradient.
			return new RandomParamExpression (e, x1, y1);
		}

		/// <summary>
		/// Evaluate an expression returning a new expression.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit e)
		{
			Expression x1 = xcomputation.Gradient (e);
			Expression y1 = ycomputation.Gradient (e);

			return new RandomParamExpression (e, x1, y1);
		}

		/// <summary>
		/// Infer a type of the computation.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// A non-scalar bound yields Marker.Tertiary here, while ToReference throws for the
			// same input.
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
			// The first argument is bound to a and the second to b, and TranslateComputation
			// relies on those exact names.
			return string.Format(
				"simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})",
				xcomputation.Describe (expr), ycomputation.Describe (expr), TranslateComputation ());
		}

		private string TranslateComputation ()
		{
			// The names a and b must match the parameters declared in Translate.
			return "simulation.Return(TranslationOptionModule.RandomParam(a, b))";
		}

		/// <summary>
		/// Creates a code builder for the computation.
		/// </summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes pr)
		{
			return new RandomParamCodeBuilder (this, pr);
		}

		/// <summary>
		/// Creates a code builder for the computation with the specified parameters.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes pr, CodeExpression[] pars)
		{
			return new RandomParamCodeBuilder (this, pr, pars);
		}

		/// <summary>
		/// Contains definitions.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection moduleMembers, SimulationCodeTypes pr, CodeGenOptions decl)
		{
			// Code generation goes through ExtendedRandomExpressionFactory, not RandomIntCodeGen;
			// the indexed and initialization emitters are empty.
			ExtendedRandomExpressionFactory.AddMemberDeclaration (
				moduleMembers, pr, decl, 
				source, xcomputation, ycomputation, ocomputation);
		}

		/// <summary>
		/// Contains links.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection statementCollection, SimulationCodeTypes pr, CodeGenOptions decl)
		{
			ExtendedRandomExpressionFactory.AddStatementDeclaration (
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
			ExtendedRandomExpressionFactory.AddStatementInvocation (
				statementCollection, pr, decl,
				source, xcomputation, ycomputation, ocomputation);
		}

		/// <summary>
		/// Convert the value to computation.
		/// </summary>
		public override Expression GetStatements ()
		{
			// The result is never wrapped in InitWrapper, whatever the unit.
			return new RandomParamFunction (xcomputation, ycomputation);
		}

		/// <summary>
		/// Returns a string that represents the computation.
		/// </summary>
		public override string ToString ()
		{
			return "randomParam(" + xcomputation?.ToString () + ", " + ycomputation?.ToString () + ")";
		}

		/// <summary>
		/// Represents a code builder for the computation.
		/// </summary>
		protected class RandomParamCodeBuilder : DistributionBindingBase, IRoundOperator, ICodeGenerator
		{
			/// <summary>
			/// Create a new code builder.
			/// </summary>
			public RandomParamCodeBuilder (RandomParamExpression parent, SimulationCodeTypes pr)
				: this (parent, pr, null)
			{
			}

			/// <summary>
			/// Create a new code builder.
			/// </summary>
			public RandomParamCodeBuilder (RandomParamExpression parent, SimulationCodeTypes pr, CodeExpression[] pars)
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
					return ExtendedRandomExpressionFactory.CreateSimpleExpression (pr, parent.source);
				} else {
					return ExtendedRandomExpressionFactory.CreateExpressionWithArguments (pr, pars, parent.source);
				}
			}

			/// <summary>
			/// Represent the computation as an alternative code expression.
			/// </summary>
			public virtual CodeExpression RenderNegated (SimulationCodeTypes pr)
			{
				if (!this.HasParameters) {
					return ExtendedRandomExpressionFactory.CreateExpressionAlt (pr, parent.source);
				} else {
					return ExtendedRandomExpressionFactory.CreateExpressionAltWithArguments (pr, pars, parent.source);
				}
			}

			/// <summary>
			/// Represent the computation as an offset code expression.
			/// </summary>
			public virtual CodeExpression RenderAlt (SimulationCodeTypes pr)
			{
				if (!this.HasParameters) {
					return ExtendedRandomExpressionFactory.CreateOffsetExpression (pr, parent.source);
				} else {
					return ExtendedRandomExpressionFactory.CreateOffsetExpressionWithArguments (pr, pars, parent.source);
				}
			}

			/// <summary>
			/// Represent the computation as a scaled code expression.
			/// </summary>
			public virtual CodeExpression CreateGenValue (SimulationCodeTypes pr)
			{
				if (!this.HasParameters) {
					return ExtendedRandomExpressionFactory.CreateScaledExpression (pr, parent.source);
				} else {
					return ExtendedRandomExpressionFactory.CreateScaledExpressionWithArguments (pr, pars, parent.source);
				}
			}

			private CodeExpression[] pars;
			private RandomParamExpression parent;
		}

		private Expression xcomputation;
		private Expression ycomputation;
		private Expression ocomputation;
	}
}
