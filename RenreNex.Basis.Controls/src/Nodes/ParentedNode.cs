using System;

using Core;

namespace Nodes {
	/// <summary>
	/// A node that can follow a parent partition and forward its notifications.
	/// </summary>
	public class ParentedNode: Partition {

		// The parent partition
		private Partition parent;

		// The ParentChanged handlers
		private EventHandler changedHandler;

		// The ParentChanging handlers
		private EventHandler changingHandler;

		// Whether the node is active
		private bool active=false;

		// The suspension counter
		private int suspendCount=0;

		// The Activated handlers
		private EventHandler activatedHandler;

		/// <summary>
		/// Initialize a new instance of the ParentedNode class for the specified item.
		/// </summary>
		public ParentedNode(IStorageProvider v): base(v) {
		}

		/// <summary>
		/// Initialize a new instance of the ParentedNode class for the specified item and value store.
		/// </summary>
		public ParentedNode(IStorageProvider v, AttachedValueStore w): base(v, w) {
		}

		/// <summary>
		/// Get whether the node can be attached.
		/// </summary>
		protected override bool CanAttach() {
			// A node with no parent can always attach.
			return (parent==null || Partition.ChangeParent(parent));
		}

		/// <summary>
		/// Get the parent partition.
		/// </summary>
		public new Partition GetParent() {
			return parent;
		}

