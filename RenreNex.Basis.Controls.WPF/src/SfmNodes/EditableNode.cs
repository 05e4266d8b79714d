using System;
using App.Tree;
using Presentation;

namespace SfmNodes
{
	/// <summary>
	/// A resizable node of a stock-and-flow diagram that edits the boundary nodes pressed on it:
	/// a node released on it is dropped into it. It ends its editing when its host is
	/// deactivated or the selection moves elsewhere.
	/// </summary>
	public abstract class EditableNode : ResizableNode
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected EditableNode(string id) : base(id)
		{
		}

		/// <summary>
		/// Returns the text of the node's error; null while it has none.
		/// </summary>
		protected virtual string GetErrorText()
		{
			return null;
		}

		/// <summary>
		/// Returns whether the node may be dropped into this one: it is at the top and lies
		/// within this node's bounds.
		/// </summary>
		protected virtual bool IsNodeDropPossible(BoundaryNode node)
		{
			return node != null && node != (object)this && node.GetParent() == null
				&& GetBounds().Contains(node.GetBounds());
		}

		/// <summary>
		/// Returns whether the node may slide within this one: it is already in it.
		/// </summary>
		protected virtual bool IsNodeSlidePossible(BoundaryNode node)
		{
			return node != null && node.GetParent() == this;
		}

		/// <summary>
		/// Returns whether the node is released with the selected group of another node.
		/// </summary>
		protected virtual bool IsNodeGroupReleasePossible(BoundaryNode node)
		{
			return node != null && node.Selected && node.GetParent() != null && node.GetParent() != this;
		}

		/// <summary>
		/// Puts the node into this one; nothing for null.
		/// </summary>
		protected virtual void DropNode(BoundaryNode node)
		{
			if (node != null)
			{
				node.SetParent(this);
				RefreshState();
			}
		}

		/// <summary>
		/// Draws the node again when its host is activated.
		/// </summary>
		protected virtual void OnActivated(object sender, EventArgs e)
		{
			RefreshState();
		}

		/// <summary>
		/// Ends the editing of the node when its host is deactivated.
		/// </summary>
		protected virtual void OnDeactivated(object sender, EventArgs e)
		{
			Deactivate(e);
		}

		/// <summary>
		/// Ends the editing of the node when the selection moves elsewhere; one request is
		/// handled once.
		/// </summary>
		protected virtual void SyncSelection(NodeSynchronizer synchronizer)
		{
			if (!synchronizer.IsHandled())
			{
				Deactivate(EventArgs.Empty);
				synchronizer.SetHandled(true);
			}
		}
	}
}
