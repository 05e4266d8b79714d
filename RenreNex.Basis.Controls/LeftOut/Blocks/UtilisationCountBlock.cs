using Core;
using Expressions;
using Operands;
using Units;

namespace Blocks
{
	/// <summary>
	/// The unit denotes the Facility.utilisationCount computation.
	/// </summary>
	public class UtilisationCountBlock : ExpressionTranslator
	{
    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public UtilisationCountBlock (Operand arg)
		{
			Arg = arg;
		}

		/// <summary>
		/// Copy the unit for the specified data domain.
		/// </summary>
		public override Operand Translate (EvalContext specs)
		{
			// Only the space of the context decides the path: transact spaces get the stream form,
			// block spaces get an error, and any other space evaluates a counter directly.
			if (specs.GetSpace ().IsTransactSpace ()) {
				return new UnitFacilityUtilisationCountStream (Arg).Translate (specs);
			} else if (specs.GetSpace ().IsBlockSpace ()) {
				// The error is returned as the operand, not thrown, so the caller gets it in place
				// of a translated value.
				return new ComputationException ("The Facility.utilisationCount function cannot be nested within block computation");
			} else {
				return new UtilisationCounter (Arg).Translate (specs);
			}
		}

		/// <summary>
		/// Clone the unit for the specified data domain.
		/// </summary>
		public override Operand TranslateDirect (EvalContext specs)
		{
			if (specs.GetSpace ().IsTransactSpace ()) {
				return new UnitFacilityUtilisationCountStream (Arg).TranslateDirect (specs);
			} else if (specs.GetSpace ().IsBlockSpace ()) {
				return new ComputationException ("The Facility.utilisationCount function cannot be nested within block computation");
			} else {
				// The direct path uses the tracked evaluation, where Translate uses plain
				// Evaluate.
				return new UtilisationCounter (Arg).TranslateDirect (specs);
			}
		}

		/// <summary>
		/// Return the string representation of the unit.
		/// </summary>
		public override string ToString ()
		{
			return "Facility.utilisationCount(" + Arg + ")";
		}

		/// <summary>
		/// The facility argument.
		/// </summary>
		private Operand Arg;
	}
}
