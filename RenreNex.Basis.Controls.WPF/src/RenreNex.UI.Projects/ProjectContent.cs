using System;
using System.Collections.Generic;
using App;
using App.Layout;
using Logging;
using Modifications;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// The session of the open project: the history of its changes and its saved state (the
	/// project editor), the status shown for it, and the start and stop of its simulation, which
	/// the project's simulation runs.
	/// </summary>
	public abstract class ProjectContent : ProjectLogBase, IProjectSession
	{
		private ProjectSimulation runner;
		private ProjectModel model;
		private int holding;
		private ChangeGroup group;
		private int grouping;
		private string status;
		private EventHandler statusChanged;
		private EventHandler canStartChanged;
		private EventHandler canStopChanged;

		/// <summary>
		/// Tells that the name of the project has changed.
		/// </summary>
		protected abstract void OnNameChanged(string value);

		/// <summary>
		/// Tells that the title of the project has changed.
		/// </summary>
		protected abstract void OnDescriptionChanged(string value);

		protected override void WriteInfo(string message)
		{
			ShowStatus(message);
		}

		protected override void WriteError(string message)
		{
			ShowStatus(message);
		}

		/// <summary>
		/// Follows the name of the given model; the session records the model's changes.
		/// </summary>
		public void SetModel(ProjectModel value)
		{
			if (model != null)
			{
				model.LibraryObjects().GetName().RemoveChanged(OnModelNameChanged);
			}
			model = value;
			if (model != null)
			{
				model.History().SetEditor(this);
				model.LibraryObjects().GetName().AddChanged(OnModelNameChanged);
			}
		}

		private void OnModelNameChanged(object sender, EventArgs e)
		{
			OnNameChanged(model.Info().Name());
			OnDescriptionChanged(model.Info().Title());
		}

		/// <summary>
		/// The simulation that the session starts and stops.
		/// </summary>
		public void SetRunner(ProjectSimulation value)
		{
			if (runner != value)
			{
				if (runner != null)
				{
					runner.RemoveRunChanged(OnRunChanged);
				}
				runner = value;
				if (runner != null)
				{
					runner.AddRunChanged(OnRunChanged);
				}
				OnRunChanged(this, EventArgs.Empty);
			}
		}

		private void OnRunChanged(object sender, EventArgs e)
		{
			if (canStartChanged != null)
			{
				canStartChanged(this, e);
			}
			if (canStopChanged != null)
			{
				canStopChanged(this, e);
			}
		}

		#region Status

		/// <summary>
		/// Gets the message shown for the project, or null.
		/// </summary>
		public string GetStatus()
		{
			return status;
		}

		public void ShowStatus(string message)
		{
			status = message;
			OnStatusChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Takes the message away, if it is still the one shown.
		/// </summary>
		public void HideStatus(string message)
		{
			if (status == message)
			{
				status = null;
				OnStatusChanged(EventArgs.Empty);
			}
		}

		public void AddStatusChanged(EventHandler handler)
		{
			statusChanged += handler;
		}

		public void RemoveStatusChanged(EventHandler handler)
		{
			statusChanged -= handler;
		}

		protected virtual void OnStatusChanged(EventArgs e)
		{
			if (statusChanged != null)
			{
				statusChanged(this, e);
			}
		}

		#endregion

		#region Modified state

		public bool CanExecute()
		{
			return HasAnyModification();
		}

		/// <summary>
		/// Holds the recording and the notifications back while the project is replaced.
		/// </summary>
		public void Reset()
		{
			holding++;
			BeginUpdate();
		}

		/// <summary>
		/// Ends the hold that Reset began; the project as it now stands is what the session has.
		/// </summary>
		public void ForceExecute()
		{
			if (holding > 0)
			{
				holding--;
			}
			EndUpdate();
		}

		public void MakeUnchecked()
		{
			MarkAsSaved();
		}

		public void AddChangedHandler(EventHandler handler)
		{
			AddChanged(handler);
		}

		public void AddModifiedChanged(EventHandler handler)
		{
			AddModificationChanged(handler);
		}

		public void RemoveModifiedChanged(EventHandler handler)
		{
			RemoveModificationChanged(handler);
		}

		#endregion

		#region History

		bool IProjectSession.CanUndo()
		{
			return CanUndo;
		}

		bool IProjectSession.CanRedo()
		{
			return CanRedo;
		}

		public bool IsRecordingChanges()
		{
			return holding == 0;
		}

		/// <summary>
		/// Records the change as a step of the history: undoing the step undoes the change.
		/// </summary>
		public void AddChange(UndoableCommand change)
		{
			if (group != null)
			{
				group.Add(new ChangeStep(change));
			}
			else
			{
				Add(new ChangeStep(change));
			}
		}

		/// <summary>
		/// Begins a group of changes that the history records as one step.
		/// </summary>
		public void BeginChanges(string message)
		{
			if (grouping++ == 0)
			{
				group = new ChangeGroup(message);
			}
		}

		/// <summary>
		/// Ends the group begun by BeginChanges; the last end records the group.
		/// </summary>
		public void EndChanges(string message)
		{
			if (grouping > 0 && --grouping == 0)
			{
				ChangeGroup done = group;
				group = null;
				Add(done);
			}
		}

		public void AddCanUndoChanged(EventHandler handler)
		{
			AddUndoChanged(handler);
		}

		public void RemoveCanUndoChanged(EventHandler handler)
		{
			RemoveUndoChanged(handler);
		}

		public void AddCanRedoChanged(EventHandler handler)
		{
			AddRedoChanged(handler);
		}

		public void RemoveCanRedoChanged(EventHandler handler)
		{
			RemoveRedoChanged(handler);
		}

		#endregion

		#region Saving and editing

		bool IProjectSession.CanSaveAll()
		{
			return CanSaveAll;
		}

		public void AddCanSaveAllChanged(EventHandler handler)
		{
			AddSaveChanged(handler);
		}

		public void RemoveCanSaveAllChanged(EventHandler handler)
		{
			RemoveSaveChanged(handler);
		}

		/// <summary>
		/// The model may be edited unless its simulation is running.
		/// </summary>
		public bool CanEdit
		{
			get { return runner == null || !runner.CanRun(); }
		}

		#endregion

		#region Simulation

		/// <summary>
		/// The session of the simulation is this session.
		/// </summary>
		public object GetSimulation()
		{
			return this;
		}

		public bool CanRunSimulation()
		{
			return runner != null && !runner.CanRun();
		}

		public void RunSimulation()
		{
			if (CanRunSimulation())
			{
				runner.RequestClose();
			}
		}

		public bool CanStopSimulation()
		{
			return runner != null && runner.CanRun();
		}

		public void StopSimulation()
		{
			if (CanStopSimulation())
			{
				runner.RequestRun();
			}
		}

		public void AddCanRunSimulationChanged(EventHandler handler)
		{
			canStartChanged += handler;
		}

		public void RemoveCanRunSimulationChanged(EventHandler handler)
		{
			canStartChanged -= handler;
		}

		public void AddCanStopSimulationChanged(EventHandler handler)
		{
			canStopChanged += handler;
		}

		public void RemoveCanStopSimulationChanged(EventHandler handler)
		{
			canStopChanged -= handler;
		}

		bool IProjectSession.CanStart()
		{
			return CanRunSimulation();
		}

		void IProjectSession.Start()
		{
			RunSimulation();
		}

		bool IProjectSession.CanStop()
		{
			return CanStopSimulation();
		}

		void IProjectSession.Stop()
		{
			StopSimulation();
		}

		void IProjectSession.AddCanStartChanged(EventHandler handler)
		{
			canStartChanged += handler;
		}

		void IProjectSession.AddCanStopChanged(EventHandler handler)
		{
			canStopChanged += handler;
		}

		#endregion

		/// <summary>
		/// Changes recorded as one step: undone last first, redone first first.
		/// </summary>
		private class ChangeGroup : SelectionBase
		{
			private readonly string message;
			private readonly List<SelectionBase> steps = new List<SelectionBase>();

			public ChangeGroup(string message)
			{
				this.message = message;
			}

			public void Add(SelectionBase step)
			{
				steps.Add(step);
			}

			public override void Undo()
			{
				for (int i = steps.Count - 1; i >= 0; i--)
				{
					steps[i].Undo();
				}
			}

			public override void Redo()
			{
				foreach (SelectionBase step in steps)
				{
					step.Redo();
				}
			}

			public override bool GetIsEmpty()
			{
				return steps.Count == 0;
			}

			public override string ToString()
			{
				return message;
			}
		}

		/// <summary>
		/// A change of the editors recorded in the history.
		/// </summary>
		private class ChangeStep : SelectionBase
		{
			private readonly UndoableCommand change;

			public ChangeStep(UndoableCommand change)
			{
				this.change = change;
			}

			public override void Undo()
			{
				change.Undo();
			}

			public override void Redo()
			{
				change.Redo();
			}
		}
	}
}
