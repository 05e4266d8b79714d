using App.Selection;

namespace Modifications
{
	/// <summary>
	/// A kind of layer that a diagram element is built of: the ports, names, values and arrows
	/// that descriptors list. A layer type is a shared singleton and carries no node of its own.
	/// </summary>
	public abstract class LayerType : IContainer
	{
		private readonly string title;

		protected LayerType(string title)
		{
			this.title = title;
		}

		/// <summary>
		/// The name shown for the layer type.
		/// </summary>
		public string Title
		{
			get
			{
				return title;
			}
		}

		/// <summary>
		/// Layer types hold no node; a node of the layer is made by the element that owns it.
		/// </summary>
		public virtual IProjectNode GetNode()
		{
			return null;
		}

		public override string ToString()
		{
			return title;
		}
	}
}
