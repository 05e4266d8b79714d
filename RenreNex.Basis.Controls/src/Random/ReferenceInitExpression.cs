using App.Blocks;
using App.Facility;
using CodeDomAdapters;
using ModelGraph;
using Expressions;

namespace Random
{
	/// <summary>
	/// Represents the initial value of a reference computation.
	/// </summary>
	public class ReferenceInitExpression : InitBaseExpression
	{
		/// <summary>
		/// Create a new computation value.
		/// </summary>
		public ReferenceInitExpression (Expression m) : base(m)
		{
		}

		/// <summary>
		/// Create a new computation value.
		/// </summary>
		public ReferenceInitExpression (DataUnit e, Expression m) : base(e, m)
		{
		}

		/// <summary>
		/// Binds the computation to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit e)
		{
			// Append rebinds with Derivative and Prepend with Gradient; both keep the single
			// argument.
			Expression m1 = _data.Derivative (e);
			return new ReferenceInitExpression (e, m1);
		}

		/// <summary>
		/// Evaluate an expression returning a new expression.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit e)
		{
			Expression m1 = _data.Gradient (e);
			return new ReferenceInitExpression (e, m1);
		}

		/// <summary>
		/// Translate the computation value to a script.
		/// </summary>
		public override string Translate (string expr)
		{
			// Bind rather than Map is used because the callback returns a further computation
			// wrapped by Return.
			return string.Format(
				"simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.ReferenceComputationInitialValue (r));\n}})",
				_data.Describe (expr));
		}

		/// <summary>
		/// Convert the value to computation.
		/// </summary>
		public override Expression GetStatements ()
		{
			// The reference computation is always wrapped in InitWrapper, whatever the unit.
			return new InitWrapper (new RefInitComputation (_data));
		}
		
		/// <summary>
		/// Returns a string that represents the computation.
		/// </summary>
		public override string ToString ()
		{
			return "init(ref(" + _data?.ToString () + "))";
		}
	}
}
