using System.CodeDom;

using CodeHelpers;
using CodeModel;
using Compilation;
using Core;
using Expressions;
using Operands;

namespace Blocks
{
	/// <summary>
	/// The unit represents the IntSamplingStats.Add computation.
	/// </summary>
	public class IntSamplingStatsAddBlock : ComputedExpression
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public IntSamplingStatsAddBlock (Operand arg1, Operand arg2)
		{
			Arg1 = arg1;
			Arg2 = arg2;
		}

		/// <summary>
		/// Copy the unit for the specified data domain.
		/// </summary>
		public override Operand Translate (EvalContext specs)
		{
			// Both arguments are translated into the same context.
			return new IntSamplingStatsAddBlock (Arg1.Translate (specs), Arg2.Translate (specs));
		}

		/// <summary>
		/// Clone the unit for the specified data domain.
		/// </summary>
		public override Operand TranslateDirect (EvalContext specs)
		{
			return new IntSamplingStatsAddBlock (Arg1.TranslateDirect (specs), Arg2.TranslateDirect (specs));
		}

		/// <summary>
		/// Check yields Untyped for a wrong shape, and Check1 throws at the offending argument. The
		/// result is always the IntSamplingStats shape, and the second argument only has to be
		/// scalar.
		/// </summary>
		private ActionShape Check (ActionShape a, ActionShape b)
		{
			if (!ActionShape.IsIntSamplingStats (a))
				return ComputationNothing.Untyped;

			if (!ActionShape.IsScalar (b))
				return ComputationNothing.Untyped;
			
			return ActionShape.IntSamplingStats;
		}

		private ActionShape Check1 (ActionShape a, ActionShape b)
		{
			if (!ActionShape.IsIntSamplingStats (a))
				throw new CompilationError (Arg1, "The first argument must be an integer-based sampling statistics");

			if (!ActionShape.IsScalar (b))
				throw new CompilationError (Arg2, "The second argument must be a scalar");

			return ActionShape.IntSamplingStats;
		}

		/// <summary>
		/// Gets the result dimensionality.
		/// </summary>
		public override TypeRef ResultKind ()
		{
			return new TypeRef (Check (Arg1.ResultKind ().GetShape (), Arg2.ResultKind ().GetShape ()));
		}

		/// <summary>
		/// Gets the arguments dimensionality.
		/// </summary>
		public override TypeRef RequireKind ()
		{
			return new TypeRef (Check1 (Arg1.RequireKind ().GetShape (), Arg2.RequireKind ().GetShape ()));
		}

		/// <summary>
		/// Generate the expression for the specified life cycle monad.
		/// </summary>
		public override string ToScript (string monad)
		{
			// Arg1 is bound first as a, then Arg2 as b. Doubled braces escape string.Format. For
			// scripts "s" and "v" this gives "simulation.Bind(s, function(a) { return
			// simulation.Bind(v, function(b) { return
			// simulation.Return(TranslationOptionModule.IntSamplingStatsAdd(a, b)); })})".
			return string.Format ("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }})}})", 
				Arg1.ToScript (monad),
				Arg2.ToScript (monad),
				GenerateExpression1 ());
		}

		private string GenerateExpression1 ()
		{
			return "simulation.Return(TranslationOptionModule.IntSamplingStatsAdd(a, b))";
		}

		/// <summary>
		/// Return a code expression to invoke the entity.
		/// </summary>
		/// <returns>The expression.</returns>
		public override ValueExpression CreateCodeExpression ()
		{
			return new IntSamplingStatsAddValue (this);
		}

		/// <summary>
		/// Return a code expression to invoke the entity with the specified arguments.
		/// </summary>
		/// <returns>The expression.</returns>
		public override ValueExpression CreateCodeExpression (CodeExpression[] args)
		{
			return new IntSamplingStatsAddValue (this, args);
		}

		/// <summary>
		/// Return the string representation of the unit.
		/// </summary>
		public override string ToString ()
		{
			return "IntSamplingStats.add(" + Arg1 + ", " + Arg2 + ")";
		}

		/// <summary>
		/// A implementation of the function.
		/// </summary>
		protected class IntSamplingStatsAddValue : IntSamplingStatsExpression, ValueExpression
		{
			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public IntSamplingStatsAddValue (IntSamplingStatsAddBlock unit)
			{
				// RequireKind accepts only integer sampling statistics as the first argument. Any
				// other code expression type makes this cast throw InvalidCastException.
				Value1 = (IntSamplingStatsExpression)unit.Arg1.CreateCodeExpression ();
				Value2 = (ArgumentExpression)unit.Arg2.CreateCodeExpression ();
			}

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public IntSamplingStatsAddValue (IntSamplingStatsAddBlock unit, CodeExpression[] args)
			{
				// The same arguments are forwarded to both operands.
				Value1 = (IntSamplingStatsExpression)unit.Arg1.CreateCodeExpression (args);
				Value2 = (ArgumentExpression)unit.Arg2.CreateCodeExpression (args);
			}

			/// <summary>
			/// Get the code expression.
			/// </summary>
			public virtual CodeExpression ToCodeExpression ()
			{
				return UnitSamplingStats.IntSamplingStatsAdd_GetExpression (Value1, Value2);
			}

			IntSamplingStatsExpression Value1;
			ArgumentExpression Value2;
		}

		Operand Arg1;
		Operand Arg2;
	}
}
