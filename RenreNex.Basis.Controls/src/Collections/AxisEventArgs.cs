using System;

namespace Collections
{
	/// <summary>
	/// The axis whose state, range or scale changed.
	/// </summary>
	public class AxisEventArgs : EventArgs
	{
		private readonly IShapeProperties axis;

		public AxisEventArgs(IShapeProperties axis)
		{
			this.axis = axis;
		}

		public IShapeProperties Axis
		{
			get { return axis; }
		}
	}
}