		/// <summary>
		/// Set the parent partition.
		/// </summary>
		public new void SetParent(Partition v) {
			// Compared by reference, so setting the current parent again does nothing and raises
			// no notifications.
			if (parent != v) {
				// A new parent must share this node's base parent, or ArgumentException is thrown
				// before anything changes.
				ValidateParent(v);
				// The ParentChanging handlers run before the switch, and the ParentChanged
				// handlers after it.
				OnParentChanging(EventArgs.Empty);
				// Handlers are taken off the old parent before the field changes, since
				// UnbindParent works on the current parent field.
				UnbindParent();
				parent=v;
				BindParent();
				// Taking over the parent's state leaves the node inactive.
				ApplyParent();
				OnParentChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Add the handler to the ParentChanged list.
		/// </summary>
		public new void AddParentChanged(EventHandler value) {
			EventHandler expected;
			EventHandler actual=changedHandler;
			do {
				expected=actual;
				EventHandler tmp=(EventHandler) System.Delegate.Combine(expected, value);
				actual=System.Threading.Interlocked.CompareExchange(ref changedHandler, tmp, expected);
			} while (actual!=expected);
		}

		/// <summary>
		/// Remove the handler from the ParentChanged list.
		/// </summary>
		public new void RemoveParentChanged(EventHandler value) {
			EventHandler expected;
			EventHandler actual=changedHandler;
			do {
				expected=actual;
				EventHandler tmp=(EventHandler) System.Delegate.Remove(expected, value);
				actual=System.Threading.Interlocked.CompareExchange(ref changedHandler, tmp, expected);
			} while (actual!=expected);
		}

		/// <summary>
		/// Add the handler to the ParentChanging list.
		/// </summary>
		public new void AddParentChanging(EventHandler value) {
			EventHandler expected;
			EventHandler actual=changingHandler;
			do {
				expected=actual;
				EventHandler tmp=(EventHandler) System.Delegate.Combine(expected, value);
				actual=System.Threading.Interlocked.CompareExchange(ref changingHandler, tmp, expected);
			} while (actual!=expected);
		}

		/// <summary>
		/// Remove the handler from the ParentChanging list.
		/// </summary>
		public new void RemoveParentChanging(EventHandler value) {
			EventHandler expected;
			EventHandler actual=changingHandler;
			do {
				expected=actual;
				EventHandler tmp=(EventHandler) System.Delegate.Remove(expected, value);
				actual=System.Threading.Interlocked.CompareExchange(ref changingHandler, tmp, expected);
			} while (actual!=expected);
		}

		/// <summary>
		/// Send the ParentChanged notification.
		/// </summary>
		protected new virtual void OnParentChanged(EventArgs ex) {
			// Send the notification if the list has at least one subscriber.
			if (changedHandler!=null) changedHandler(this, ex);
		}

		/// <summary>
		/// Send the ParentChanging notification.
		/// </summary>
		protected new virtual void OnParentChanging(EventArgs ex) {
			// Send the notification if the list has at least one subscriber.
			if (changingHandler!=null) changingHandler(this, ex);
		}

		/// <summary>
		/// Check that the argument has the same parent as this node.
		/// </summary>
		private void ValidateParent(Partition ex) {
			// A null partition passes the check; only a non-null one must share the base parent.
			if ((ex!=null) && (ex.GetParent() != base.GetParent())) {
				throw new ArgumentException();
			}
		}

		/// <summary>
		/// Subscribe the handlers to the parent partition.
		/// </summary>
		private void BindParent() {
			if (parent!=null) {
				// Each parent notification is subscribed with three handler types, one for each
				// kind of event arguments.
				parent.ChildAttached += new ItemAddedHandler(HandleChildAttached);
				parent.ChildDetached += new ItemAddedHandler(HandleChildDetached);
				parent.ChildReparented += new ItemAddedHandler(HandleChildReparented);
				parent.ChildReparentedDone += new ItemAddedHandler(HandleChildReparentedDone);
				parent.ChildInserted += new ItemAddedHandler(HandleChildInserted);
				parent.ChildInsertedDone += new ItemAddedHandler(HandleChildInsertedDone);
				parent.ChildCleared += new ItemAddedHandler(HandleChildCleared);
				parent.ChildClearedDone += new ItemAddedHandler(HandleChildClearedDone);
				parent.ItemAttached += new CopyHandler(HandleItemAttached);
				parent.ItemDetached += new CopyHandler(HandleItemDetached);
				parent.ItemReparented += new CopyHandler(HandleItemReparented);
				parent.ItemReparentedDone += new CopyHandler(HandleItemReparentedDone);
				parent.ItemInserted += new CopyHandler(HandleItemInserted);
				parent.ItemInsertedDone += new CopyHandler(HandleItemInsertedDone);
				parent.ItemCleared += new CopyHandler(HandleItemCleared);
				parent.ItemClearedDone += new CopyHandler(HandleItemClearedDone);
				parent.StateAttached += new StateChangedHandler(HandleStateAttached);
				parent.StateDetached += new StateChangedHandler(HandleStateDetached);
				parent.StateReparented += new StateChangedHandler(HandleStateReparented);
				parent.StateReparentedDone += new StateChangedHandler(HandleStateReparentedDone);
				parent.StateInserted += new StateChangedHandler(HandleStateInserted);
				parent.StateInsertedDone += new StateChangedHandler(HandleStateInsertedDone);
				parent.StateCleared += new StateChangedHandler(HandleStateCleared);
				parent.StateClearedDone += new StateChangedHandler(HandleStateClearedDone);
			}
		}

		/// <summary>
		/// Unsubscribe the handlers from the parent partition.
		/// </summary>
		private void UnbindParent() {
			if (parent!=null) {
				// Unsubscribing uses the matching detach methods with handlers equal to those
				// passed in BindParent.
				parent.ChildAttached -= new ItemAddedHandler(HandleChildAttached);
				parent.ChildDetached -= new ItemAddedHandler(HandleChildDetached);
				parent.ChildReparented -= new ItemAddedHandler(HandleChildReparented);
				parent.ChildReparentedDone -= new ItemAddedHandler(HandleChildReparentedDone);
				parent.ChildInserted -= new ItemAddedHandler(HandleChildInserted);
				parent.ChildInsertedDone -= new ItemAddedHandler(HandleChildInsertedDone);
				parent.ChildCleared -= new ItemAddedHandler(HandleChildCleared);
				parent.ChildClearedDone -= new ItemAddedHandler(HandleChildClearedDone);
				parent.ItemAttached -= new CopyHandler(HandleItemAttached);
				parent.ItemDetached -= new CopyHandler(HandleItemDetached);
				parent.ItemReparented -= new CopyHandler(HandleItemReparented);
				parent.ItemReparentedDone -= new CopyHandler(HandleItemReparentedDone);
				parent.ItemInserted -= new CopyHandler(HandleItemInserted);
				parent.ItemInsertedDone -= new CopyHandler(HandleItemInsertedDone);
				parent.ItemCleared -= new CopyHandler(HandleItemCleared);
				parent.ItemClearedDone -= new CopyHandler(HandleItemClearedDone);
				parent.StateAttached -= new StateChangedHandler(HandleStateAttached);
				parent.StateDetached -= new StateChangedHandler(HandleStateDetached);
				parent.StateReparented -= new StateChangedHandler(HandleStateReparented);
				parent.StateReparentedDone -= new StateChangedHandler(HandleStateReparentedDone);
				parent.StateInserted -= new StateChangedHandler(HandleStateInserted);
				parent.StateInsertedDone -= new StateChangedHandler(HandleStateInsertedDone);
				parent.StateCleared -= new StateChangedHandler(HandleStateCleared);
				parent.StateClearedDone -= new StateChangedHandler(HandleStateClearedDone);
			}
		}

		/// <summary>
		/// Take over the state of the parent partition and mark the node as inactive.
		/// </summary>
		private void ApplyParent() {
			if (parent!=null) {
				// The state is taken over while suspended, so the notifications it raises do not
				// activate the node through TryActivate.
				BeginSuspend();
				Partition.Copy(parent, this);
				EndSuspend();
				// Copying the parent's state leaves this node in step with it, so it is marked
				// inactive.
				SetActive(false);
			} else {
				BeginSuspend();
				base.IsNotSuspended();
				EndSuspend();
				SetActive(false);
			}
		}

		/// <summary>
		/// Take over the state of the parent partition again, if and only if the node is active.
		/// </summary>
		public new void Reapply() {
			// An inactive node already holds the parent's state, so nothing is copied again.
			if (active) {
				ApplyParent();
			}
		}

		/// <summary>
		/// Pass the state of the active node back to the parent partition.
		/// </summary>
		public new void DeactivateParent() {
			if (active && parent != null) {
				// The node is unbound while it pushes its state into the parent, so the parent's
				// notifications are not forwarded back into this node.
				UnbindParent();
				Partition.Copy(this, parent);
				BindParent();
				SetActive(false);
			}
		}

		/// <summary>
		/// Pass the state of the node to the specified partition and make it the parent.
		/// </summary>
		public new void ChangeParent(Partition ex) {
			// The new parent may not be null or this node itself.
			if (ex==null) throw new ArgumentException();
			if (ex == this) throw new ArgumentException();
			// Passing the current parent only pushes the state back, without raising parent-change
			// notifications.
			if (ex == parent) {
				DeactivateParent();
			} else {
				ValidateParent(ex);
				OnParentChanging(EventArgs.Empty);
				UnbindParent();
				// The state moves to the new partition after the old one is unbound and before the
				// field is set, so the old parent's notifications are not forwarded during the
				// transfer.
				Partition.Copy(this, ex);
				parent=ex;
				BindParent();
				SetActive(false);
				OnParentChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleChildAttached(object sender, NodeEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ChildAttached, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleChildDetached(object sender, NodeEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ChildDetached, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleChildReparented(object sender, NodeEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ChildReparented, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleChildReparentedDone(object sender, NodeEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ChildReparentedDone, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleChildInserted(object sender, NodeEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ChildInserted, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleChildInsertedDone(object sender, NodeEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ChildInsertedDone, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleChildCleared(object sender, NodeEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ChildCleared, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleChildClearedDone(object sender, NodeEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ChildClearedDone, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleItemAttached(object sender, OwnedItemEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ItemAttached, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleItemDetached(object sender, OwnedItemEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ItemDetached, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleItemReparented(object sender, OwnedItemEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ItemReparented, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleItemReparentedDone(object sender, OwnedItemEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ItemReparentedDone, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleItemInserted(object sender, OwnedItemEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ItemInserted, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleItemInsertedDone(object sender, OwnedItemEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ItemInsertedDone, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleItemCleared(object sender, OwnedItemEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ItemCleared, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleItemClearedDone(object sender, OwnedItemEventArgs ag) {
			Forward(ParentedNode.ForwardKind.ItemClearedDone, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleStateAttached(object sender, OwnedItemsEventArgs ag) {
			Forward(ParentedNode.ForwardKind.StateAttached, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleStateDetached(object sender, OwnedItemsEventArgs ag) {
			Forward(ParentedNode.ForwardKind.StateDetached, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleStateReparented(object sender, OwnedItemsEventArgs ag) {
			Forward(ParentedNode.ForwardKind.StateReparented, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleStateReparentedDone(object sender, OwnedItemsEventArgs ag) {
			Forward(ParentedNode.ForwardKind.StateReparentedDone, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleStateInserted(object sender, OwnedItemsEventArgs ag) {
			Forward(ParentedNode.ForwardKind.StateInserted, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleStateInsertedDone(object sender, OwnedItemsEventArgs ag) {
			Forward(ParentedNode.ForwardKind.StateInsertedDone, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleStateCleared(object sender, OwnedItemsEventArgs ag) {
			Forward(ParentedNode.ForwardKind.StateCleared, ag);
		}

		/// <summary>
		/// Forward the notification of the parent.
		/// </summary>
		private void HandleStateClearedDone(object sender, OwnedItemsEventArgs ag) {
			Forward(ParentedNode.ForwardKind.StateClearedDone, ag);
		}

		/// <summary>
		/// Apply the notification of the parent unless the parent handles it itself.
		/// </summary>
		private void Forward(ParentedNode.ForwardKind v, NodeEventArgs ag) {
			// A parent notification must not reach an active node, since the node's own changes
			// would be overwritten; it throws InvalidOperationException instead.
			EnsureNotActive();
			// The notification is applied unless the parent is locked and ChangeParent returns
			// true for it.
			if (!parent.HasHandle || ! Partition.ChangeParent(parent)) {
				// Applying under suspension keeps the forwarded change from activating the node.
				BeginSuspend();
				Dispatch(v, ag);
				EndSuspend();
			}
		}

		/// <summary>
		/// Apply the notification of the parent unless the parent handles it itself.
		/// </summary>
		private void Forward(ParentedNode.ForwardKind v, OwnedItemEventArgs ag) {
			// Same rule as the overload for NodeEventArgs.
			EnsureNotActive();
			if (!parent.HasHandle || ! Partition.ChangeParent(parent)) {
				BeginSuspend();
				Dispatch(v, ag);
				EndSuspend();
			}
		}

		/// <summary>
		/// Apply the notification of the parent unless the parent handles it itself.
		/// </summary>
		private void Forward(ParentedNode.ForwardKind v, OwnedItemsEventArgs ag) {
			// Same rule as the overload for NodeEventArgs.
			EnsureNotActive();
			if (!parent.HasHandle || ! Partition.ChangeParent(parent)) {
				BeginSuspend();
				Dispatch(v, ag);
				EndSuspend();
			}
		}

		/// <summary>
		/// Apply the specified kind of notification.
		/// </summary>
		private void Dispatch(ParentedNode.ForwardKind v, NodeEventArgs ag) {
			// Only the Child kinds are valid for NodeEventArgs; any other kind throws.
			switch (v) {
				case ParentedNode.ForwardKind.ChildAttached:
					BeginAttachNode(ag);
					break;
				case ParentedNode.ForwardKind.ChildDetached:
					EndAttachNode(ag);
					break;
				case ParentedNode.ForwardKind.ChildReparented:
					BeginDetachNode(ag);
					break;
				case ParentedNode.ForwardKind.ChildReparentedDone:
					EndDetachNode(ag);
					break;
				case ParentedNode.ForwardKind.ChildInserted:
					BeginSelectNode(ag);
					break;
				case ParentedNode.ForwardKind.ChildInsertedDone:
					EndSelectNode(ag);
					break;
				case ParentedNode.ForwardKind.ChildCleared:
					BeginDeselectNode(ag);
					break;
				case ParentedNode.ForwardKind.ChildClearedDone:
					EndDeselectNode(ag);
					break;
				default:
					throw new System.InvalidOperationException();
			}
		}

		/// <summary>
		/// Apply the specified kind of notification.
		/// </summary>
		private void Dispatch(ParentedNode.ForwardKind v, OwnedItemEventArgs ag) {
			// Only the Item kinds are valid for OwnedItemEventArgs; any other kind throws.
			switch (v) {
				case ParentedNode.ForwardKind.ItemAttached:
					BeginAttachItem(ag);
					break;
				case ParentedNode.ForwardKind.ItemDetached:
					EndAttachItem(ag);
					break;
				case ParentedNode.ForwardKind.ItemReparented:
					BeginDetachItem(ag);
					break;
				case ParentedNode.ForwardKind.ItemReparentedDone:
					EndDetachItem(ag);
					break;
				case ParentedNode.ForwardKind.ItemInserted:
					BeginSelectItem(ag);
					break;
				case ParentedNode.ForwardKind.ItemInsertedDone:
					EndSelectItem(ag);
					break;
				case ParentedNode.ForwardKind.ItemCleared:
					BeginDeselectItem(ag);
					break;
				case ParentedNode.ForwardKind.ItemClearedDone:
					EndDeselectItem(ag);
					break;
				default:
					throw new System.InvalidOperationException();
			}
		}

		/// <summary>
		/// Apply the specified kind of notification.
		/// </summary>
		private void Dispatch(ParentedNode.ForwardKind v, OwnedItemsEventArgs ag) {
			// Only the State kinds are valid for OwnedItemsEventArgs; any other kind throws.
			switch (v) {
				case ParentedNode.ForwardKind.StateAttached:
					BeginAttachRange(ag);
					break;
				case ParentedNode.ForwardKind.StateDetached:
					EndAttachRange(ag);
					break;
				case ParentedNode.ForwardKind.StateReparented:
					BeginDetachRange(ag);
					break;
				case ParentedNode.ForwardKind.StateReparentedDone:
					EndDetachRange(ag);
					break;
				case ParentedNode.ForwardKind.StateInserted:
					BeginSelectRange(ag);
					break;
				case ParentedNode.ForwardKind.StateInsertedDone:
					EndSelectRange(ag);
					break;
				case ParentedNode.ForwardKind.StateCleared:
					BeginDeselectRange(ag);
					break;
				case ParentedNode.ForwardKind.StateClearedDone:
					EndDeselectRange(ag);
					break;
				default:
					throw new System.InvalidOperationException();
			}
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnChildAttached(NodeEventArgs ag) {
			base.OnChildAttached(ag);
			// A change made to this node outside a suspension makes it differ from the parent, so
			// it tries to become active.
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnChildDetached(NodeEventArgs ag) {
			base.OnChildDetached(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnChildReparented(NodeEventArgs ag) {
			base.OnChildReparented(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnChildReparentedDone(NodeEventArgs ag) {
			base.OnChildReparentedDone(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnChildInserted(NodeEventArgs ag) {
			base.OnChildInserted(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnChildInsertedDone(NodeEventArgs ag) {
			base.OnChildInsertedDone(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnChildCleared(NodeEventArgs ag) {
			base.OnChildCleared(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnChildClearedDone(NodeEventArgs ag) {
			base.OnChildClearedDone(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnItemAttached(OwnedItemEventArgs ag) {
			base.OnItemAttached(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnItemDetached(OwnedItemEventArgs ag) {
			base.OnItemDetached(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnItemReparented(OwnedItemEventArgs ag) {
			base.OnItemReparented(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnItemReparentedDone(OwnedItemEventArgs ag) {
			base.OnItemReparentedDone(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnItemInserted(OwnedItemEventArgs ag) {
			base.OnItemInserted(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnItemInsertedDone(OwnedItemEventArgs ag) {
			base.OnItemInsertedDone(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnItemCleared(OwnedItemEventArgs ag) {
			base.OnItemCleared(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnItemClearedDone(OwnedItemEventArgs ag) {
			base.OnItemClearedDone(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnStateAttached(OwnedItemsEventArgs ag) {
			base.OnStateAttached(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnStateDetached(OwnedItemsEventArgs ag) {
			base.OnStateDetached(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnStateReparented(OwnedItemsEventArgs ag) {
			base.OnStateReparented(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnStateReparentedDone(OwnedItemsEventArgs ag) {
			base.OnStateReparentedDone(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnStateInserted(OwnedItemsEventArgs ag) {
			base.OnStateInserted(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnStateInsertedDone(OwnedItemsEventArgs ag) {
			base.OnStateInsertedDone(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnStateCleared(OwnedItemsEventArgs ag) {
			base.OnStateCleared(ag);
			TryActivate();
		}

		/// <summary>
		/// Handle the change and try to activate the node.
		/// </summary>
		protected override void OnStateClearedDone(OwnedItemsEventArgs ag) {
			base.OnStateClearedDone(ag);
			TryActivate();
		}

		/// <summary>
		/// Get whether the node is active.
		/// </summary>
		public new bool IsActive() {
			return active;
		}

		/// <summary>
		/// Get whether the node is not suspended.
		/// </summary>
		protected new bool IsNotSuspended() {
			// Begin and end calls must be paired; the node counts as not suspended only when the
			// counter is back at zero.
			return suspendCount==0;
		}

		/// <summary>
		/// Add the handler to the Activated list.
		/// </summary>
		public void AddActivated(EventHandler value) {
			EventHandler expected;
			EventHandler actual=activatedHandler;
			do {
				expected=actual;
				EventHandler tmp=(EventHandler) System.Delegate.Combine(expected, value);
				actual=System.Threading.Interlocked.CompareExchange(ref activatedHandler, tmp, expected);
			} while (actual!=expected);
		}

		/// <summary>
		/// Remove the handler from the Activated list.
		/// </summary>
		public void RemoveActivated(EventHandler value) {
			EventHandler expected;
			EventHandler actual=activatedHandler;
			do {
				expected=actual;
				EventHandler tmp=(EventHandler) System.Delegate.Remove(expected, value);
				actual=System.Threading.Interlocked.CompareExchange(ref activatedHandler, tmp, expected);
			} while (actual!=expected);
		}

		/// <summary>
		/// Send the Activated notification.
		/// </summary>
		protected virtual void OnActivated(EventArgs ex) {
			// Send the notification if the list has at least one subscriber.
			if (activatedHandler!=null) activatedHandler(this, ex);
		}

		/// <summary>
		/// Set whether the node is active.
		/// </summary>
		protected new void SetActive(bool v) {
			// Activated is raised only when the flag actually flips.
			if (active != v) {
				active=v;
				OnActivated(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Activate the node if it is not suspended, not active yet and not locked.
		/// </summary>
		protected new void TryActivate() {
			// Activation is skipped while suspended, when already active, or when the base node is
			// locked.
			if ((suspendCount==0) && ! active && ! base.HasHandle) {
				SetActive(true);
			}
		}

		/// <summary>
		/// Ensure that the node is not active.
		/// </summary>
		protected new void EnsureNotActive() {
			if (active) {
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// End a suspension. Decrease the counter.
		/// </summary>
		protected new void EndSuspend() {
			suspendCount--;
		}

		/// <summary>
		/// Begin a suspension. Increase the counter.
		/// </summary>
		protected new void BeginSuspend() {
			suspendCount++;
		}

		/// <summary>
		/// Mark the node as active.
		/// </summary>
		public void Activate() {
			SetActive(true);
		}

		/// <summary>
		/// The kind of notification to forward.
		/// </summary>
		private enum ForwardKind {
			/// <summary>
			/// Each group of eight kinds starts at a multiple of 8: Child kinds at 0, Item kinds at
			/// 8 and State kinds at 16.
			/// </summary>
			ChildAttached=0, ChildDetached, ChildReparented, ChildReparentedDone, ChildInserted, ChildInsertedDone, ChildCleared, ChildClearedDone,
			ItemAttached=8, ItemDetached, ItemReparented, ItemReparentedDone, ItemInserted, ItemInsertedDone, ItemCleared, ItemClearedDone,
			StateAttached=16, StateDetached, StateReparented, StateReparentedDone, StateInserted, StateInsertedDone, StateCleared, StateClearedDone
		}

	}
}
