using System;
using System.Collections.Generic;
using RenreNex.UI.Projects;

namespace Modifications
{
	/// <summary>
	/// The history of the project's changes: undo, redo and the saved state, and the start and stop
	/// of the simulation that the project runs.
	/// </summary>
	public class ProjectEditor
	{
		/// <summary>
		/// The recorded steps, oldest first.
		/// </summary>
		private readonly List<SelectionBase> steps = new List<SelectionBase>();

		/// <summary>
		/// The number of steps that are applied; the steps from here on can be redone.
		/// </summary>
		private int position;

		/// <summary>
		/// The position at the last save, or -1 when the saved state is no longer in the history.
		/// </summary>
		private int savedPosition;

		/// <summary>
		/// The nesting of BeginUpdate calls; notifications wait until it returns to zero.
		/// </summary>
		private int updating;

		private ProjectEditor parent;
		private ProjectSimulation runner;

		private EventHandler changed;
		private EventHandler undoChanged;
		private EventHandler redoChanged;
		private EventHandler saveChanged;
		private EventHandler modificationChanged;

		/// <summary>
		/// Raised when the primary action, undo, may have become available or unavailable.
		/// </summary>
		public event EventHandler PrimaryStateChanged;

		/// <summary>
		/// Raised when the secondary action, redo, may have become available or unavailable.
		/// </summary>
		public event EventHandler SecondaryStateChanged;

		/// <summary>
		/// Raised when the simulation can start or can no longer start.
		/// </summary>
		public event EventHandler CanStartChanged;

		/// <summary>
		/// Raised when the simulation can stop or can no longer stop.
		/// </summary>
		public event EventHandler CanStopChanged;

		/// <summary>
		/// Creates an editor that is its own parent.
		/// </summary>
		public ProjectEditor()
		{
			this.parent = this;
		}

		/// <summary>
		/// Creates an editor that reports to the given parent editor.
		/// </summary>
		public ProjectEditor(ProjectEditor parent)
		{
			this.parent = parent ?? this;
		}

		/// <summary>
		/// The editor that holds the project's history; a top editor is its own parent.
		/// </summary>
		public ProjectEditor Parent
		{
			get
			{
				return parent;
			}
		}

