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

		/// <summary>
		/// Asks the node to evaluate its function.
		/// </summary>
		public void CallFunction()
		{
			OnFunctionCalled(System.EventArgs.Empty);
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

		/// <summary>
		/// Tells the node that an element it refers to changed; a node not yet confirmed on its
		/// page hands the notification on to its delegate.
		/// </summary>
		public void NotifyReferencedElement(App.Selection.EdgeKind kind, bool delegated)
		{
			if (delegated)
			{
				ReferencedElementReceivedNotificationToDelegate(kind);
			}
			else
			{
				ReferencedElementReceivedNotification(kind);
			}
		}

		protected virtual void ReferencedElementReceivedNotification(App.Selection.EdgeKind kind)
		{
		}

		protected virtual void ReferencedElementReceivedNotificationToDelegate(App.Selection.EdgeKind kind)
		{
		}
	}
}
