/*
 * Keeps a view in step with the node tree of a ServiceHost, and reports every change through
 * abstract callbacks that subclasses implement. Setting Source tears down the tree of the old host
 * and builds up the tree of the new one. While a host is set, its Starting and Started events are
 * hooked. Starting reports the whole tree as removed and unhooks the per-node events; Started
 * replays the whole tree as added and hooks them again. Between those two points, each per-node
 * host event goes straight to one abstract callback. The four public events keep their subscribers
 * in delegate fields that are changed by compare-and-swap loops.
 */
namespace Commands
{
	using System;
	using System.Collections;
	using System.Threading;

	using App.Contexts;

	using Core;

	using Hosting;

	/// <summary>
	/// Tree view base: mirrors a host's active node tree by turning host events into the abstract
	/// add, remove, move and reindex callbacks.
	/// </summary>
	public abstract class TreeBase
	{
		/// <summary>
		/// Host currently mirrored; null means nothing is hooked. Only the Source setter changes
		/// it, with the teardown and the rebuild around the change.
		/// </summary>
		private ServiceHost source;

		private EventHandler sourceChanging;

		private EventHandler sourceChanged;

		private EventHandler reloading;

		private EventHandler reloaded;

		/// <summary>
		/// Shared empty result that GetReversedChildren returns for every leaf. It is created the
		/// first time it is needed and reused afterwards.
		/// </summary>
		private static ICollection emptyNodes;

		protected abstract void OnIndexRangeChanged(TreeNode node, int start, int end);

		protected abstract void OnNodeMoving(TreeNode node, VersionedName from, VersionedName to);

		protected abstract void OnNodeAdding(TreeNode node);

		protected abstract void OnNodesAdding(TreeNode node, ICollection nodes);

		protected abstract void OnNodeRemoved(TreeNode node);

		protected abstract void OnNodesRemoved(TreeNode node, ICollection nodes);

		protected abstract void OnNodeAdded(TreeNode node);

		protected abstract void OnNodesAdded(TreeNode node, ICollection nodes);

		protected abstract void OnNodeRemoving(TreeNode node);

		protected abstract void OnNodesRemoving(TreeNode node, ICollection nodes);

		public ServiceHost Source()
		{
			return source;
		}

		public void Source(ServiceHost value)
		{
			// Notices are sent only when the host really changes. The old host is torn down before
			// the switch and the new one built after it.
			if (source != value)
			{
				// A null on either side skips that half of the work, so setting null only tears
				// down and replacing null only builds.
				OnSourceChanging(EventArgs.Empty);
				source = value;
				OnSourceChanged(EventArgs.Empty);
			}
		}

		public void AddSourceChangingHandler(EventHandler value)
		{
			// Lock-free add: retries until no other thread has replaced the delegate between the
			// read and the swap.
			EventHandler handler = sourceChanging;
			EventHandler previous;
			EventHandler updated;
			do
			{
				previous = handler;
				updated = (EventHandler)Delegate.Combine(previous, value);
				handler = Interlocked.CompareExchange(ref sourceChanging, updated, previous);
			}
			while (handler != previous);
		}

		/// <summary>
		/// Same retry loop as the add. Delegate.Remove drops the last matching invocation, and
		/// returns the list unchanged if value was never added.
		/// </summary>
		public void RemoveSourceChangingHandler(EventHandler value)
		{
			EventHandler handler = sourceChanging;
			EventHandler previous;
			EventHandler updated;
			do
			{
				previous = handler;
				updated = (EventHandler)Delegate.Remove(previous, value);
				handler = Interlocked.CompareExchange(ref sourceChanging, updated, previous);
			}
			while (handler != previous);
		}

		public void AddSourceChangedHandler(EventHandler value)
		{
			EventHandler handler = sourceChanged;
			EventHandler previous;
			EventHandler updated;
			do
			{
				previous = handler;
				updated = (EventHandler)Delegate.Combine(previous, value);
				handler = Interlocked.CompareExchange(ref sourceChanged, updated, previous);
			}
			while (handler != previous);
		}

		public void RemoveSourceChangedHandler(EventHandler value)
		{
			EventHandler handler = sourceChanged;
			EventHandler previous;
			EventHandler updated;
			do
			{
				previous = handler;
				updated = (EventHandler)Delegate.Remove(previous, value);
				handler = Interlocked.CompareExchange(ref sourceChanged, updated, previous);
			}
			while (handler != previous);
		}

