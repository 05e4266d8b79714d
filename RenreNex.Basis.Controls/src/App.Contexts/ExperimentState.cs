/*
 * Holds the active flag for an ExperimentRunner and raises Changed every time the flag is set,
 * even if its value does not change. The runner calls Complete to mark it active and Finish to
 * mark it inactive.
 */
namespace App.Contexts
{
	using System;
	
	using Commands;
	
	/// <summary>The state of a running experiment.</summary>
	public class ExperimentState : ObservableSource
	{
		protected readonly ExperimentRunner owner;
		private bool active;
		
		public ExperimentState(ExperimentRunner owner)
			: base(owner)
		{
			this.owner = owner;
		}
		
		/// <summary>Gets whether the experiment is active.</summary>
		public override bool IsActive
		{
			get { return active; }
		}
		
		private void Activate()
		{
			active = true;
			OnChanged(EventArgs.Empty);
		}
		
		private void MarkFinished()
		{
			active = false;
			OnChanged(EventArgs.Empty);
		}
		
		private void Rewind()
		{
		}
		
		internal void Complete()
		{
			Activate();
		}
		
		internal void Finish()
		{
			MarkFinished();
		}
		
		internal void Restart()
		{
			Rewind();
		}
	}
}
