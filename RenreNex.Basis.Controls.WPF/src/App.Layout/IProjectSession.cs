using System;

namespace App.Layout
{
	/// <summary>
	/// The session of an open project: its modified state, its undo history, saving, editing
	/// and the run of its simulation. The session of the simulation (GetSimulation) is a session
	/// too, whose start and stop are Start and Stop.
	/// </summary>
	public interface IProjectSession : IDisposable
	{
		#region Modified state

		/// <summary>
		/// Returns whether the project has changes not yet saved.
		/// </summary>
		bool CanExecute();

		/// <summary>
		/// Holds the recording of changes back while the project is replaced.
		/// </summary>
		void Reset();

		/// <summary>
		/// Ends the hold begun by Reset.
		/// </summary>
		void ForceExecute();

		/// <summary>
		/// Clears the modified mark without touching the history.
		/// </summary>
		void MakeUnchecked();

		/// <summary>
		/// Tells the handlers of the modified state that it may have changed.
		/// </summary>
		void Refresh();

		void AddChangedHandler(EventHandler handler);

		void AddModifiedChanged(EventHandler handler);

		void RemoveModifiedChanged(EventHandler handler);

		#endregion

		#region History

		bool CanUndo();

		bool CanRedo();

		void Undo();

		void Redo();

		/// <summary>
		/// Returns whether changes are being recorded in the history.
		/// </summary>
		bool IsRecordingChanges();

		/// <summary>
		/// Records a change in the history.
		/// </summary>
		void AddChange(UndoableCommand change);

		void AddCanUndoChanged(EventHandler handler);

		void RemoveCanUndoChanged(EventHandler handler);

		void AddCanRedoChanged(EventHandler handler);

		void RemoveCanRedoChanged(EventHandler handler);

		#endregion

		#region Saving and editing

		bool CanSaveAll();

		void AddCanSaveAllChanged(EventHandler handler);

		void RemoveCanSaveAllChanged(EventHandler handler);

		/// <summary>
		/// Gets whether the model may be edited now.
		/// </summary>
		bool CanEdit { get; }

		#endregion

		#region Simulation

		/// <summary>
		/// Returns the session of the simulation.
		/// </summary>
		object GetSimulation();

		bool CanRunSimulation();

		void RunSimulation();

		bool CanStopSimulation();

		void StopSimulation();

		void AddCanRunSimulationChanged(EventHandler handler);

		void RemoveCanRunSimulationChanged(EventHandler handler);

		void AddCanStopSimulationChanged(EventHandler handler);

		void RemoveCanStopSimulationChanged(EventHandler handler);

		bool CanStart();

		void Start();

		bool CanStop();

		void Stop();

		void AddCanStartChanged(EventHandler handler);

		void AddCanStopChanged(EventHandler handler);

		#endregion
	}
}
