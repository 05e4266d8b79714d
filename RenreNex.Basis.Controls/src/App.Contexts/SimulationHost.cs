/*
 * Owns an element's current simulation model and the ExperimentRunner tracker built for it.
 * GetOrCreateState rebuilds both when the model is missing, the owner is modified, the tracker is
 * missing or uses another sort mode, or the model was invalidated. A change of settings alone
 * replaces only the tracker. Model swaps go through SetModel, which raises ModelChanging and
 * ModelChanged around the disposal of the old model.
 */
namespace App.Contexts
{
	using System;
	using System.Diagnostics;
	
	using RenreNex.Lang.Simulations;
	
	using Commands;
	
	/// <summary>Hosts the simulation model of an element.</summary>
	public class SimulationHost : Commands.Element
	{
		private SimulationModel model;
		private bool modelInvalidated;
		
		public SimulationHost(BindingBase owner)
			: base(owner)
		{
		}
		
		/// <summary>Raised when the simulation has started.</summary>
		public event EventHandler Started;
		
		/// <summary>Raised when the simulation has stopped.</summary>
		public event EventHandler Stopped;
		
		/// <summary>Raised before the model changes.</summary>
		public event EventHandler ModelChanging;
		
		/// <summary>Raised after the model has changed.</summary>
		public event EventHandler ModelChanged;
		
		protected virtual void OnStarted(EventArgs e)
		{
			if (Started != null)
			{
				Started(this, e);
			}
		}
		
		protected virtual void OnStopped(EventArgs e)
		{
			if (Stopped != null)
			{
				Stopped(this, e);
			}
		}
		
		/// <summary>Gets the current simulation model.</summary>
		public SimulationModel CurrentModel
		{
			get { return model; }
		}
		
		private void SetModel(SimulationModel value)
		{
			// Setting the same instance does nothing: no events are raised and nothing is
			// disposed.
			if (model != value)
			{
				// Fires while the old model is still in place and not yet disposed.
				OnModelChanging(EventArgs.Empty);
				
				if (model != null)
				{
					((IDisposable)model).Dispose();
				}
				
				model = value;
				OnModelChanged(EventArgs.Empty);
			}
		}
		
		private void PrepareModel(SortMode mode, string name)
		{
			if (Owner != null)
			{
				Owner.Commit();
			}
			
			SetModel(null);
		}
		
		private void ReleaseModel()
		{
			if (Owner != null)
			{
				Owner.Commit();
			}
			
			SetModel(null);
		}
		
		protected virtual void OnModelChanging(EventArgs e)
		{
			if (ModelChanging != null)
			{
				ModelChanging(this, e);
			}
		}
		
		protected virtual void OnModelChanged(EventArgs e)
		{
			if (ModelChanged != null)
			{
				ModelChanged(this, e);
			}
		}
		
		private void CreateTracker(ListSettings settings, SortMode mode)
		{
			base.SetTracker(new ExperimentRunner(this, settings, mode));
		}
		
		/// <summary>Returns the experiment runner, creating it when needed.</summary>
		public override ChangeTracker GetOrCreateState(ListSettings settings, SortMode mode, string name)
		{
			// Callers must only request a tracker while the host is ready and not running.
			Trace.Assert(IsReady && !IsRunning, "this.IsReady && (! this.IsRunning)");
			
			if (CurrentModel == null
				|| Owner.IsModified
				|| Tracker == null
				|| Tracker.Mode != mode
				|| modelInvalidated)
			{
				PrepareModel(mode, name);
				CreateTracker(settings, mode);
			}
			else if (Tracker.Settings != settings)
			{
				// When the mode matches and the model is valid but the settings differ, the model
				// is kept and only a new runner is built.
				CreateTracker(settings, mode);
			}
			
			// Cleared on every call, so one invalidation forces at most one rebuild.
			modelInvalidated = false;
			return Tracker;
		}
		
		/// <summary>Releases the model and the experiment runner.</summary>
		public override void ResetState()
		{
			if (Owner != null)
			{
				Owner.Commit();
			}
			
			ReleaseModel();
			base.SetTracker(null);
		}
	}
}