		protected virtual void OnSourceChanging(EventArgs e)
		{
			if (source != null)
			{
				// The old tree is removed before unhooking, so the view sees a full teardown.
				OnHostStarting(this, e);
				// These are unhooked only after the teardown has run, so a later restart of the
				// old host no longer reaches this view.
				source.RemoveStarting(OnHostStarting);
				source.RemoveStarted(OnHostStarted);
			}
			if (sourceChanging != null)
			{
				sourceChanging(this, e);
			}
		}

		protected virtual void OnSourceChanged(EventArgs e)
		{
			if (source != null)
			{
				// Starting and Started are hooked first. OnHostStarted is then called directly to
				// replay the current tree, as if the host had just started.
				source.AddStarting(OnHostStarting);
				source.AddStarted(OnHostStarted);
				OnHostStarted(this, e);
			}
			if (sourceChanged != null)
			{
				sourceChanged(this, e);
			}
		}

		/// <summary>
		/// Runs both as the host's Starting handler and directly from OnSourceChanging, and source
		/// is non-null on both paths. Reloading is raised even when the host has no active options
		/// and nothing is removed.
		/// </summary>
		private void OnHostStarting(object sender, EventArgs e)
		{
			OnReloading(e);
			// The handlers are unhooked before the tree is removed, so the removal is not reported
			// twice.
			if (source.GetActiveOptions() != null)
			{
				source.RemoveUpdating(new ValidationHandler(OnHostUpdating));
				source.RemoveLoaded(new ErrorHandler(OnHostLoaded));
				source.RemoveOpening(new ZoomHandler(OnHostOpening));
				source.RemoveOpened(new ZoomHandler(OnHostOpened));
				source.RemoveClosing(new ZoomHandler(OnHostClosing));
				source.RemoveClosed(new ZoomHandler(OnHostClosed));
				source.RemoveSending(new DropHandler(OnHostSending));
				source.RemoveSent(new DropHandler(OnHostSent));
				source.RemoveReceiving(new DropHandler(OnHostReceiving));
				source.RemoveReceived(new DropHandler(OnHostReceived));
				RemoveTree(TreeNode.GetNode(source, source.GetActiveOptions()));
			}
		}

		/// <summary>
		/// Reloaded is raised whether or not a tree was replayed. When there are no active options,
		/// no per-node handlers are hooked.
		/// </summary>
		private void OnHostStarted(object sender, EventArgs e)
		{
			if (source.GetActiveOptions() != null)
			{
				// The existing tree is replayed before the live handlers are hooked, so nothing is
				// reported twice.
				AddTree(TreeNode.GetNode(source, source.GetActiveOptions()));
				source.AddUpdating(new ValidationHandler(OnHostUpdating));
				source.AddLoaded(new ErrorHandler(OnHostLoaded));
				source.AddOpening(new ZoomHandler(OnHostOpening));
				source.AddOpened(new ZoomHandler(OnHostOpened));
				source.AddClosing(new ZoomHandler(OnHostClosing));
				source.AddClosed(new ZoomHandler(OnHostClosed));
				source.AddSending(new DropHandler(OnHostSending));
				source.AddSent(new DropHandler(OnHostSent));
				source.AddReceiving(new DropHandler(OnHostReceiving));
				source.AddReceived(new DropHandler(OnHostReceived));
			}
			OnReloaded(e);
		}

		public void AddReloadingHandler(EventHandler value)
		{
			EventHandler handler = reloading;
			EventHandler previous;
			EventHandler updated;
			do
			{
				previous = handler;
				updated = (EventHandler)Delegate.Combine(previous, value);
				handler = Interlocked.CompareExchange(ref reloading, updated, previous);
			}
			while (handler != previous);
		}

		public void RemoveReloadingHandler(EventHandler value)
		{
			EventHandler handler = reloading;
			EventHandler previous;
			EventHandler updated;
			do
			{
				previous = handler;
				updated = (EventHandler)Delegate.Remove(previous, value);
				handler = Interlocked.CompareExchange(ref reloading, updated, previous);
			}
			while (handler != previous);
		}

		public void AddReloadedHandler(EventHandler value)
		{
			EventHandler handler = reloaded;
			EventHandler previous;
			EventHandler updated;
			do
			{
				previous = handler;
				updated = (EventHandler)Delegate.Combine(previous, value);
				handler = Interlocked.CompareExchange(ref reloaded, updated, previous);
			}
			while (handler != previous);
		}

		public void RemoveReloadedHandler(EventHandler value)
		{
			EventHandler handler = reloaded;
			EventHandler previous;
			EventHandler updated;
			do
			{
				previous = handler;
				updated = (EventHandler)Delegate.Remove(previous, value);
				handler = Interlocked.CompareExchange(ref reloaded, updated, previous);
			}
			while (handler != previous);
		}

