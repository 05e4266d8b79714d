using App.Queueing;
using Core;
using Expressions;
using Operands;

namespace Blocks
{
	/// <summary>
	/// This is a class that represents the unit which forwards the computation.
	/// </summary>
	public abstract partial class ForwardingBlock : ExpressionTranslator
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected ForwardingBlock ()
		{
		}

		/// <summary>
		/// Copy the unit for the specified data domain.
		/// </summary>
		public override Operand Translate (EvalContext specs)
		{
			// Both paths pass the GetTarget result to ForwardingHelper. They differ only in which
			// helper method is called.
			return ForwardingHelper.Translate (specs, GetTarget ());
		}

		/// <summary>
		/// Clone the unit for the specified data domain.
		/// </summary>
		public override Operand TranslateDirect (EvalContext specs)
		{
			return ForwardingHelper.TranslateDirect (specs, GetTarget ());
		}
	}
}
