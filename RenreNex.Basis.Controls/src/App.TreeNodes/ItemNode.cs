/*
 * Wraps a tree node and holds an optional overlay node that replaces it when set. The overlay
 * queries test the overlay's state and return false when there is none; only IsEffective falls
 * back to the wrapped node. Eight parameterless events live in delegate fields changed by
 * lock-free compare-and-swap loops. Internal Raise methods call protected virtual On methods,
 * which invoke the handlers with EventArgs.Empty, so a subclass can intercept each event. The link
 * hooks have empty bodies here, and the static Notify helpers forward each link to the item node
 * that its owner's CreateStyle returns.
 */
using System;
using System.Collections;

using App.Core;
using App.TreeNodes;
using App.Adapters;
using App.Contexts;
using Adapters;
using App.Rules;
using App.Events;
using Core;

namespace App.TreeNodes {
	public class ItemNode {

		/// <summary>
		/// Fixed for the life of this object; Owner and Collection navigate from it again on every
		/// call instead of caching.
		/// </summary>
		protected readonly TreeNode wrapped;
		/// <summary>
		/// Null means no overlay. The constructor starts it as null, and only SetOverlay changes
		/// it.
		/// </summary>
		private TreeNode overlay;

		private EventHandler attached;
		private EventHandler detached;
		private EventHandler updated;
		private EventHandler renamed;
		private EventHandler moved;
		private EventHandler resized;
		private EventHandler hidden;
		private EventHandler shown;

		public ItemNode(TreeNode wrapped) {
			this.wrapped = wrapped;
			overlay = null;
		}

		public TreeNode Wrapped() {
			return wrapped;
		}

		public IStorageProvider Owner() {
			return wrapped.GetContext();
		}

		/// <summary>
		/// Goes from the wrapped node to its host, then to the host's record, on every call.
		/// </summary>
		public WrappedCollection Collection() {
			return wrapped.GetHost().GetRecord();
		}

		public TreeNode Overlay() {
			return overlay;
		}

		public bool HasOverlay() {
			return overlay != null;
		}

		/// <summary>
		/// Returns overlay.IsShown(), the same test ChangeTracker uses for its ready state; false
		/// when there is no overlay.
		/// </summary>
		public bool IsOverlayLinked() {
			if (overlay == null) {
				return false;
			}
			return overlay.IsShown();
		}

		/// <summary>
		/// Returns overlay.IsEnabled(), the test ChangeTracker uses for its dirty state.
		/// </summary>
		public bool IsOverlayOpen() {
			if (overlay == null) {
				return false;
			}
			return overlay.IsEnabled();
		}

		/// <summary>
		/// Returns overlay.HasActivations(), the test ChangeTracker uses for its locked state.
		/// </summary>
		public bool IsOverlayEnabled() {
			if (overlay == null) {
				return false;
			}
			return overlay.HasActivations();
		}

		public bool IsOverlayValid() {
			// The comparison with default(TreeNode) is the same null test the other overlay
			// queries use.
			if (overlay == default(TreeNode)) {
				return false;
			}
			return overlay.IsActive();
		}

		/// <summary>
		/// Returns overlay.IsLoaded(), the test ChangeTracker uses for its pinned state.
		/// </summary>
		public bool IsOverlayPending() {
			if (overlay == default(TreeNode)) {
				return false;
			}
			return overlay.IsLoaded();
		}

		/// <summary>
		/// Unlike the other queries this never returns false just because there is no overlay. With
		/// no overlay it reports wrapped.IsIdle(); once an overlay is set, only overlay.IsIdle()
		/// counts. This matches the fallback in ChangeTracker's resolved test.
		/// </summary>
		public bool IsEffective() {
			if (overlay == null) {
				return wrapped.IsIdle();
			}
			return overlay.IsIdle();
		}

		/// <summary>
		/// Delegates are immutable, so Combine builds a new list. CompareExchange stores it only if
		/// the field still holds the value read, and it returns the value it found. If another
		/// thread changed the field in between, the loop retries with that newer value. Example:
		/// two threads add at once, one retry happens, and both handlers are kept.
		/// </summary>
		public void AddAttached(EventHandler handler) {

			EventHandler current = attached;
			EventHandler expected;

			do {
				expected = current;
				EventHandler combined = (EventHandler) Delegate.Combine(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref attached, combined, expected);
			} while (current != expected);
		}

