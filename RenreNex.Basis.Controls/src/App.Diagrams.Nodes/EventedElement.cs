/*
 * An expression node that carries four private events (changed, updated, removed and added), with
 * an add and a remove method for each. Each event is raised by its own protected On method, which
 * does nothing when no handler is attached. Before and after each evaluation, when a binding
 * exists, the node compares its own parameters with the binding's and stores the result as its
 * consistency.
 */
using System;
using Collections;
using Diagrams.Styles;
using ParameterSet = App.Events.IRecordIndex;

namespace App.Diagrams.Nodes
{
	/// <summary>
	/// Represents an element that raises change notifications.
	/// </summary>
	public abstract class EventedElement : ExpressionNodeBase
	{
		private event EventHandler changed;

		private event EventHandler updated;

		private event EventHandler removed;

		private event EventHandler added;

		public EventedElement (string name) : base (name)
		{
		}

		public void AddChanged (EventHandler handler)
		{
			changed += handler;
		}

		public void RemoveChanged (EventHandler handler)
		{
			changed -= handler;
		}

		public void AddUpdated (EventHandler handler)
		{
			updated += handler;
		}

		public void RemoveUpdated (EventHandler handler)
		{
			updated -= handler;
		}

		public void AddRemoved (EventHandler handler)
		{
			removed += handler;
		}

		public void RemoveRemoved (EventHandler handler)
		{
			removed -= handler;
		}

		public void AddAdded (EventHandler handler)
		{
			added += handler;
		}

		public void RemoveAdded (EventHandler handler)
		{
			added -= handler;
		}

		protected virtual void OnChanged (EventArgs e)
		{
			if (changed != null) {
				changed (this, e);
			}
		}

		protected override void OnUpdated (EventArgs e)
		{
			if (updated != null) {
				updated (this, e);
			}
		}

		protected virtual void OnRemoved (EventArgs e)
		{
			if (removed != null) {
				removed (this, e);
			}
		}

		protected virtual void OnAdded (EventArgs e)
		{
			if (added != null) {
				added (this, e);
			}
		}

		private void CheckConsistency (ParameterSet current, ParameterSet bound)
		{
			SetConsistency (RenreNex.Names.Parameters.ParameterConsistencyCheck.Compare (current, bound));
		}

		protected override void OnAfterEvaluate ()
		{
			base.OnAfterEvaluate ();
			// Without a binding there is nothing to compare against, so the consistency keeps its
			// previous value.
			if (GetBinding () != null) {
				CheckConsistency (GetParameters (), GetBinding ().GetParameters ());
			}
		}

		protected override void OnBeforeEvaluate ()
		{
			base.OnBeforeEvaluate ();
			// The same check also runs before evaluation, so the consistency matches the
			// parameters as they stand when evaluation starts.
			if (GetBinding () != null) {
				CheckConsistency (GetParameters (), GetBinding ().GetParameters ());
			}
		}
	}
}