		protected virtual void OnReloading(EventArgs e)
		{
			if (reloading != null)
			{
				reloading(this, e);
			}
		}

		protected virtual void OnReloaded(EventArgs e)
		{
			if (reloaded != null)
			{
				reloaded(this, e);
			}
		}

		/// <summary>
		/// The handlers from here to OnHostReceived pass the node data of each host event to one
		/// abstract callback and do nothing else.
		/// </summary>
		private void OnHostUpdating(object sender, IndexRangeEventArgs2 e)
		{
			OnIndexRangeChanged(((NodeEventArgs)e).Node(), e.Node(), e.EndIndex());
		}

		private void OnHostLoaded(object sender, NodeMoveEventArgs e)
		{
			OnNodeMoving(((NodeEventArgs)e).Node(), e.Node(), e.To());
		}

		private void OnHostOpening(object sender, NodeEventArgs e)
		{
			OnNodeAdding(e.Node());
		}

		private void OnHostOpened(object sender, NodeEventArgs e)
		{
			OnNodeRemoved(e.Node());
		}

		private void OnHostClosing(object sender, NodeEventArgs e)
		{
			OnNodeAdded(e.Node());
		}

		private void OnHostClosed(object sender, NodeEventArgs e)
		{
			OnNodeRemoving(e.Node());
		}

		private void OnHostSending(object sender, NodesEventArgs e)
		{
			OnNodesAdding(e.Node(), e.Nodes());
		}

		private void OnHostSent(object sender, NodesEventArgs e)
		{
			OnNodesRemoved(e.Node(), e.Nodes());
		}

		private void OnHostReceiving(object sender, NodesEventArgs e)
		{
			OnNodesAdded(e.Node(), e.Nodes());
		}

		private void OnHostReceived(object sender, NodesEventArgs e)
		{
			OnNodesRemoving(e.Node(), e.Nodes());
		}

		/// <summary>
		/// Example: a root with children a and b, where a has child c, gives NodeAdding(root),
		/// NodesAdding(root,[a,b]), NodesAdding(a,[c]), NodesAdded(a,[c]), NodesAdded(root,[a,b]),
		/// NodeAdded(root).
		/// </summary>
		private void AddTree(TreeNode node)
		{
			OnNodeAdding(node);
			AddChildren(node, node.ChildList());
			OnNodeAdded(node);
		}

		/// <summary>
		/// Parent notices wrap the whole subtree: the Adding notice comes before the descendants
		/// and the Added notice after them.
		/// </summary>
		private void AddChildren(TreeNode node, ICollection nodes)
		{
			// Leaves raise no Nodes notices. Only the root gets single-node notices, and those
			// come from AddTree.
			if (nodes.Count <= 0)
			{
				return;
			}
			OnNodesAdding(node, nodes);
			foreach (TreeNode item in nodes)
			{
				AddChildren(item, item.ChildList());
			}
			OnNodesAdded(node, nodes);
		}

		/// <summary>
		/// For the same tree as in AddTree, this gives NodeRemoving(root),
		/// NodesRemoving(root,[b,a]), NodesRemoving(a,[c]), NodesRemoved(a,[c]),
		/// NodesRemoved(root,[b,a]), NodeRemoved(root).
		/// </summary>
		private void RemoveTree(TreeNode node)
		{
			OnNodeRemoving(node);
			RemoveChildren(node, GetReversedChildren(node));
			OnNodeRemoved(node);
		}

		/// <summary>
		/// Mirrors AddChildren, with each level walked last child first.
		/// </summary>
		private void RemoveChildren(TreeNode node, ICollection nodes)
		{
			if (nodes.Count <= 0)
			{
				return;
			}
			OnNodesRemoving(node, nodes);
			foreach (TreeNode item in nodes)
			{
				RemoveChildren(item, GetReversedChildren(item));
			}
			OnNodesRemoved(node, nodes);
		}

		/// <summary>
		/// Builds a new array rather than reordering the node's own list. For children [a,b,c], i=0
		/// writes a to index 2 and i=2 writes c to index 0, which gives [c,b,a].
		/// </summary>
		private static ICollection GetReversedChildren(TreeNode node)
		{
			NodeList children = node.ChildList();
			if (children.Count > 0)
			{
				TreeNode[] array = new TreeNode[children.Count];
				for (int i = 0; i < children.Count; i++)
				{
					array[children.Count - 1 - i] = children[i];
				}
				return array;
			}
			// An empty collection is returned instead of null, so RemoveChildren can read Count at
			// once and stop.
			if (emptyNodes == null)
			{
				emptyNodes = new ArrayList(1);
			}
			return emptyNodes;
		}
	}
}
