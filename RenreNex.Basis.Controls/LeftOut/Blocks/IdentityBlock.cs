using App.Expressions;
using BlockExpressions;
using BlockComputations;
using Core;
using Expressions;
using Operands;

namespace Blocks
{
	/// <summary>
	/// This is a class that represents the unit which denotes the identity block computation.
	/// </summary>
	public class IdentityBlock : ExpressionTranslator
	{
		/// <summary>
		/// This counter is separate from the other blocks, so "(identity-block-N)" names are
		/// numbered independently.
		/// </summary>
		private static long SourceIDToken = 1;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public IdentityBlock ()
		{
		}

		/// <summary>
		/// Copy the unit for the specified data domain.
		/// </summary>
		public override Operand Translate (EvalContext specs)
		{
			Space space = specs.GetSpace ();
			string name = "(identity-block-" + (SourceIDToken++) + ")";

			EvalContext proxy = new DerivedSpace (space, name).GetEntityPrototype ().Field ("(value)");
			specs.GetChildren ().Add (proxy);
			// Translate wraps the ForwardBuilder in a reference computation over the resolved
			// field.
			proxy.SetEntity (new ReferenceComputation (proxy.Resolve (), new ForwardBuilder ()));

			return new ExpressionWrapper (proxy);
		}

		/// <summary>
		/// Clone the unit for the specified data domain.
		/// </summary>
		public override Operand TranslateDirect (EvalContext specs)
		{
			Space space = specs.GetSpace ();
			string name = "(identity-block-" + (SourceIDToken++) + ")";

			EvalContext proxy = new DerivedSpace (space, name).GetEntityPrototype ().Field ("(value)");
			specs.GetChildren ().Add (proxy);
			// The direct path marks the field Direct before setting the ForwardBuilder as is, in
			// the same order as the generator and integ blocks.
			proxy.SetKind (ScalarKind.Direct);
			proxy.SetEntity (new ForwardBuilder ());

			return new ExpressionWrapper (proxy);
		}

		/// <summary>
		/// Return the string representation of the unit.
		/// </summary>
		public override string ToString ()
		{
			return "Block.identity";
		}
	}
}
