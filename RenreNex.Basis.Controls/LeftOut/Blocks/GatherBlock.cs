using App.Expressions;
using BlockExpressions;
using BlockComputations;
using Core;
using Expressions;
using Operands;

namespace Blocks
{
	/// <summary>
	/// This is a class that represents the unit which denotes the gathering block computation.
	/// </summary>
	public class GatherBlock : ExpressionTranslator
	{
		/// <summary>
		/// This counter is separate from the other blocks, so "(gather-block-N)" names are numbered
		/// independently.
		/// </summary>
		private static long SourceIDToken = 1;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public GatherBlock (Operand arg)
		{
			Arg = arg;
		}

		/// <summary>
		/// Copy the unit for the specified data domain.
		/// </summary>
		public override Operand Translate (EvalContext specs)
		{
			// Translate ignores Arg and yields a new identity block. Only TranslateDirect builds
			// the gather computation.
			return new IdentityBlock ().Translate (specs);
		}

		/// <summary>
		/// Clone the unit for the specified data domain.
		/// </summary>
		public override Operand TranslateDirect (EvalContext specs)
		{
			Space space = specs.GetSpace ();
			string name = "(gather-block-" + (SourceIDToken++) + ")";

			// A ProxySpace is used here, where the finite and identity blocks use DerivedSpace.
			EvalContext proxy = new ProxySpace (space, name).GetEntityPrototype ().Field ("(value)");
			specs.GetChildren ().Add (proxy);
			proxy.SetEntity (new GatherComputation (Arg));

			return new ExpressionWrapper (proxy);
		}

		/// <summary>
		/// Return the string representation of the unit.
		/// </summary>
		public override string ToString()
		{
			return "Block.gather(" + Arg + ")";
		}

		/// <summary>
		/// The gathered computation.
		/// </summary>
		private Operand Arg;
	}
}
