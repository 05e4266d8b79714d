namespace Collections
{
	/// <summary>
	/// An axis added to or removed from a list of axes, at its index.
	/// </summary>
	public class SeriesEventArgs : SelectionArgs
	{
		private readonly IShapeProperties axis;
		private readonly int index;

		public SeriesEventArgs(IShapeProperties axis, int index)
		{
			this.axis = axis;
			this.index = index;
		}

		public IShapeProperties Axis
		{
			get { return axis; }
		}

		public int Index
		{
			get { return index; }
		}
	}

	/// <summary>
	/// An axis moved in a list of axes, from one index to another.
	/// </summary>
	public class SeriesMovedEventArgs : ConnectionArgs
	{
		private readonly IShapeProperties axis;
		private readonly int oldIndex;
		private readonly int newIndex;

		public SeriesMovedEventArgs(IShapeProperties axis, int oldIndex, int newIndex)
		{
			this.axis = axis;
			this.oldIndex = oldIndex;
			this.newIndex = newIndex;
		}

		public IShapeProperties Axis
		{
			get { return axis; }
		}

		public int OldIndex
		{
			get { return oldIndex; }
		}

		public int NewIndex
		{
			get { return newIndex; }
		}
	}
}
