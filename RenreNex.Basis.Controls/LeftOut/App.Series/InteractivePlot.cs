/*
 * Adds a second frozen flag and separate handler lists, hiding PlotControl's members of the same
 * names with new. Because these are hidden rather than overridden, PlotControl's own code still
 * calls its own SetFrozen, OnPrecisionChanging and OnEnabledChanging. The versions here run only
 * through an InteractivePlot reference or from this class.
 */
using System;

using Captions;
using Flows;

namespace App.Series
{
	public class InteractivePlot : PlotControl
	{
		private bool isFrozen;
		private EventHandler activatedHandlers;
		private EventHandler refreshedHandlers;

		/// <summary>
		/// Returns the isFrozen flag that SetFrozen stores.
		/// </summary>
		public new bool Resume()
		{
			return isFrozen;
		}

		/// <summary>
		/// On an actual change it raises the AddActivated handlers, refreshes, stores the flag,
		/// freezes or unfreezes the state tracker, measures, and then raises the AddRefreshed
		/// handlers. The state tracker must implement IFreezable, or the cast throws.
		/// </summary>
		public new void SetFrozen(bool value)
		{
			if (isFrozen != value)
			{
				OnChanging(EventArgs.Empty);
				Refresh();
				isFrozen = value;
				if (isFrozen)
				{
					((IFreezable)stateTracker).Freeze();
				}
				else
				{
					((IFreezable)stateTracker).Unfreeze();
				}
				Measure();
				OnPrecisionChanging(EventArgs.Empty);
			}
		}

		public new void AddActivated(EventHandler handler)
		{
			activatedHandlers += handler;
		}

		public new void RemoveActivated(EventHandler handler)
		{
			activatedHandlers -= handler;
		}

		public new void AddRefreshed(EventHandler handler)
		{
			refreshedHandlers += handler;
		}

		public new void RemoveRefreshed(EventHandler handler)
		{
			refreshedHandlers -= handler;
		}

		protected new virtual void OnChanging(EventArgs e)
		{
			if (activatedHandlers != null)
			{
				activatedHandlers(this, e);
			}
		}

		protected new virtual void OnPrecisionChanging(EventArgs e)
		{
			if (refreshedHandlers != null)
			{
				refreshedHandlers(this, e);
			}
		}

		/// <summary>
		/// Separate from PlotControl.Refreshed; only OnEnabledChanging in this class raises it.
		/// </summary>
		public new event EventHandler Refreshed;

		public event EventHandler Moved;

		protected new virtual void OnEnabledChanging(EventArgs e)
		{
			if (Refreshed != null)
			{
				Refreshed(this, e);
			}
		}

		protected new virtual void OnVisibleChanging(EventArgs e)
		{
			if (Moved != null)
			{
				Moved(this, e);
			}
		}
	}
}