		/// <summary>
		/// Delegate.Remove returns the list unchanged when the handler is absent, and returns null
		/// when the last handler goes, so the field falls back to null. The same retry loop keeps
		/// concurrent changes from being lost.
		/// </summary>
		public void RemoveAttached(EventHandler handler) {

			EventHandler current = attached;
			EventHandler expected;
			
			do {
				expected = current;
				EventHandler combined = (EventHandler) Delegate.Remove(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref attached, combined, expected);
			} while (current != expected);
		}
		
		/// <summary>
		/// Same compare-and-swap pattern as AddAttached, applied to the detached field.
		/// </summary>
		public void AddDetached(EventHandler handler) {
			
			EventHandler current = detached;
			EventHandler expected;
			
			do {
				expected = current;
				EventHandler combined = (EventHandler) Delegate.Combine(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref detached, combined, expected);
			} while (current != expected);
		}

		public void RemoveDetached(EventHandler handler) {
			
			EventHandler current = detached;
			EventHandler expected;
			
			do {
				expected = current;
				EventHandler combined = (EventHandler) Delegate.Remove(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref detached, combined, expected);
			} while (current != expected);
		}

		/// <summary>
		/// Each remaining Add and Remove pair repeats this loop on its own field; the only
		/// difference between them is which field is passed by ref.
		/// </summary>
		public void AddUpdated(EventHandler handler) {
			
			EventHandler current = updated;
			EventHandler expected;
			
			do {
				expected = current;
				EventHandler combined = (EventHandler) Delegate.Combine(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref updated, combined, expected);
			} while (current != expected);
		}

		public void RemoveUpdated(EventHandler handler) {
			
			EventHandler current = updated;
			EventHandler expected;
			
			do {
				expected = current;
				EventHandler combined = (EventHandler) Delegate.Remove(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref updated, combined, expected);
			} while (current != expected);
		}

		public void AddRenamed(EventHandler handler) {
			
			EventHandler current = renamed;
			EventHandler expected;
			
			do {
				expected = current;
				EventHandler combined = (EventHandler) Delegate.Combine(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref renamed, combined, expected);
			} while (current != expected);
		}

		public void RemoveRenamed(EventHandler handler) {
			
			EventHandler current = renamed;
			EventHandler expected;
			
			do {
				expected = current;
				EventHandler combined = (EventHandler) Delegate.Remove(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref renamed, combined, expected);
			} while (current != expected);
		}
		
		/// <summary>
		/// Same Combine loop, applied to the moved field.
		/// </summary>
		public void AddMoved(EventHandler handler) {
            EventHandler current = moved;
            EventHandler expected;

            do {
                expected = current;
                EventHandler combined = (EventHandler) Delegate.Combine(expected, handler);
                current = System.Threading.Interlocked.CompareExchange(ref moved, combined, expected);
            } while (current != expected);
        }

		public void RemoveMoved(EventHandler handler) {
			
			EventHandler current = moved;
			EventHandler expected;
			
			do {
				expected = current;
				EventHandler combined = (EventHandler) Delegate.Remove(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref moved, combined, expected);
			} while (current != expected);
		}

		/// <summary>
		/// Same Combine loop, applied to the resized field.
		/// </summary>
		public void AddResized(EventHandler handler) {
            EventHandler current = resized;
            EventHandler expected;

            do {
                expected = current;
                EventHandler combined = (EventHandler) Delegate.Combine(expected, handler);
                current = System.Threading.Interlocked.CompareExchange(ref resized, combined, expected);
            } while (current != expected);
        }

		public void RemoveResized(EventHandler handler) {
			
			EventHandler current = resized;
			EventHandler expected;
			
			do {
				expected = current;
				EventHandler combined = (EventHandler) Delegate.Remove(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref resized, combined, expected);
			} while (current != expected);
		}

		public void AddHidden(EventHandler handler) {
			
			EventHandler current = hidden;
			EventHandler expected;
			
			do {
				expected = current;
				EventHandler combined = (EventHandler) Delegate.Combine(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref hidden, combined, expected);
			} while (current != expected);
		}

