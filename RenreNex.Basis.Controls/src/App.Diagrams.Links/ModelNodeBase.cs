namespace App.Diagrams.Links
{
	/// <summary>
	/// A node that shows an element of the model, with a view of its own.
	/// </summary>
	public abstract class ModelNodeBase : NodeBase
	{
		private object model;
		private ViewHandle view;

		protected ModelNodeBase(string name) : base(name)
		{
		}

		/// <summary>
		/// The element of the model the node shows, or null.
		/// </summary>
		public object bX()
		{
			return model;
		}

		/// <summary>
		/// The view of the node; made on first use.
		/// </summary>
		public ViewHandle GetView()
		{
			if (view == null)
			{
				view = CreateHandle();
			}
			return view;
		}

		protected abstract ViewHandle CreateHandle();
	}
}
