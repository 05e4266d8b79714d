namespace ExpressionSemantics
{
	/// <summary>
	/// The instance index of a space: the items of an indexed unit that its units are computed for.
	/// </summary>
	public abstract class SpaceIndex
	{
		/// <summary>
		/// Whether a unit with this index can be read from a space with the specified index.
		/// </summary>
		public abstract bool IsCompatibleWith (SpaceIndex other);
	}
}
