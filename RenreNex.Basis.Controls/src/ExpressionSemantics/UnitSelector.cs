namespace ExpressionSemantics
{
	/// <summary>
	/// Finds the unit that stands for a given unit within another owner.
	/// </summary>
	public abstract class UnitSelector
	{
		/// <summary>
		/// The unit within the specified owner.
		/// </summary>
		public abstract EvalContext SelectIn (object owner);
	}
}
