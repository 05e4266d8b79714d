namespace ExpressionSemantics
{
	/// <summary>
	/// The unit of the model for which an expression is translated.
	/// </summary>
	public abstract class EvalContext
	{
		/// <summary>
		/// The space of the unit.
		/// </summary>
		public abstract Space GetSpace ();

		public Space CurrentSpace ()
		{
			return GetSpace ();
		}

		public Space Space {
			get { return GetSpace (); }
		}

		/// <summary>
		/// The system of equations that the unit belongs to; units of one model share it.
		/// </summary>
		public abstract object GetSystem ();

		/// <summary>
		/// The owner of the unit: the model, or the block whose transacts it is computed for.
		/// </summary>
		public abstract object GetOwner ();

		/// <summary>
		/// The unit whose value this unit stands for: itself, or the unit it is bound to.
		/// </summary>
		public abstract EvalContext Resolve ();

		/// <summary>
		/// The units that this unit depends on.
		/// </summary>
		public abstract System.Collections.Generic.IList<EvalContext> GetChildren ();

		/// <summary>
		/// The type of the unit's value.
		/// </summary>
		public abstract TypeRef GetTypeRef ();

		/// <summary>
		/// The key under which the unit's value is kept in the evaluated map of the script.
		/// </summary>
		public abstract object GetKey ();

		/// <summary>
		/// The node that computes the unit's value.
		/// </summary>
		public abstract ExpressionTree.ExpressionNode GetExpression ();

		/// <summary>
		/// The name of the unit as the model shows it.
		/// </summary>
		public abstract string GetDisplayName ();

		/// <summary>
		/// Whether the unit is one item of an indexed unit.
		/// </summary>
		public abstract bool IsIndexed ();

		/// <summary>
		/// The indexed unit that this item comes from.
		/// </summary>
		public abstract EvalContext GetOrigin ();

		/// <summary>
		/// How the same unit is found in another owner.
		/// </summary>
		public abstract UnitSelector GetSelector ();
	}
}