		/// <summary>
		/// The simulation that Start and Stop act on.
		/// </summary>
		public ProjectSimulation Runner
		{
			get
			{
				return runner;
			}
			set
			{
				if (runner != value)
				{
					if (runner != null)
					{
						runner.UnsubscribeResetAllowedChanged(OnResetAllowedChanged);
					}
					runner = value;
					if (runner != null)
					{
						runner.SubscribeResetAllowedChanged(OnResetAllowedChanged);
					}
					OnResetAllowedChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Whether there is a step to undo.
		/// </summary>
		public bool CanUndo
		{
			get
			{
				return position > 0 && steps[position - 1].AllowUndo;
			}
		}

		/// <summary>
		/// Whether there is a step to redo.
		/// </summary>
		public bool CanRedo
		{
			get
			{
				return position < steps.Count && steps[position].AllowRedo;
			}
		}

		/// <summary>
		/// Whether the project has changes to save.
		/// </summary>
		public bool CanSaveAll
		{
			get
			{
				return HasAnyModification();
			}
		}

		/// <summary>
		/// Whether the simulation can be started.
		/// </summary>
		public bool CanStart
		{
			get
			{
				return runner != null && !runner.IsResetAllowed;
			}
		}

		/// <summary>
		/// Whether the running simulation can be stopped.
		/// </summary>
		public bool CanStop
		{
			get
			{
				return runner != null && runner.IsResetAllowed;
			}
		}

		/// <summary>
		/// Returns true when the project differs from its saved state.
		/// </summary>
		public bool HasAnyModification()
		{
			return position != savedPosition;
		}

		/// <summary>
		/// Records a step that has just been applied. The steps that could be redone are dropped,
		/// and a step that changes nothing is not kept.
		/// </summary>
		public void Add(SelectionBase step)
		{
			// The changes made while the project is reloaded are not edits.
			if (step == null || step.GetIsEmpty() || updating > 0)
			{
				return;
			}
			if (position < steps.Count)
			{
				steps.RemoveRange(position, steps.Count - position);
				if (savedPosition > position)
				{
					savedPosition = -1;
				}
			}
			steps.Add(step);
			position = steps.Count;
			Notify();
		}


		/// <summary>
		/// Undoes the last applied step.
		/// </summary>
		public void Undo()
		{
			if (CanUndo)
			{
				position--;
				steps[position].Undo();
				Notify();
			}
		}

		/// <summary>
		/// Redoes the first undone step.
		/// </summary>
		public void Redo()
		{
			if (CanRedo)
			{
				steps[position].Redo();
				position++;
				Notify();
			}
		}

		/// <summary>
		/// The primary action is undo.
		/// </summary>
		public void ExecutePrimary()
		{
			Undo();
		}

		/// <summary>
		/// The secondary action is redo.
		/// </summary>
		public void ExecuteSecondary()
		{
			Redo();
		}

		public bool CanExecutePrimary()
		{
			return CanUndo;
		}

		public bool CanExecuteSecondary()
		{
			return CanRedo;
		}

		/// <summary>
		/// The current state becomes the saved one.
		/// </summary>
		public void MarkAsSaved()
		{
			savedPosition = position;
			Notify();
		}

		/// <summary>
		/// Starts the simulation.
		/// </summary>
		public void Start()
		{
			if (CanStart)
			{
				runner.TryStartSimulation();
			}
		}

		/// <summary>
		/// Stops the simulation.
		/// </summary>
		public void Stop()
		{
			if (CanStop)
			{
				runner.ResetModel();
			}
		}

		/// <summary>
		/// Holds the notifications back until the matching EndUpdate.
		/// </summary>
		public void BeginUpdate()
		{
			updating++;
		}

		/// <summary>
		/// Ends an update; the last one sends the notifications.
		/// </summary>
		public void EndUpdate()
		{
			if (updating > 0)
			{
				updating--;
			}
			Notify();
		}

		/// <summary>
		/// Takes the project as it now stands, after it was made or read again, as the saved one
		/// with no history, and tells the listeners.
		/// </summary>
		public void Refresh()
		{
			steps.Clear();
			position = 0;
			savedPosition = 0;
			Notify();
		}

		/// <summary>
		/// Tells the listeners that the history or the saved state may have changed; held back
		/// during an update.
		/// </summary>
		private void Notify()
		{
			if (updating > 0)
			{
				return;
			}
			undoChanged?.Invoke(this, EventArgs.Empty);
			redoChanged?.Invoke(this, EventArgs.Empty);
			saveChanged?.Invoke(this, EventArgs.Empty);
			modificationChanged?.Invoke(this, EventArgs.Empty);
			PrimaryStateChanged?.Invoke(this, EventArgs.Empty);
			SecondaryStateChanged?.Invoke(this, EventArgs.Empty);
			changed?.Invoke(this, EventArgs.Empty);
		}

		public void AddChanged(EventHandler value)
		{
			changed += value;
		}

		public void RemoveChanged(EventHandler value)
		{
			changed -= value;
		}

		public void AddUndoChanged(EventHandler value)
		{
			undoChanged += value;
		}

		public void RemoveUndoChanged(EventHandler value)
		{
			undoChanged -= value;
		}

		public void AddRedoChanged(EventHandler value)
		{
			redoChanged += value;
		}

		public void RemoveRedoChanged(EventHandler value)
		{
			redoChanged -= value;
		}

		public void AddSaveChanged(EventHandler value)
		{
			saveChanged += value;
		}

		public void RemoveSaveChanged(EventHandler value)
		{
			saveChanged -= value;
		}

		public void AddModificationChanged(EventHandler value)
		{
			modificationChanged += value;
		}

		public void RemoveModificationChanged(EventHandler value)
		{
			modificationChanged -= value;
		}

		private void OnResetAllowedChanged(object sender, EventArgs e)
		{
			CanStartChanged?.Invoke(this, e);
			CanStopChanged?.Invoke(this, e);
		}
	}
}
