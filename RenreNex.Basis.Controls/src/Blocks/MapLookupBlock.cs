using System;
using System.CodeDom;

using ExpressionSemantics;
using CodeExpressions;
using ExpressionTree;
using Core;
using Expressions;

namespace Blocks
{
	/// <summary>
	/// The unit refers to a variable of the system of equations.
	/// </summary>
	public class MapLookupBlock : ComputedExpression
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public MapLookupBlock (EvalContext variable)
		{
			Variable = variable;
		}

		/// <summary>
		/// Gets the result dimensionality.
		/// </summary>
		public override TypeRef ResultKind ()
		{
			return Variable.GetTypeRef ();
		}

		/// <summary>
		/// Gets the arguments dimensionality.
		/// </summary>
		public override TypeRef RequireKind ()
		{
			return Variable.GetTypeRef ();
		}

		/// <summary>
		/// Copy the unit for the specified data domain.
		/// </summary>
		public override Operand Translate (EvalContext specs)
		{
			// A lookup across systems is rejected with ArgumentException before any child is
			// registered.
			if (!object.ReferenceEquals (specs.GetSystem (), Variable.GetSystem ()))
				throw new ArgumentException ("The system of equations must be the same");

			// Same owner: the variable is referenced in place after its index is checked. A
			// variable with a null index skips the check.
			if (object.ReferenceEquals (specs.GetOwner (), Variable.GetOwner ())) {
				if (Variable.GetSpace ().GetIndex () != null && !Variable.GetSpace ().GetIndex ().IsCompatibleWith (specs.GetSpace ().GetIndex ()))
					throw new ArgumentException ("The instance index is invalid");

				// The resolved context is registered. A new lookup is returned only when
				// resolution yields a different context; otherwise this instance is reused.
				EvalContext resolved = Variable.Resolve ();
				specs.GetChildren ().Add (resolved);

				if (!object.ReferenceEquals (resolved, Variable))
					return new MapLookupBlock (resolved);

				return this;
			}

			// Different owner: the variable is found in the target owner through its origin's
			// selector, and the resolved result is registered and referenced.
			EvalContext other = Variable.GetOrigin ().GetSelector ().SelectIn (specs.GetOwner ());
			specs.GetChildren ().Add (other.Resolve ());
			return new MapLookupBlock (other.Resolve ());
		}

		/// <summary>
		/// Clone the unit for the specified data domain.
		/// </summary>
		public override Operand TranslateDirect (EvalContext specs)
		{
			if (!object.ReferenceEquals (specs.GetSystem (), Variable.GetSystem ()))
				throw new ArgumentException ("The system of equations must be the same");

			if (object.ReferenceEquals (specs.GetOwner (), Variable.GetOwner ())) {
				if (Variable.GetSpace ().GetIndex () != null && !Variable.GetSpace ().GetIndex ().IsCompatibleWith (specs.GetSpace ().GetIndex ()))
					throw new ArgumentException ("The instance index is invalid");

				// The direct path registers the variable unresolved and keeps this instance.
				specs.GetChildren ().Add (Variable);
				return this;
			}

			// Indexed variables go through the origin's selector and are resolved. Others go
			// through their own selector and are used unresolved.
			if (Variable.IsIndexed ()) {
				EvalContext other = Variable.GetOrigin ().GetSelector ().SelectIn (specs.GetOwner ());
				specs.GetChildren ().Add (other.Resolve ());
				return new MapLookupBlock (other.Resolve ());
			}

			EvalContext selected = Variable.GetSelector ().SelectIn (specs.GetOwner ());
			specs.GetChildren ().Add (selected);
			return new MapLookupBlock (selected);
		}

		/// <summary>
		/// Generate the expression for the specified life cycle monad.
		/// </summary>
		public override string ToScript (string monad)
		{
			// For monad "m" and key k this yields "m.get_Map().eval().get_Item(k)".
			return string.Format ("{0}.get_Map().eval().get_Item({1})", monad, Variable.GetKey ());
		}

		/// <summary>
		/// Return the constant double value if any.
		/// </summary>
		public override double? GetDoubleValue ()
		{
			// Constant values and code come from the variable's own expression, so a lookup of a
			// constant variable folds to that constant.
			return Variable.GetExpression ().GetDoubleValue ();
		}

		/// <summary>
		/// Return the constant integer value if any.
		/// </summary>
		public override int? GetIntValue ()
		{
			return Variable.GetExpression ().GetIntValue ();
		}

		/// <summary>
		/// Return a code expression to invoke the entity.
		/// </summary>
		/// <returns>The expression.</returns>
		public override ValueExpression CreateCodeExpression ()
		{
			return Variable.GetExpression ().CreateExpression ();
		}

		/// <summary>
		/// Return a code expression to invoke the entity with the specified arguments.
		/// </summary>
		/// <returns>The expression.</returns>
		public override ValueExpression CreateCodeExpression (CodeExpression[] args)
		{
			return Variable.GetExpression ().CreateExpression (args);
		}

		/// <summary>
		/// Return the string representation of the unit.
		/// </summary>
		public override string ToString ()
		{
			return Variable.GetDisplayName ();
		}

		/// <summary>
		/// The referred variable.
		/// </summary>
		private EvalContext Variable;
	}
}
