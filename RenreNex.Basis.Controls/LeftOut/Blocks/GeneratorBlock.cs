using System;

using App.Expressions;
using BlockComputations;
using Core;
using Expressions;
using Operands;

namespace Blocks
{
	/// <summary>
	/// This is a class that represents the unit which denotes the generator block computation.
	/// </summary>
	public abstract partial class GeneratorBlock : ExpressionTranslator
	{
		private static long SourceIDToken = 1;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected GeneratorBlock ()
		{
		}

		/// <summary>
		/// Copy the unit for the specified data domain.
		/// </summary>
		public override Operand Translate (EvalContext specs)
		{
			// Only a block space is accepted. Any other space, including a null one, ends in
			// InvalidOperationException.
			BlockSpace space = specs.GetSpace () as BlockSpace;
			if (space != null) {
				var prototype = space.GetEntityPrototype ();
				string name = "(generator-block-" + (SourceIDToken++) + ")";

				// The field is named by the counter and sits directly on the block's prototype, so
				// the name must be unique within that prototype.
				EvalContext proxy = prototype.Field (name);
				specs.GetChildren ().Add (proxy);
				// Translate wraps the generator in a reference computation over the resolved
				// field. TranslateDirect instead marks the field Direct and sets the generator
				// itself.
				proxy.SetEntity (new ReferenceComputation (proxy.Resolve (), new GeneratorComputation (CreateGenerator ())));

				return new ExpressionWrapper (proxy);
			}
			throw new InvalidOperationException ();
		}

		/// <summary>
		/// Clone the unit for the specified data domain.
		/// </summary>
		public override Operand TranslateDirect (EvalContext specs)
		{
			BlockSpace space = specs.GetSpace () as BlockSpace;
			if (space != null) {
				var prototype = space.GetEntityPrototype ();
				string name = "(generator-block-" + (SourceIDToken++) + ")";

				EvalContext proxy = prototype.Field (name);
				specs.GetChildren ().Add (proxy);
				proxy.SetKind (ScalarKind.Direct);
				proxy.SetEntity (CreateGenerator ());

				return new ExpressionWrapper (proxy);
			}
			throw new InvalidOperationException ();
		}
	}
}
