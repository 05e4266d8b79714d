using System;

namespace App.Tree
{
	/// <summary>
	/// Holds the content of a tree host and the item that shows it. Setting the content asks the
	/// host to clear its root, then to add the new item, and tells that the content and the
	/// selection changed. A request passed on to several views is handled once.
	/// </summary>
	public class NodeSynchronizer : Bindings.ITreeContentHolder
	{
		private App.Panels.TreeHostContent content;
		private TreeItem currentView;
		private bool handled;
		private EventHandler clearRequested;
		private EventHandler addRequested;
		private EventHandler contentChanged;
		private EventHandler selectionChanged;

		/// <summary>
		/// Adds a handler of the request to clear the host.
		/// </summary>
		public void C(EventHandler handler)
		{
			clearRequested += handler;
		}

		/// <summary>
		/// Adds a handler of the request to add the current view to the host.
		/// </summary>
		public void D(EventHandler handler)
		{
			addRequested += handler;
		}

		/// <summary>
		/// Adds a handler of the content changes.
		/// </summary>
		public void B(EventHandler handler)
		{
			contentChanged += handler;
		}

		void Bindings.ITreeContentHolder.A(EventHandler handler)
		{
			selectionChanged += handler;
		}

		App.Panels.TreeHostContent Bindings.ITreeContentHolder.A()
		{
			return content;
		}

		void Bindings.ITreeContentHolder.A(App.Panels.TreeHostContent value)
		{
			if (object.ReferenceEquals(content, value))
			{
				return;
			}
			if (clearRequested != null)
			{
				clearRequested(this, EventArgs.Empty);
			}
			content = value;
			currentView = value == null ? null : value.CreateView();
			if (addRequested != null)
			{
				addRequested(this, EventArgs.Empty);
			}
			if (contentChanged != null)
			{
				contentChanged(this, EventArgs.Empty);
			}
			if (selectionChanged != null)
			{
				selectionChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns the item that shows the content, or null without content.
		/// </summary>
		public TreeItem GetCurrentView()
		{
			return currentView;
		}

		/// <summary>
		/// Returns whether a view has already handled this request.
		/// </summary>
		public bool IsHandled()
		{
			return handled;
		}

		public void SetHandled(bool value)
		{
			handled = value;
		}
	}
}