		public void RemoveHidden(EventHandler handler) {
			
			EventHandler current = hidden;
			EventHandler expected;
			
			do {
				expected = current;
				EventHandler combined = (EventHandler) Delegate.Remove(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref hidden, combined, expected);
			} while (current != expected);
		}

		/// <summary>
		/// Same Combine loop, applied to the shown field; RemoveShown below mirrors it with
		/// Delegate.Remove.
		/// </summary>
		public void AddShown(EventHandler handler) {
			
			EventHandler current = shown;
			EventHandler expected;
			
			do {
				expected = current;
				EventHandler combined = (EventHandler) Delegate.Combine(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref shown, combined, expected);
			} while (current != expected);
		}

		public void RemoveShown(EventHandler handler) {
			
			EventHandler current = shown;
			EventHandler expected;
			
			do {
				expected = current;
				EventHandler combined = (EventHandler) Delegate.Remove(expected, handler);
				current = System.Threading.Interlocked.CompareExchange(ref shown, combined, expected);
			} while (current != expected);
		}

		/// <summary>
		/// Invokes the handlers with this node as sender and EventArgs.Empty; with no handlers
		/// nothing happens. A subclass that overrides this must call base for registered handlers
		/// to run.
		/// </summary>
		protected virtual void OnAttached() {
			if (attached != null) {
				attached(this, EventArgs.Empty);
			}
		}
 
		protected virtual void OnDetached() {
			if (detached != null) {
				detached(this, EventArgs.Empty);
			}
		}
 
		protected virtual void OnUpdated() {
			if (updated != null) {
				updated(this, EventArgs.Empty);
			}
		}
 
		protected virtual void OnRenamed() {
			if (renamed != null) {
				renamed(this, EventArgs.Empty);
			}
		}
 
		protected virtual void OnMoved() {
			if (moved != null) {
				moved(this, EventArgs.Empty);
			}
		}
 
		protected virtual void OnResized() {
			if (resized != null) {
				resized(this, EventArgs.Empty);
			}
		}
 
		protected virtual void OnHidden() {
			if (hidden != null) {
				hidden(this, EventArgs.Empty);
			}
		}
 
