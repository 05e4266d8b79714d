/*
 * Defines event-argument types that carry one or two Element values, and an abstract base for
 * sources that report changes. ObservableSource keeps the ChangeTracker given at construction and
 * exposes Changed and Updated events whose handler lists are updated without locks. OnChanged and
 * OnUpdated first notify the tracker, when its IsInputChanged flag is set, and pass it a SourceRef
 * wrapping this source; only then do they invoke the subscribed handlers. The SourceRef is built
 * on first use and reused after that.
 */
using System;
using System.Threading;

namespace Commands
{
	public class PairChangeEventArgs : EventArgs
	{
		private Element first; private Element second;

		public Element First
		{
			get { return first; }
		}

		public Element Second
		{
			get { return second; }
		}

		public PairChangeEventArgs(Element aFirst, Element aSecond)
		{
			first = aFirst; second = aSecond;
		}
	}

	public class ChangeEventArgs : EventArgs
	{
		private Element value;

		public Element Value
		{
			get { return value; }
		}

		public ChangeEventArgs(Element aValue)
		{
			value = aValue;
		}
	}

	public abstract class ObservableSource
	{
		protected readonly ChangeTracker tracker;

		private EventHandler changedHandler;
		private EventHandler updatedHandler;
		private SourceRef sourceRef;

		public abstract bool IsActive { get; }

		protected ObservableSource(ChangeTracker aTracker)
		{
			this.tracker = aTracker;
		}

		public ChangeTracker Tracker
		{
			get { return tracker; }
		}

		public event EventHandler Changed
		{
			add
			{
				// Lock-free subscribe: the loop combines the new handler into the list it last
				// read and publishes it only if the field still holds that list. CompareExchange
				// returns the value it found, so a mismatch means another thread changed the field
				// first, and the loop retries from that newer list.
				EventHandler oldValue, newValue = this.changedHandler;
				do {
					oldValue = newValue;
					newValue = (EventHandler)Delegate.Combine(oldValue, value);
					newValue = Interlocked.CompareExchange(ref this.changedHandler, newValue, oldValue);
				}
				while (!ReferenceEquals(newValue, oldValue));
			}
			remove
			{
				// Same retry loop for unsubscribing; Delegate.Remove takes out the last matching
				// occurrence and leaves the list unchanged if the handler is absent.
				EventHandler oldValue, newValue = this.changedHandler;
				do {
					oldValue = newValue;
					newValue = (EventHandler)Delegate.Remove(oldValue, value);
					newValue = Interlocked.CompareExchange(ref this.changedHandler, newValue, oldValue);
				}
				while (!ReferenceEquals(newValue, oldValue));
			}
		}

		public event EventHandler Updated
		{
			add
			{
				EventHandler oldValue, newValue = this.updatedHandler;
				do {
					oldValue = newValue;
					newValue = (EventHandler)Delegate.Combine(oldValue, value);
					newValue = Interlocked.CompareExchange(ref this.updatedHandler, newValue, oldValue);
				}
				while (!ReferenceEquals(newValue, oldValue));
			}
			remove
			{
				EventHandler oldValue, newValue = this.updatedHandler;
				do {
					oldValue = newValue;
					newValue = (EventHandler)Delegate.Remove(oldValue, value);
					newValue = Interlocked.CompareExchange(ref this.updatedHandler, newValue, oldValue);
				}
				while (!ReferenceEquals(newValue, oldValue));
			}
		}

		protected virtual void OnChanged(EventArgs e)
		{
			// The tracker is told before the subscribers run, so handlers already see the
			// tracker's reaction.
			if (tracker.IsInputChanged) {
				tracker.RaiseSynchInputChanged(getSourceRef());
			}
			if (changedHandler != null) {
				changedHandler(this, e);
			}
		}

		protected virtual void OnUpdated(EventArgs e)
		{
			if (tracker.IsInputChanged) {
				tracker.RaiseSynchOutputChanged(getSourceRef());
			}
			if (updatedHandler != null) {
				updatedHandler(this, e);
			}
		}

		/// <summary>
		/// The SourceRef is created lazily on the first notification and cached, so the tracker
		/// gets the same instance for this source on every later call.
		/// </summary>
		private SourceRef getSourceRef()
		{
			if (sourceRef == null) {
				sourceRef = new SourceRef(this);
			}
			return sourceRef;
		}
	}
}
