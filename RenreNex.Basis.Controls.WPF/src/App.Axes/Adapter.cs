using Presentation;

namespace App.Axes
{
	/// <summary>
	/// The layout of a node that holds a number of items, as many as its capacity.
	/// </summary>
	public abstract class Adapter : NodeLayout
	{
		private static int defaultCapacity;

		/// <summary>
		/// Gets or sets the node whose layout this is.
		/// </summary>
		public ResizableBase Owner { get; set; }

		/// <summary>
		/// Gets or sets the capacity the layouts of this kind report.
		/// </summary>
		protected static int DefaultCapacity
		{
			get { return defaultCapacity; }
			set { defaultCapacity = value; }
		}

		/// <summary>
		/// Returns how many items the node holds.
		/// </summary>
		public virtual int GetCapacity()
		{
			return DefaultCapacity;
		}
	}
}
