using App.Expressions;
using BlockExpressions;
using BlockComputations;
using Core;
using Expressions;
using Operands;

namespace Blocks
{
	/// <summary>
	/// This is a class that represents the unit which denotes the finite(value) computation.
	/// </summary>
	public class FiniteBlock : ExpressionTranslator
	{
		/// <summary>
		/// Shared by all instances and never reset, so samples get distinct names "(finite-1)",
		/// "(finite-2)", and so on, for the life of the process.
		/// </summary>
		private static long SourceIDToken = 1;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public FiniteBlock (ExpressionNode value)
		{
			this.Value = value;
		}

		/// <summary>
		/// Translate, TranslateDirect and both static factories all end here, so there is no
		/// separate direct variant.
		/// </summary>
		private static Operand Sample (EvalContext unit, ExpressionNode value)
		{
			Space space = unit.GetSpace ();
			string name = "(finite-" + (SourceIDToken++) + ")";

			// Each sample gets its own derived space, and the value lives in its "(value)" field.
			EvalContext proxy = new DerivedSpace (space, name).GetEntityPrototype ().Field ("(value)");
			unit.GetChildren ().Add (proxy);
			// The field is registered as a child before its entity is set.
			proxy.SetEntity (new ReferenceComputation (proxy.Resolve (), value));

			return new ExpressionWrapper (proxy);
		}

		/// <summary>
		/// Copy the unit for the specified data domain.
		/// </summary>
		public override Operand Translate (EvalContext specs)
		{
			return Sample (specs, Value);
		}

		/// <summary>
		/// Clone the unit for the specified data domain.
		/// </summary>
		public override Operand TranslateDirect (EvalContext specs)
		{
			return Sample (specs, Value);
		}
			
		/// <summary>
		/// Sample the value.
		/// </summary>
		public static Operand Create (EvalContext unit, ExpressionNode value)
		{
			return Sample (unit, value);
		}

		/// <summary>
		/// Sample the value.
		/// </summary>
		public static Operand CreateNew (EvalContext unit, ExpressionNode value)
		{
			return Sample (unit, value);
		}

		/// <summary>
		/// Return the string representation of the unit.
		/// </summary>
		public override string ToString()
		{
			return "finite (" + Value + ")";
		}

		/// <summary>
		/// The sampled value.
		/// </summary>
		private ExpressionNode Value;
	}
}
