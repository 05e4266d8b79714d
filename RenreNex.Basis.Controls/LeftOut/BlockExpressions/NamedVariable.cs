using a;
using ExpressionSemantics;
using Blocks;
using Expressions;

namespace BlockExpressions
{
	/// <summary>
	/// Represents a variable that is defined by an identifier.
	/// </summary>
	public class NamedVariable : ExpressionTranslator
	{
		/// <summary>
		/// Each constructor sets exactly one of these two fields and leaves the other null.
		/// </summary>
		private readonly IdentifierExpression iHeadExpr;
		private readonly string iHeadName;

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedVariable"/> class.
		/// </summary>
		public NamedVariable(IdentifierExpression headExpr)
		{
			iHeadExpr = headExpr;
			iHeadName = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedVariable"/> class.
		/// </summary>
		public NamedVariable(string headName)
		{
			iHeadExpr = null;
			iHeadName = headName;
		}

		/// <summary>
		/// Returns the space in which the identifier is resolved.
		/// </summary>
		protected virtual Space Identity(Space space)
		{
			// Subclasses override this to resolve the identifier against a different space.
			return space;
		}

		/// <summary>
		/// Wraps the resolved variable and its value.
		/// </summary>
		protected virtual Operand Wrap(EvalContext variable, EvalContext value)
		{
			// Variables in a transaction space get a transact lookup; every other space gets a map
			// lookup.
			if (!(variable.GetSpace() is TransactionSpace)) {
				return new MapLookupBlock(value);
			}
			return new TransactLookupBlock(value);
		}

		/// <summary>
		/// Transforms itself into the computational expression of type `CE a`.
		/// </summary>
		public override Operand EvaluateLazy(EvalContext scope)
		{
			Space space = Identity(scope.GetSpace());
			// The identifier is always looked up from the root of the space returned by Identity,
			// never from a nested scope.
			EvalContext headExpr = iHeadExpr != null ? space.Root().ResolveIdentifier(iHeadExpr) : space.Root().ResolveIdentifier(iHeadName);
			// The lazy form binds and wraps the value assigned to the variable, while Evaluate
			// uses the variable's own context.
			EvalContext ivalueExpr = headExpr.ResolveAssigned();
			scope.Root().AddBinding(ivalueExpr);
			return Wrap(headExpr, ivalueExpr);
		}

		/// <summary>
		/// Transforms itself into the event computational expression of type `Event (CE a)`.
		/// </summary>
		public override Operand Evaluate(EvalContext scope)
		{
			Space space = Identity(scope.GetSpace());
			EvalContext headExpr = iHeadExpr != null ? space.Root().ResolveIdentifier(iHeadExpr) : space.Root().ResolveIdentifier(iHeadName);
			EvalContext ivalueExpr = headExpr;
			scope.Root().AddBinding(ivalueExpr);
			return Wrap(headExpr, ivalueExpr);
		}

		/// <summary>
		/// Gets the string representation.
		/// </summary>
		public override string ToString()
		{
			if (iHeadExpr != null) {
				return iHeadExpr.ToString();
			} else {
				return iHeadName;
			}
		}

		/// <summary>
		/// Returns true if this object is equal with another object.
		/// </summary>
		public override bool Equals(object obj)
		{
			NamedVariable vie = obj as NamedVariable;
			if (vie != null) {
				// Two variables are equal only when both the expression and the name match, so one
				// built from an expression never equals one built from a name.
				return iHeadExpr == vie.iHeadExpr && iHeadName == vie.iHeadName;
			} else {
				return base.Equals(obj);
			}
		}

		/// <summary>
		/// Gets a hash code.
		/// </summary>
		public override int GetHashCode()
		{
			// A null part adds 0, which keeps the hash in step with Equals for either constructor.
			return (iHeadExpr == null ? 0 : iHeadExpr.GetHashCode()) ^ (iHeadName == null ? 0 : iHeadName.GetHashCode());
		}
	}
}
