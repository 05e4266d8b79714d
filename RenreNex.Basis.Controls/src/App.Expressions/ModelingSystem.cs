/*
 * Coordinates a tracked model set by receiving lifecycle and change callbacks from its TrackedSet
 * base and holding back the runnables they carry while notifications are suspended. Internal
 * forwarding methods let node code reach the base callbacks directly. Some of them record
 * priority-0 nodes for sorting, and the Track methods move nodes between the live and finishing
 * collections. Suspend runs a flush pass inside a foreground scope and a background scope: it
 * sorts, unsorts and finishes the collected nodes, disposes finished ones, and raises events
 * around the pass. A depth counter driven by DecrementDepth and MarkClosed starts that flush when
 * the outermost scope closes, and event subscriptions are updated without locks.
 */
namespace App.Expressions {

	public class ModelingSystem : global::CodeDomAdapters.TrackedSet {
		private Domain domain;

		/// <summary>
		/// Live nodes, returned by GetSnapshot; TrackForeground adds to it and TrackRecord takes
		/// nodes out of it.
		/// </summary>
		private NodeCollection nodes;

		/// <summary>
		/// Nodes moved here by TrackRecord wait for Suspend, which calls Finish on each and then
		/// disposes them; UntrackBackground removes entries.
		/// </summary>
		private NodeCollection finishingNodes;

		/// <summary>
		/// Priority-0 nodes gathered by ReleaseRecord, UnlinkItemRecord and UnlinkRecordPair;
		/// Suspend sorts and unsorts them, then clears the collection.
		/// </summary>
		private NodeCollection sortingNodes;
		
		/// <summary>
		/// Each event field is raised by one protected method whose name differs from the event:
		/// flushing by GetClosedView, flushed by GetStartedView, activated by GetStoppedView,
		/// deactivating by AllStarted, foregroundStarted by AllClosed, foregroundEnded by IsDeep,
		/// backgroundStarted by IsSuspended, backgroundEnded by Resume.
		/// </summary>
		private global::ModelGraph.KeyHandler flushing;
		private global::ModelGraph.KeyHandler flushed;
		private global::ModelGraph.KeyHandler activated;
		private global::ModelGraph.KeyHandler deactivating;
		private global::ModelGraph.KeyedVisitor notified;
		private global::ModelGraph.KeyHandler foregroundStarted;
		private global::ModelGraph.KeyHandler foregroundEnded;
		private global::ModelGraph.KeyHandler backgroundStarted;
		private global::ModelGraph.KeyHandler backgroundEnded;

		/// <summary>
		/// Nesting count raised by DecrementDepth and lowered by MarkClosed.
		/// </summary>
		private int depth;
		/// <summary>
		/// While this is above zero, RunOrQueue stores runnables in pendingRunnables instead of
		/// running them.
		/// </summary>
		private int notificationDepth;
		/// <summary>
		/// Foreground and background depths stay at 0 or 1, because the Enter methods throw when
		/// the depth is already nonzero.
		/// </summary>
		private int foregroundDepth;
		private int backgroundDepth;
		/// <summary>
		/// Runnables deferred by RunOrQueue, drained only by the outermost ResumeNotifications.
		/// </summary>
		private global::ModelGraph.ObjectStack pendingRunnables = new global::ModelGraph.ObjectStack();

		private const string ForegroundStateMessage = "The modeling system is in a foreground computing state.";
		private const string BackgroundStateMessage = "The modeling system is in a background computing state.";

		public ModelingSystem() {
			// CreateHost is virtual and called here, so an override runs before any derived
			// constructor body and before the node collections below are assigned.
			this.domain = this.CreateHost();
			this.nodes = new NodeCollection(this, 0);
			this.finishingNodes = new NodeCollection(this, 0);
			this.sortingNodes = new NodeCollection(this, 1);
		}

