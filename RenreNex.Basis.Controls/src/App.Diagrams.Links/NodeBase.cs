namespace App.Diagrams.Links
{
	/// <summary>
	/// A node of a diagram: it evaluates its function when asked and hears of the changes of the
	/// elements it refers to.
	/// </summary>
	public abstract class NodeBase : global::Adapters.ValueSource
	{
		public NodeBase(string name) : base(name)
		{
		}

		public virtual void OnFunctionCalled(System.EventArgs e)
		{
		}

		/// <summary>
		/// Whether the node is off its diagram.
		/// </summary>
		protected virtual bool IsDetached()
		{
			return !IsAttached();
		}

		protected virtual void ReferencedElementReceivedNotification(App.Selection.EdgeKind kind)
		{
		}

		protected virtual void ReferencedElementReceivedNotificationToDelegate(App.Selection.EdgeKind kind)
		{
		}
	}
}
