using Collections;

namespace App.Diagrams.Links
{
	/// <summary>
	/// A node computed from the model it is connected to; its accessor reaches the page the node
	/// is on.
	/// </summary>
	public abstract class ComputedNode : NodeBase
	{
		private object model;

		protected ComputedNode(string name) : base(name)
		{
		}

		/// <summary>
		/// Connects the node to a model; a node connected to another is disconnected first.
		/// </summary>
		public void Connect(object value)
		{
			if (model != null)
			{
				Disconnect();
			}
			model = value;
			OnConnect(new ModelChangedArgs(value));
		}

		public void Disconnect()
		{
			if (model != null)
			{
				object old = model;
				model = null;
				OnDisconnect(new ModelChangedArgs(old));
			}
		}

		protected virtual void OnConnect(ModelChangedArgs e)
		{
		}

		protected virtual void OnDisconnect(ModelChangedArgs e)
		{
		}

		/// <summary>
		/// The accessor of the node's page, or null off a page.
		/// </summary>
		protected ConnectionAccessor GetAccessor()
		{
			DiagramList page = GetPage();
			if (page == null)
			{
				return null;
			}
			ConnectionAccessor accessor = new ConnectionAccessor();
			accessor.Item = page;
			return accessor;
		}
	}
}
