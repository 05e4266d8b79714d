namespace ExpressionSemantics
{
	/// <summary>
	/// The space where an expression is translated: the model itself, a transact space inside a
	/// block, or a space nested in a block computation.
	/// </summary>
	public abstract class Space
	{
		/// <summary>
		/// Whether expressions here are computed for each transact of a block.
		/// </summary>
		public abstract bool IsTransactSpace { get; }

		/// <summary>
		/// Whether this space is nested within a block computation of a transact space.
		/// </summary>
		public abstract bool IsNestedTransactSubSpace ();

		/// <summary>
		/// The instance index of the space, or null when its units are not indexed.
		/// </summary>
		public abstract SpaceIndex GetIndex ();
	}
}
