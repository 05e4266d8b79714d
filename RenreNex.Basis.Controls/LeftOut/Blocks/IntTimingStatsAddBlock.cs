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
	/// The unit represents the IntTimingStats.Add computation.
	/// </summary>
	public class IntTimingStatsAddBlock : ComputedExpression
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected IntTimingStatsAddBlock (Operand arg1, Operand arg2, Operand arg3)
		{
			// This constructor is used by both translations to carry the flag operand as Arg3.
			Arg1 = arg1;
			Arg2 = arg2;
			Arg3 = arg3;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public IntTimingStatsAddBlock (Operand arg1, Operand arg2)
		{
			// Arg3 stays null until the unit is translated. Both translations set it from a flag
			// operand.
			Arg1 = arg1;
			Arg2 = arg2;
			Arg3 = null;
		}

		/// <summary>
		/// Copy the unit for the specified data domain.
		/// </summary>
		public override Operand Translate (EvalContext specs)
		{
			// Translate supplies DefaultFlag and TranslateDirect supplies DirectFlag. Both flags
			// go through TranslateDirect either way.
			return new IntTimingStatsAddBlock (Arg1.Translate (specs), Arg2.Translate (specs), Operand.DefaultFlag.TranslateDirect (specs));
		}

		/// <summary>
		/// Clone the unit for the specified data domain.
		/// </summary>
		public override Operand TranslateDirect (EvalContext specs)
		{
			return new IntTimingStatsAddBlock (Arg1.TranslateDirect (specs), Arg2.TranslateDirect (specs), Operand.DirectFlag.TranslateDirect (specs));
		}

		/// <summary>
		/// Only Arg1 and Arg2 take part in shape checking; Arg3 is never checked. Check yields
		/// Untyped and Check1 throws at the offending argument.
		/// </summary>
		private ActionShape Check (ActionShape a, ActionShape b)
		{
			if (!ActionShape.IsIntTimingStats (a))
				return ComputationNothing.Untyped;

			if (!ActionShape.IsScalar (b))
				return ComputationNothing.Untyped;
			
			return ActionShape.IntTimingStats;
		}

		private ActionShape Check1 (ActionShape a, ActionShape b)
		{
			if (!ActionShape.IsIntTimingStats (a))
				throw new CompilationError (Arg1, "The first argument must be an integer-based timing statistics");

			if (!ActionShape.IsScalar (b))
				throw new CompilationError (Arg2, "The second argument must be a scalar");

			return ActionShape.IntTimingStats;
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
			// The script binds only Arg1 as a and Arg2 as b. Arg3 reaches only the code
			// expression, not the script.
			return string.Format ("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }})}})", 
				Arg1.ToScript (monad),
				Arg2.ToScript (monad),
				GenerateExpression1 ());
		}

		private string GenerateExpression1 ()
		{
			return "simulation.Return(TranslationOptionModule.IntTimingStatsAdd(a, b))";
		}

		/// <summary>
		/// Return a code expression to invoke the entity.
		/// </summary>
		/// <returns>The expression.</returns>
		public override ValueExpression CreateCodeExpression ()
		{
			return new IntTimingStatsAddValue (this);
		}

		/// <summary>
		/// Return a code expression to invoke the entity with the specified arguments.
		/// </summary>
		/// <returns>The expression.</returns>
		public override ValueExpression CreateCodeExpression (CodeExpression[] args)
		{
			return new IntTimingStatsAddValue (this, args);
		}

		/// <summary>
		/// Return the string representation of the unit.
		/// </summary>
		public override string ToString ()
		{
			return "IntTimingStats.add(" + Arg1 + ", " + Arg2 + ")";
		}

		/// <summary>
		/// A implementation of the function.
		/// </summary>
		protected class IntTimingStatsAddValue : CodeBuilderStatsBase, ValueExpression
		{
			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public IntTimingStatsAddValue (IntTimingStatsAddBlock unit)
			{
				// Arg3's code expression becomes the third argument of the generated add.
				Value1 = (CodeBuilderStatsBase)unit.Arg1.CreateCodeExpression ();
				Value2 = (ArgumentExpression)unit.Arg2.CreateCodeExpression ();
				Value3 = (ArgumentExpression)unit.Arg3.CreateCodeExpression ();
			}

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public IntTimingStatsAddValue (IntTimingStatsAddBlock unit, CodeExpression[] args)
			{
				Value1 = (CodeBuilderStatsBase)unit.Arg1.CreateCodeExpression (args);
				Value2 = (ArgumentExpression)unit.Arg2.CreateCodeExpression (args);
				Value3 = (ArgumentExpression)unit.Arg3.CreateCodeExpression (args);
			}

			/// <summary>
			/// Get the code expression.
			/// </summary>
			public virtual CodeExpression ToCodeExpression ()
			{
				return UnitTimingStats.IntTimingStatsAdd_GetExpression (Value1, Value2, Value3);
			}

			CodeBuilderStatsBase Value1;
			ArgumentExpression Value2;
			ArgumentExpression Value3;
		}

		Operand Arg1;
		Operand Arg2;
		Operand Arg3;
	}
}