		protected virtual Domain CreateHost() {
			return new Domain(this);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Domain GetOpenedView() {
			return this.domain;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override global::CodeDomAdapters.ModelCollection GetSnapshot() {
			return this.nodes;
		}

		/// <summary>
		/// Adds a handler with a compare-and-swap loop: it combines the handler into the snapshot
		/// it read, and if another thread replaced the field in the meantime, it retries with the
		/// newer value, so concurrent adds are not lost.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void AddFlushing(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = flushing;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Combine(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref flushing, aa, z);
			} while ((object)y != z);
		}

		/// <summary>
		/// Same loop with Delegate.Remove; removing a handler that is not subscribed leaves the
		/// list unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void RemoveFlushing(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = flushing;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Remove(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref flushing, aa, z);
			} while ((object)y != z);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void AddFlushed(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = flushed;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Combine(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref flushed, aa, z);
			} while ((object)y != z);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void RemoveFlushed(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = flushed;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Remove(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref flushed, aa, z);
			} while ((object)y != z);
		}

		/// <summary>
		/// The remaining Add and Remove pairs repeat this compare-and-swap pattern for their own
		/// field.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void AddActivated(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = activated;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Combine(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref activated, aa, z);
			} while ((object)y != z);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void RemoveActivated(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = activated;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Remove(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref activated, aa, z);
			} while ((object)y != z);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void AddDeactivating(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = deactivating;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Combine(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref deactivating, aa, z);
			} while ((object)y != z);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void RemoveDeactivating(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = deactivating;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Remove(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref deactivating, aa, z);
			} while ((object)y != z);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void AddNotified(global::ModelGraph.KeyedVisitor x) {
			global::ModelGraph.KeyedVisitor y = notified;
			global::ModelGraph.KeyedVisitor z;
			do {
				z = y;
				global::ModelGraph.KeyedVisitor aa = (global::ModelGraph.KeyedVisitor)System.Delegate.Combine(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref notified, aa, z);
			} while ((object)y != z);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void RemoveNotified(global::ModelGraph.KeyedVisitor x) {
			global::ModelGraph.KeyedVisitor y = notified;
			global::ModelGraph.KeyedVisitor z;
			do {
				z = y;
				global::ModelGraph.KeyedVisitor aa = (global::ModelGraph.KeyedVisitor)System.Delegate.Remove(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref notified, aa, z);
			} while ((object)y != z);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void AddForegroundStarted(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = foregroundStarted;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Combine(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref foregroundStarted, aa, z);
			} while ((object)y != z);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void RemoveForegroundStarted(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = foregroundStarted;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Remove(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref foregroundStarted, aa, z);
			} while ((object)y != z);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void AddForegroundEnded(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = foregroundEnded;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Combine(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref foregroundEnded, aa, z);
			} while ((object)y != z);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void RemoveForegroundEnded(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = foregroundEnded;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Remove(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref foregroundEnded, aa, z);
			} while ((object)y != z);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void AddBackgroundStarted(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = backgroundStarted;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Combine(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref backgroundStarted, aa, z);
			} while ((object)y != z);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void RemoveBackgroundStarted(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = backgroundStarted;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Remove(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref backgroundStarted, aa, z);
			} while ((object)y != z);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void AddBackgroundEnded(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = backgroundEnded;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Combine(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref backgroundEnded, aa, z);
			} while ((object)y != z);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void RemoveBackgroundEnded(global::ModelGraph.KeyHandler x) {
			global::ModelGraph.KeyHandler y = backgroundEnded;
			global::ModelGraph.KeyHandler z;
			do {
				z = y;
				global::ModelGraph.KeyHandler aa = (global::ModelGraph.KeyHandler)System.Delegate.Remove(z, x);
				y = System.Threading.Interlocked.CompareExchange(ref backgroundEnded, aa, z);
			} while ((object)y != z);
		}

		/// <summary>
		/// Raises flushing with this instance as both arguments; Suspend calls it before the sort
		/// pass begins.
		/// </summary>
		protected virtual void GetClosedView() {
			if (flushing != null) {
				flushing(this, this);
			}
		}

		/// <summary>
		/// Raises flushed; Suspend calls it after finished nodes have been disposed.
		/// </summary>
		protected virtual void GetStartedView() {
			if (flushed != null) {
				flushed(this, this);
			}
		}

		/// <summary>
		/// Raises activated; DecrementDepth calls it when depth leaves zero.
		/// </summary>
		protected virtual void GetStoppedView() {
			if (activated != null) {
				activated(this, this);
			}
		}

		/// <summary>
		/// Raises deactivating; MarkClosed calls it just before the flush when depth returns to
		/// zero.
		/// </summary>
		protected virtual void AllStarted() {
			if (deactivating != null) {
				deactivating(this, this);
			}
		}

		/// <summary>
		/// Raises notified with the runnable that has just run, both for immediate runs and for
		/// drained ones.
		/// </summary>
		protected virtual void OnNotified(global::ModelGraph.IRunnable x) {
			if (notified != null) {
				notified(this, this, x);
			}
		}

		/// <summary>
		/// Raises foregroundStarted from EnterForeground once the foreground depth is 1.
		/// </summary>
		protected virtual void AllClosed() {
			if (foregroundStarted != null) {
				foregroundStarted(this, this);
			}
		}

		/// <summary>
		/// Raises foregroundEnded from ExitForeground, before notifications resume.
		/// </summary>
		protected virtual void IsDeep() {
			if (foregroundEnded != null) {
				foregroundEnded(this, this);
			}
		}

		/// <summary>
		/// Raises backgroundStarted from EnterBackground.
		/// </summary>
		protected virtual void IsSuspended() {
			if (backgroundStarted != null) {
				backgroundStarted(this, this);
			}
		}

		/// <summary>
		/// Raises backgroundEnded from ExitBackground.
		/// </summary>
		protected virtual void Resume() {
			if (backgroundEnded != null) {
				backgroundEnded(this, this);
			}
		}

		/// <summary>
		/// Suspends notifications before the base call; OnClose resumes them after its base call,
		/// so runnables processed between the two are queued and then drained in order of popping.
		/// </summary>
		protected override void OnInit(global::CodeDomAdapters.TrackedSet x) {
			this.SuspendNotifications();
			base.OnInit(x);
		}

		/// <summary>
		/// The base handles the callback first, and the runnable is then run now or queued
		/// depending on notificationDepth.
		/// </summary>
		protected override void OnProcess(global::CodeDomAdapters.TrackedSet x, global::ModelGraph.IRunnable y) {
			base.OnProcess(x, y);
			this.RunOrQueue(y);
		}

		protected override void OnClose(global::CodeDomAdapters.TrackedSet x) {
			base.OnClose(x);
			this.ResumeNotifications();
		}
		
		/// <summary>
		/// Same suspend/resume bracketing as OnInit/OnClose, applied to context open and close.
		/// </summary>
		protected override void ForwardContextOpen(global::ModelGraph.ChangeArgs x) {
			this.SuspendNotifications();
			base.ForwardContextOpen(x);
		}

		protected override void OnContextProcess(global::ModelGraph.ChangeArgs x, global::ModelGraph.IRunnable y) {
			base.OnContextProcess(x, y);
			this.RunOrQueue(y);
		}

		protected override void ForwardContextClose(global::ModelGraph.ChangeArgs x) {
			base.ForwardContextClose(x);
			this.ResumeNotifications();
		}

		/// <summary>
		/// Same bracketing for booting; OnBooted resumes.
		/// </summary>
		protected override void OnBooting(global::ModelGraph.DataUnit x) {
			this.SuspendNotifications();
			base.OnBooting(x);
		}

		protected override void OnNodeProcess(global::ModelGraph.DataUnit x, global::ModelGraph.IRunnable y) {
			base.OnNodeProcess(x, y);
			this.RunOrQueue(y);
		}

		protected override void OnBooted(global::ModelGraph.DataUnit x) {
			base.OnBooted(x);
			this.ResumeNotifications();
		}

		/// <summary>
		/// These internal methods call base implementations directly and so skip the overrides
		/// above; AddNode, for example, does not suspend notifications the way the
		/// ForwardContextOpen override does.
		/// </summary>
		internal void AddNode(global::ModelGraph.ChangeArgs x) {
			base.ForwardContextOpen(x);
		}

		internal void RemoveNode(global::ModelGraph.ChangeArgs x) {
			base.ForwardContextClose(x);
		}

		internal void AddNodeChild(global::ModelGraph.ChangeArgs x) {
			base.OnContextChanged(x);
		}

		/// <summary>
		/// Unlike NotifyRecord and NotifyObject, this goes through the override, so the runnable
		/// reaches RunOrQueue.
		/// </summary>
		internal void NotifyNode(global::ModelGraph.ChangeArgs x, global::ModelGraph.IRunnable y) {
			this.OnContextProcess(x, y);
		}

		internal void RemoveNodeChild(global::ModelGraph.ChangeArgs x) {
			base.OnContextReset(x);
		}

		internal void AddRecord(global::CodeDomAdapters.NodeBase x) {
			base.CreateRequest(x);
		}

		internal void RemoveRecord(global::CodeDomAdapters.NodeBase x) {
			base.OnCreated(x);
		}

		internal void AddRecordLink(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeStarting(x);
		}

		internal void RemoveRecordLink(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeStarted(x);
		}

		internal void AddRecordSlot(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeStopping(x);
		}

		internal void RemoveRecordSlot(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeStopped(x);
		}
		
		internal void AddRecordGroup(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeSuspending(x);
		}

		/// <summary>
		/// After the base callback, a node whose priority is 0 is queued for sorting in the next
		/// Suspend.
		/// </summary>
		internal void ReleaseRecord(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeSuspended(x);
			if (x.GetPriority() == 0) {
				this.sortingNodes.Add(x);
			}
		}

		internal void AddRecordItem(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeLeft(x);
		}

		internal void RemoveRecordItem(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeDisposed(x);
		}
		
		internal void AddRecordEntry(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeResuming(x);
		}

		internal void RemoveRecordEntry(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeResumed(x);
		}

		internal void AddRecordNode(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeChanging(x);
		}

		internal void RemoveRecordNode(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeChanged(x);
		}

		internal void AttachRecordValue(global::CodeDomAdapters.NodeBase x, object y) {
			base.OnNodeValueChanging(x, y);
		}
		
		internal void DetachRecordValue(global::CodeDomAdapters.NodeBase x, object y) {
			base.OnNodeValueChanged(x, y);
		}

		internal void AddRecordFlag(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeChildAdded(x);
		}

		internal void RemoveRecordFlag(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeEntered(x);
		}

		internal void AddRecordMark(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeChildRemoved(x);
		}

		internal void RemoveRecordMark(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeSiblingAdded(x);
		}

		internal void ClearRecordMark(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeSiblingRemoved(x);
		}
		
		internal void LinkItemRecord(global::ModelGraph.DataUnit x, global::CodeDomAdapters.NodeBase y) {
			base.OnNodeLinked(x, y);
		}

		internal void UnlinkItemRecord(global::ModelGraph.DataUnit x, global::CodeDomAdapters.NodeBase y) {
			base.OnNodeUnlinked(x, y);
			// The cast requires the DataUnit to be a NodeBase.
			if (x.GetPriority() == 0) {
				this.sortingNodes.Add((global::CodeDomAdapters.NodeBase)x);
			}
		}

		internal void LinkRecordPair(global::CodeDomAdapters.NodeBase x, global::ModelGraph.DataUnit y) {
			base.OnNodeMoving(x, y);
		}

		internal void UnlinkRecordPair(global::CodeDomAdapters.NodeBase x, global::ModelGraph.DataUnit y) {
			// Both sides are checked separately, so a call can add zero, one or two nodes to
			// sortingNodes.
			base.OnNodeMoved(x, y);
			if (x.GetPriority() == 0) {
				this.sortingNodes.Add(x);
			}
			if (y.GetPriority() == 0) {
				this.sortingNodes.Add((global::CodeDomAdapters.NodeBase)y);
			}
		}

		internal void AddRecordPair(global::CodeDomAdapters.NodeBase x, global::ModelGraph.DataUnit y) {
			base.OnNodeAttached(x, y);
		}

		internal void ChainRecordPair(global::CodeDomAdapters.NodeBase x, global::ModelGraph.DataUnit y) {
			base.OnNodeDetached(x, y);
		}

		internal void AddRecordPairGroup(global::CodeDomAdapters.NodeBase x, global::ModelGraph.DataUnit y) {
			base.OnNodeReplacing(x, y);
		}

		internal void RemoveRecordPairGroup(global::CodeDomAdapters.NodeBase x, global::ModelGraph.DataUnit y) {
			base.OnNodeReplaced(x, y);
		}

		internal void AddRecordPairItem(global::CodeDomAdapters.NodeBase x, global::ModelGraph.DataUnit y) {
			base.OnNodeBound(x, y);
		}

		internal void RemoveRecordPairItem(global::CodeDomAdapters.NodeBase x, global::ModelGraph.DataUnit y) {
			base.OnNodeUnbound(x, y);
		}

		internal void ClearRecordEntry(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeRefreshed(x);
		}

		/// <summary>
		/// Calls the base directly, so this runnable is not run or queued by RunOrQueue.
		/// </summary>
		internal void NotifyRecord(global::CodeDomAdapters.NodeBase x, global::ModelGraph.IRunnable y) {
			base.OnNodeProcess(x, y);
		}
		
		internal void DiscardRecord(global::CodeDomAdapters.NodeBase x) {
			base.OnNodeCommitted(x);
		}

		/// <summary>
		/// The node argument is ignored in these four methods; they only enter or exit the shared
		/// foreground or background scope.
		/// </summary>
		internal void BeginRecordForeground(global::CodeDomAdapters.NodeBase x) {
			this.EnterForeground();
		}
		
		internal void EndRecordForeground(global::CodeDomAdapters.NodeBase x) {
			this.ExitForeground();
		}
		
		internal void BeginRecordBackground(global::CodeDomAdapters.NodeBase x) {
			this.EnterBackground();
		}
		
		internal void EndRecordBackground(global::CodeDomAdapters.NodeBase x) {
			this.ExitBackground();
		}
		
		/// <summary>
		/// Moves the node from the live set to the finishing set, so the next Suspend finishes and
		/// disposes it.
		/// </summary>
		internal void TrackRecord(global::CodeDomAdapters.NodeBase x) {
			this.nodes.Remove(x);
			this.finishingNodes.Add(x);
		}
		
		internal void TrackForeground(global::CodeDomAdapters.NodeBase x) {
			this.nodes.Add(x);
		}
		
		internal void UntrackBackground(global::CodeDomAdapters.NodeBase x) {
			this.finishingNodes.Remove(x);
		}
		
		/// <summary>
		/// Calls base.OnBooting directly, so notifications are not suspended here, unlike the
		/// OnBooting override.
		/// </summary>
		internal void AddRecordNodeItem(global::CodeDomAdapters.NodeBase x) {
			base.OnBooting(x);
		}
		
		internal void RemoveRecordNodeItem(global::CodeDomAdapters.NodeBase x) {
			base.OnBooted(x);
		}

		internal void AddKey(Pipeline x) {
			base.FinishRequest(x);
		}

		internal void RemoveKey(Pipeline x) {
			base.OnComponentFinished(x);
		}

		internal void AddObject(global::CodeDomAdapters.TrackedSet x) {
			base.OnOpening(x);
		}

		internal void RemoveObject(global::CodeDomAdapters.TrackedSet x) {
			base.OnOpened(x);
		}

		internal void AddObjectLink(global::CodeDomAdapters.TrackedSet x) {
			base.OnBegin(x);
		}

		internal void RemoveObjectLink(global::CodeDomAdapters.TrackedSet x) {
			base.OnFinish(x);
		}

		internal void AddObjectSlot(global::CodeDomAdapters.TrackedSet x) {
			base.OnLoad(x);
		}

		internal void RemoveObjectSlot(global::CodeDomAdapters.TrackedSet x) {
			base.OnUnload(x);
		}

		internal void AddObjectGroup(global::CodeDomAdapters.TrackedSet x) {
			base.OnInit(x);
		}

		/// <summary>
		/// Calls base.OnProcess directly, bypassing RunOrQueue.
		/// </summary>
		internal void NotifyObject(global::CodeDomAdapters.TrackedSet x, global::ModelGraph.IRunnable y) {
			base.OnProcess(x, y);
		}

		internal void RemoveObjectGroup(global::CodeDomAdapters.TrackedSet x) {
			base.OnClose(x);
		}

		/// <summary>
		/// Performs the flush pass; it holds the foreground and background scopes for its whole
		/// run, so both flags read true from handlers, and the finally blocks release them even
		/// when a step throws.
		/// </summary>
		public void Suspend() {
			// With nothing to sort or finish, no scopes are entered and no events are raised.
			if (this.sortingNodes.Count > 0 || this.finishingNodes.Count > 0) {
				// Enter throws InvalidOperationException if a foreground scope is already open, so
				// calling Suspend from inside its own handlers or from a record foreground scope
				// fails.
				EnterForeground();
				try {
				EnterBackground();
				try {
				GetClosedView();
				// First pass calls Sort on every collected node; the unsort pass starts only after
				// all of them are sorted.
				global::ModelGraph.ITermEnumerator x = sortingNodes.GetTermEnumerator();
				System.IDisposable y;
				try {
					while (x.MoveNext()) {
						((global::CodeDomAdapters.NodeBase)x.Current())
							.Sort();
					}
				}
				finally {
					y = x as System.IDisposable;
					if (y != null) {
						y.Dispose();
					}
				}
				// Second pass over the same collection calls Unsort on each node.
				x = sortingNodes.GetTermEnumerator();
				try {
					while (x.MoveNext()) {
						((global::CodeDomAdapters.NodeBase)x.Current())
							.Unsort();
					}
				}
				finally {
					y = x as System.IDisposable;
					if (y != null) {
						y.Dispose();
					}
				}
				// Clears the sorted nodes before finishing starts.
				sortingNodes.Clear();
				// Calls Finish on every node in the finishing set.
				x = finishingNodes.GetTermEnumerator();
				try {
					while (x.MoveNext()) {
						((global::CodeDomAdapters.NodeBase)x.Current())
							.Finish();
					}
				}
				finally {
					y = x as System.IDisposable;
					if (y != null) {
						y.Dispose();
					}
				}
				// The loop ends only when Dispose takes the node out of finishingNodes, for
				// example through UntrackBackground; a node left in place would be returned by
				// Head again.
				global::CodeDomAdapters.NodeBase z = finishingNodes.Head();
				while (z != null) {
					z.Dispose();
					z = finishingNodes.Head();
				}
				// Cleared again, so nodes added for sorting during Finish or Dispose are dropped
				// rather than carried to the next flush.
				sortingNodes.Clear();
				GetStartedView();
				}
				finally {
					// Scopes close in reverse order: background first, then foreground.
					ExitBackground();
				}
				}
				finally {
					ExitForeground();
				}
			}
		}

		/// <summary>
		/// Leaves depth unchanged and flushes only when no scope is open; when depth is nonzero,
		/// the flush waits for MarkClosed.
		/// </summary>
		public void IncrementDepth() {
			if (this.depth == 0) {
				Suspend();
			}
		}

		/// <summary>
		/// Post-increment: the first call moves depth from 0 to 1 and raises activated, and a
		/// second call moves it to 2 without raising anything.
		/// </summary>
		public void DecrementDepth() {
			if (this.depth++ == 0) {
				GetStoppedView();
			}
		}

		/// <summary>
		/// Continuing that example, the first call moves depth from 2 to 1 and does nothing else;
		/// the second reaches 0, raises deactivating and then runs Suspend.
		/// </summary>
		public void MarkClosed() {
			if (--this.depth == 0) {
				AllStarted();
				Suspend();
			}
		}

		private void SuspendNotifications() {
			++this.notificationDepth;
		}

		/// <summary>
		/// At depth 0 the runnable runs at once and notified follows; otherwise it is pushed for
		/// the outermost ResumeNotifications.
		/// </summary>
		private void RunOrQueue(global::ModelGraph.IRunnable x) {
			if (this.notificationDepth == 0) {
				x.Run();
				this.OnNotified(x);
			} else {
				pendingRunnables.Push(x);
			}
		}

		private void ResumeNotifications() {
			try {
				// Drains only when this call closes the outermost suspension, for example when
				// depth goes from 1 to 0; at depth 2 it only decrements. The depth is still 1
				// during draining, so runnables queued by handlers are pushed and picked up by the
				// same loop.
				if (this.notificationDepth - 1 == 0) {
					while (this.pendingRunnables.Count > 0) {
						global::ModelGraph.IRunnable x = pendingRunnables.Pop();
						x.Run();
						OnNotified(x);
					}
				}
			}
			finally {
				// The decrement runs even if a runnable throws; runnables still on the stack then
				// wait for the next outermost resume.
				this.notificationDepth--;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool UnmarkStarted() {
			// True while Suspend or BeginRecordForeground holds the foreground scope.
			return this.foregroundDepth > 0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool IsBackground() {
			return this.backgroundDepth > 0;
		}

		/// <summary>
		/// Notifications are suspended first; if a scope is already open, both counters are rolled
		/// back before the throw, so a rejected call leaves no state behind.
		/// </summary>
		private void EnterForeground() {
			SuspendNotifications();
			if (this.foregroundDepth++ != 0) {
				this.foregroundDepth--;
				this.notificationDepth--;
				throw new System.InvalidOperationException(ForegroundStateMessage);
			}
			// If a foregroundStarted handler throws, the depth and the notification suspension are
			// undone, which can drain queued runnables before the exception continues.
			try {
				AllClosed();
			}
			catch {
				this.foregroundDepth--;
				ResumeNotifications();
				throw;
			}
		}

		/// <summary>
		/// Throws unless this closes the single open scope; otherwise it raises foregroundEnded and
		/// then resumes the notifications suspended by EnterForeground, even if a handler throws.
		/// </summary>
		private void ExitForeground() {
			if (--this.foregroundDepth != 0) {
				throw new System.InvalidOperationException(ForegroundStateMessage);
			}
			try {
				IsDeep();
			}
			finally {
				ResumeNotifications();
			}
		}

		/// <summary>
		/// Mirrors EnterForeground for the background scope and its events.
		/// </summary>
		private void EnterBackground() {
			SuspendNotifications();
			if (this.backgroundDepth++ != 0) {
				this.backgroundDepth--;
				this.notificationDepth--;
				throw new System.InvalidOperationException(BackgroundStateMessage);
			}
			try {
				IsSuspended();
			}
			catch {
				this.backgroundDepth--;
				ResumeNotifications();
				throw;
			}
		}

		/// <summary>
		/// Mirrors ExitForeground: resumes notifications after backgroundEnded, whether or not a
		/// handler throws.
		/// </summary>
		private void ExitBackground() {
			if (--this.backgroundDepth != 0) {
				throw new System.InvalidOperationException(BackgroundStateMessage);
			}
			try {
				Resume();
			}
			finally {
				ResumeNotifications();
			}
		}
	}
}