		protected virtual void OnShown() {
			if (shown != null) {
				shown(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Empty here, so a link event reaches nothing unless a subclass overrides the matching
		/// hook; the RaiseLink methods are its only callers in this class.
		/// </summary>
		protected virtual void OnLinkAdding(TreeItem link) {

		}

		protected virtual void OnLinkInserted(TreeItem link) {

		}

		protected virtual void OnLinkDeleted(TreeItem link) {

		}

		protected virtual void OnLinkUpdating(TreeItem link) {

		}

		protected virtual void OnLinkUpdated(TreeItem link) {

		}

		protected virtual void OnLinkReplacing(TreeItem link) {

		}

		protected virtual void OnLinkRelinking(TreeItem link) {

		}

		protected virtual void OnLinkDetaching(TreeItem link) {

		}

		protected virtual void OnLinkReattaching(TreeItem link) {

		}

		protected virtual void OnLinkRemoving(TreeItem link) {

		}

		protected virtual void OnLinkRemoved(TreeItem link) {

		}

		protected virtual void OnLinkChanged(TreeItem link) {

		}

		protected virtual void OnLinkMoved(TreeItem link) {

		}

		/// <summary>
		/// No checks are made; passing null clears the overlay, which turns the overlay queries
		/// false and sends IsEffective back to the wrapped node.
		/// </summary>
		internal void SetOverlay(TreeNode node) {
			overlay = node;
		}

		/// <summary>
		/// These internal methods let code in the same assembly, such as ChangeTracker's Commit and
		/// Revert, fire the protected On methods.
		/// </summary>
		internal void RaiseAttached() {
			this.OnAttached();
		}

		internal void RaiseDetached() {
			this.OnDetached();
		}

		internal void RaiseUpdated() {
			this.OnUpdated();
		}

		internal void RaiseRenamed() {
			this.OnRenamed();
		}

		internal void RaiseMoved() {
			this.OnMoved();
		}

		internal void RaiseResized() {
			this.OnResized();
		}

		internal void RaiseHidden() {
			this.OnHidden();
		}

		internal void RaiseShown() {
			this.OnShown();
		}

		/// <summary>
		/// Each RaiseLink method passes the link unchanged to its overridable hook.
		/// </summary>
		internal void RaiseLinkAdding(TreeItem link) {
			this.OnLinkAdding(link);
		}

		internal void RaiseLinkInserted(TreeItem link) {
			this.OnLinkInserted(link);
		}

		internal void RaiseLinkDeleted(TreeItem link) {
			this.OnLinkDeleted(link);
		}

		internal void RaiseLinkUpdating(TreeItem link) {
			this.OnLinkUpdating(link);
		}

		internal void RaiseLinkUpdated(TreeItem link) {
			this.OnLinkUpdated(link);
		}

		internal void RaiseLinkReplacing(TreeItem link) {
			this.OnLinkReplacing(link);
		}

		internal void RaiseLinkRelinking(TreeItem link) {
			this.OnLinkRelinking(link);
		}

		internal void RaiseLinkDetaching(TreeItem link) {
			this.OnLinkDetaching(link);
		}

		internal void RaiseLinkReattaching(TreeItem link) {
			this.OnLinkReattaching(link);
		}

		internal void RaiseLinkRemoving(TreeItem link) {
			this.OnLinkRemoving(link);
		}

		internal void RaiseLinkRemoved(TreeItem link) {
			this.OnLinkRemoved(link);
		}

		internal void RaiseLinkChanged(TreeItem link) {
			this.OnLinkChanged(link);
		}

		internal void RaiseLinkMoved(TreeItem link) {
			this.OnLinkMoved(link);
		}

		/// <summary>
		/// The foreach casts each element to TreeItem. Each link goes to the item node that its
		/// owner's CreateStyle returns, so links in one call can reach different nodes. An empty
		/// collection notifies nothing.
		/// </summary>
		internal static void NotifyLinksInserted(ICollection links) {
			foreach (TreeItem link in links) {
				link.GetOwner().CreateStyle().RaiseLinkInserted(link);
			}
		}

		internal static void NotifyLinksDeleted(ICollection links) {
			foreach (TreeItem link in links) {
				link.GetOwner().CreateStyle().RaiseLinkDeleted(link);
			}
		}

		internal static void NotifyLinksUpdating(ICollection links) {
			foreach (TreeItem link in links) {
				link.GetOwner().CreateStyle().RaiseLinkUpdating(link);
			}
		}

		internal static void NotifyLinksUpdated(ICollection links) {
			foreach (TreeItem link in links) {
				link.GetOwner().CreateStyle().RaiseLinkUpdated(link);
			}
		}

		internal static void NotifyLinksReplacing(ICollection links) {
			foreach (TreeItem link in links) {
				link.GetOwner().CreateStyle().RaiseLinkReplacing(link);
			}
		}

		internal static void NotifyLinksRelinking(ICollection links) {
			foreach (TreeItem link in links) {
				link.GetOwner().CreateStyle().RaiseLinkRelinking(link);
			}
		}

		internal static void NotifyLinksDetaching(ICollection links) {
			foreach (TreeItem link in links) {
				link.GetOwner().CreateStyle().RaiseLinkDetaching(link);
			}
		}

		internal static void NotifyLinksReattaching(ICollection links) {
			foreach (TreeItem link in links) {
				link.GetOwner().CreateStyle().RaiseLinkReattaching(link);
			}
		}

		internal static void NotifyLinksRemoving(ICollection links) {
			foreach (TreeItem link in links) {
				link.GetOwner().CreateStyle().RaiseLinkRemoving(link);
			}
		}

		internal static void NotifyLinksRemoved(ICollection links) {
			foreach (TreeItem link in links) {
				link.GetOwner().CreateStyle().RaiseLinkRemoved(link);
			}
		}

		internal static void NotifyLinksChanged(ICollection links) {
			foreach (TreeItem link in links) {
				link.GetOwner().CreateStyle().RaiseLinkChanged(link);
			}
		}

		/// <summary>
		/// Same per-link routing as NotifyLinksInserted, ending at the moved hook.
		/// </summary>
		internal static void NotifyLinksMoved(ICollection links) {
			foreach (TreeItem link in links) {
				link.GetOwner().CreateStyle().RaiseLinkMoved(link);
			}
		}
	}
}
