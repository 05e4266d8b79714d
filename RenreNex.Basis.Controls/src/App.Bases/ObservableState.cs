/*
 * Holds two observable values, an OwnerHandle status and a Point location, and raises a separate
 * F# event when either one changes. SetStatus and SetLocation store a new value only when it
 * differs from the current one under F# generic equality. When it differs, each setter first
 * triggers its event and then calls its virtual hook. The explicit IChangeNotifier members map
 * Owner and Changed to the status, and State and StateChanged to the location. Interface writes go
 * through the same setters, so they raise the same events. An instance starts as BackgroundInput
 * at (0, 0).
 */
using System;
using App.Contracts;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace App.Bases
{
	[Serializable]
	public class ObservableState : IChangeNotifier
	{
		/// <summary>
		/// A state that starts out taking background input at the origin.
		/// </summary>
		public ObservableState()
		{
			// Both events are created here, before any caller can subscribe through Publish, so
			// the getters below never see them null.
			StatusChangedEvent = new FSharpEvent<EventHandler, EventArgs>();
			LocationChangedEvent = new FSharpEvent<EventHandler, EventArgs>();
			CurrentStatus = OwnerHandle.BackgroundInput;
			CurrentLocation = new Point(0.0, 0.0);
		}

		/// <summary>
		/// Empty overridable hook that SetStatus calls only after StatusChanged subscribers have
		/// run, so an override sees the new value already stored.
		/// </summary>
		public virtual void OnStatusChanged(EventArgs e)
		{
		}

		public virtual void OnLocationChanged(EventArgs e)
		{
		}

		internal FSharpEvent<EventHandler, EventArgs> StatusChangedEvent;

		internal FSharpEvent<EventHandler, EventArgs> LocationChangedEvent;

		internal OwnerHandle CurrentStatus;

		internal Point CurrentLocation;

		public IEvent<EventHandler, EventArgs> StatusChanged()
		{
			return StatusChangedEvent.Publish;
		}

		public OwnerHandle GetStatus()
		{
			return CurrentStatus;
		}

		public void SetStatus(OwnerHandle value)
		{
			OwnerHandle status = CurrentStatus;
			// An equal value is a no-op, so setting Connected twice in a row raises StatusChanged
			// once and calls the hook once.
			if (!status.Equals(value, LanguagePrimitives.GenericEqualityComparer))
			{
				CurrentStatus = value;
				// The event fires before the hook, so external handlers run ahead of any subclass
				// override.
				StatusChangedEvent.Trigger(this, EventArgs.Empty);
				OnStatusChanged(EventArgs.Empty);
			}
		}

		public IEvent<EventHandler, EventArgs> LocationChanged()
		{
			return LocationChangedEvent.Publish;
		}

		public Point GetLocation()
		{
			return CurrentLocation;
		}

		public void SetLocation(Point value)
		{
			Point location = CurrentLocation;
			// Points are compared with generic equality, so setting (0.0, 0.0) on a fresh instance
			// raises nothing.
			if (!location.Equals(value, LanguagePrimitives.GenericEqualityComparer))
			{
				CurrentLocation = value;
				LocationChangedEvent.Trigger(this, EventArgs.Empty);
				OnLocationChanged(EventArgs.Empty);
			}
		}

		OwnerHandle IChangeNotifier.Owner()
		{
			return CurrentStatus;
		}

		void IChangeNotifier.Owner(OwnerHandle value)
		{
			// Routed through SetStatus rather than the field so that interface callers still
			// trigger the status event.
			SetStatus(value);
		}

		IEvent<EventHandler, EventArgs> IChangeNotifier.Changed()
		{
			// Changed is the status event, while StateChanged below is the location event.
			return StatusChangedEvent.Publish;
		}

		Point IChangeNotifier.State()
		{
			return CurrentLocation;
		}

		void IChangeNotifier.State(Point value)
		{
			SetLocation(value);
		}

		IEvent<EventHandler, EventArgs> IChangeNotifier.StateChanged()
		{
			return LocationChangedEvent.Publish;
		}

		internal bool MatchesStatus(OwnerHandle status)
		{
			// The switch looks at the argument's tag, not at its full value, and compares the
			// current status with one fixed case per tag; for example, tag 4 yields true only when
			// the current status is Connected.
			switch (status.Tag)
			{
			case 1:
				return CurrentStatus.Equals(OwnerHandle.Inactive, LanguagePrimitives.GenericEqualityComparer);
			case 2:
				return CurrentStatus.Equals(OwnerHandle.Connecting, LanguagePrimitives.GenericEqualityComparer);
			case 3:
				return CurrentStatus.Equals(OwnerHandle.ConnectionFailure, LanguagePrimitives.GenericEqualityComparer);
			case 4:
				return CurrentStatus.Equals(OwnerHandle.Connected, LanguagePrimitives.GenericEqualityComparer);
			case 5:
				return CurrentStatus.Equals(OwnerHandle.Connecting, LanguagePrimitives.GenericEqualityComparer);
			default:
				// Tag 0 and any unlisted tag accept either of the two input states.
				if (CurrentStatus.Equals(OwnerHandle.BackgroundInput, LanguagePrimitives.GenericEqualityComparer))
				{
					return true;
				}
				return CurrentStatus.Equals(OwnerHandle.ForegroundInput, LanguagePrimitives.GenericEqualityComparer);
			}
		}

		internal bool IsDefaultState()
		{
			// Returns true for Connecting, ConnectionFailure or ForegroundInput, so a freshly
			// constructed instance in BackgroundInput returns false.
			if (CurrentStatus.Equals(OwnerHandle.Connecting, LanguagePrimitives.GenericEqualityComparer) || CurrentStatus.Equals(OwnerHandle.ConnectionFailure, LanguagePrimitives.GenericEqualityComparer))
			{
				return true;
			}
			return CurrentStatus.Equals(OwnerHandle.ForegroundInput, LanguagePrimitives.GenericEqualityComparer);
		}
	}
}
