using System;
using System.Windows.Input;
using RenreNex.UI.Projects;

namespace App.Selection
{
	public partial class ControlAdapter
	{
		/// <summary>
		/// The factor of one zoom step, and the bounds the zoom stays within.
		/// </summary>
		private const double ZoomStep = 1.25;
		private const double MinZoom = 0.25;
		private const double MaxZoom = 4.0;

		private EventHandler exportableChanged;
		private EventHandler zoomInChanged;
		private EventHandler zoomOutChanged;
		private EventHandler printChanged;
		private EventHandler cutChanged;
		private EventHandler copyChanged;
		private EventHandler pasteChanged;
		private EventHandler deleteChanged;
		private EventHandler undoChanged;
		private EventHandler redoChanged;
		private ICommand cutCommand;
		private ICommand copyCommand;
		private ICommand pasteCommand;
		private ICommand deleteCommand;
		private ICommand selectAllCommand;
		private bool isEditing;
		private bool isProcessing;
		private bool undoBlocked;
		private bool redoBlocked;

		/// <summary>
		/// Raised when an edit of the page starts or ends.
		/// </summary>
		public event EventHandler EditingChanged;

		/// <summary>
		/// Raised when a long operation of the page starts or ends.
		/// </summary>
		public event EventHandler ProcessingChanged;

		public ICommand CutCommand
		{
			get
			{
				return cutCommand ?? (cutCommand = new EditCommand(this, a => a.CanCut, a => a.Cut()));
			}
		}

		public ICommand CopyCommand
		{
			get
			{
				return copyCommand ?? (copyCommand = new EditCommand(this, a => a.CanCopy, a => a.Copy()));
			}
		}

		public ICommand PasteCommand
		{
			get
			{
				return pasteCommand ?? (pasteCommand = new EditCommand(this, a => a.CanPaste, a => a.Paste()));
			}
		}

		public ICommand DeleteCommand
		{
			get
			{
				return deleteCommand ?? (deleteCommand = new EditCommand(this, a => a.CanDelete, a => a.Delete()));
			}
		}

		public ICommand SelectAllCommand
		{
			get
			{
				return selectAllCommand ?? (selectAllCommand = new EditCommand(this, a => a.CanSelectAll, a => a.SelectAll()));
			}
		}

		/// <summary>
		/// Whether a page is selected while the events are on.
		/// </summary>
		private bool HasSelectedProject
		{
			get
			{
				return this.IsOpen && this.SelectedProject != null;
			}
		}

		public bool CanPaste
		{
			get
			{
				return this.HasSelectedProject && this.SelectedProject.CanPaste;
			}
		}

		public bool CanDelete
		{
			get
			{
				return this.HasSelectedProject && this.SelectedProject.CanDelete;
			}
		}

		public bool CanSelectAll
		{
			get
			{
				return this.HasSelectedProject && this.SelectedProject.CanSelectAll;
			}
		}

		public bool CanPrint
		{
			get
			{
				return this.HasSelectedProject && this.SelectedProject.CanPrint;
			}
		}

		public bool CanExport
		{
			get
			{
				return this.HasSelectedProject && this.SelectedProject.CanExport;
			}
		}

		/// <summary>
		/// The header of the export command of the selected page, or null.
		/// </summary>
		public string ExportTitle()
		{
			return this.HasSelectedProject ? this.SelectedProject.ExportTitle : null;
		}

		public bool CanZoomIn
		{
			get
			{
				return this.CanZoom && this.Zoom * ZoomStep <= MaxZoom;
			}
		}

		public bool CanZoomOut
		{
			get
			{
				return this.CanZoom && this.Zoom / ZoomStep >= MinZoom;
			}
		}

		/// <summary>
		/// Whether undo is held back while the page is being edited.
		/// </summary>
		public bool IsUndoBlocked
		{
			get
			{
				return undoBlocked || isEditing;
			}
		}

		/// <summary>
		/// Whether redo is held back while the page is being edited.
		/// </summary>
		public bool IsRedoBlocked
		{
			get
			{
				return redoBlocked || isEditing;
			}
		}

		public bool IsEditing
		{
			get
			{
				return isEditing;
			}
		}

		public bool IsProcessing
		{
			get
			{
				return isProcessing;
			}
		}

		/// <summary>
		/// Marks the start or the end of an edit; undo and redo wait for its end.
		/// </summary>
		public void SetEditing(bool value)
		{
			if (isEditing != value)
			{
				isEditing = value;
				EditingChanged?.Invoke(this, EventArgs.Empty);
				undoChanged?.Invoke(this, EventArgs.Empty);
				redoChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public void Cut()
		{
			if (this.CanCut)
			{
				this.SelectedProject.Cut();
				RaiseEditStateChanged();
			}
		}

		public void Copy()
		{
			if (this.CanCopy)
			{
				this.SelectedProject.Copy();
				RaiseEditStateChanged();
			}
		}

		public void Paste()
		{
			if (this.CanPaste)
			{
				this.SelectedProject.Paste();
				RaiseEditStateChanged();
			}
		}

		public void Delete()
		{
			if (this.CanDelete)
			{
				this.SelectedProject.Delete();
				RaiseEditStateChanged();
			}
		}

		public void SelectAll()
		{
			if (this.CanSelectAll)
			{
				this.SelectedProject.SelectAll();
				RaiseEditStateChanged();
			}
		}

		/// <summary>
		/// Scales the selected page up by one step.
		/// </summary>
		public void ZoomIn()
		{
			if (this.CanZoomIn)
			{
				this.Zoom = this.Zoom * ZoomStep;
				RaiseZoomStateChanged();
			}
		}

		/// <summary>
		/// Scales the selected page down by one step.
		/// </summary>
		public void ZoomOut()
		{
			if (this.CanZoomOut)
			{
				this.Zoom = this.Zoom / ZoomStep;
				RaiseZoomStateChanged();
			}
		}

		/// <summary>
		/// Exports the selected page as its export title says.
		/// </summary>
		public void Export(ProjectForm form)
		{
			if (this.CanExport)
			{
				this.SelectedProject.Export(form);
			}
		}

		/// <summary>
		/// The element of the selected page that the editors work on, or null.
		/// </summary>
		public object ActiveDiagram
		{
			get
			{
				return this.HasSelectedProject ? this.SelectedProject.ActiveDiagram : null;
			}
		}

		/// <summary>
		/// Makes the adapter, and so its selected page, the active one.
		/// </summary>
		public void Activate()
		{
			this.IsActive = true;
			this.RefreshTabStates();
		}

		public void Deactivate()
		{
			this.IsActive = false;
		}

		/// <summary>
		/// Leaves no tab selected.
		/// </summary>
		public void ResetTab()
		{
			this.SelectedIndex = -1;
		}

		public void SetSelectedIndex(int index)
		{
			this.SelectedIndex = index;
		}

		/// <summary>
		/// Refreshes every page.
		/// </summary>
		public void Update()
		{
			this.RefreshAllProjects();
			this.UpdateCommands();
		}

		/// <summary>
		/// Lets the selected page finish the edit in progress, before a save.
		/// </summary>
		public void CommitChanges()
		{
			if (this.HasSelectedProject)
			{
				this.SelectedProject.Validate();
			}
			SetEditing(false);
		}

		/// <summary>
		/// Removes the last tab and releases its page.
		/// </summary>
		public void DestroyDiagram()
		{
			int count = this.TabControl.Items.Count;
			if (count > 0)
			{
				Avalonia.Controls.TabItem item = (Avalonia.Controls.TabItem)this.TabControl.Items[count - 1];
				ITabPage page = item.Tag as ITabPage;
				if (page != null)
				{
					this.DetachProject(page);
				}
				this.TabControl.Items.RemoveAt(count - 1);
				(page as IDisposable)?.Dispose();
			}
		}

		/// <summary>
		/// Tells the listeners that the edit, zoom and export commands may have changed.
		/// </summary>
		public void UpdateCommands()
		{
			RaiseEditStateChanged();
			RaiseZoomStateChanged();
			exportableChanged?.Invoke(this, EventArgs.Empty);
			printChanged?.Invoke(this, EventArgs.Empty);
		}

		private void RaiseEditStateChanged()
		{
			cutChanged?.Invoke(this, EventArgs.Empty);
			copyChanged?.Invoke(this, EventArgs.Empty);
			pasteChanged?.Invoke(this, EventArgs.Empty);
			deleteChanged?.Invoke(this, EventArgs.Empty);
			undoChanged?.Invoke(this, EventArgs.Empty);
			redoChanged?.Invoke(this, EventArgs.Empty);
			(cutCommand as EditCommand)?.RaiseCanExecuteChanged();
			(copyCommand as EditCommand)?.RaiseCanExecuteChanged();
			(pasteCommand as EditCommand)?.RaiseCanExecuteChanged();
			(deleteCommand as EditCommand)?.RaiseCanExecuteChanged();
			(selectAllCommand as EditCommand)?.RaiseCanExecuteChanged();
		}

		private void RaiseZoomStateChanged()
		{
			zoomInChanged?.Invoke(this, EventArgs.Empty);
			zoomOutChanged?.Invoke(this, EventArgs.Empty);
		}

		public void AddSelectionChanged(EventHandler handler)
		{
			this.SelectionChanged += handler;
		}

		public void RemoveSelectionChanged(EventHandler handler)
		{
			this.SelectionChanged -= handler;
		}

		public void AddContentChanged(EventHandler handler)
		{
			this.ContentChanged += handler;
		}

		public void RemoveContentChanged(EventHandler handler)
		{
			this.ContentChanged -= handler;
		}

		public void AddExportableChanged(EventHandler handler)
		{
			exportableChanged += handler;
		}

		public void RemoveExportableChanged(EventHandler handler)
		{
			exportableChanged -= handler;
		}

		public void AddZoomInChanged(EventHandler handler)
		{
			zoomInChanged += handler;
		}

		public void RemoveZoomInChanged(EventHandler handler)
		{
			zoomInChanged -= handler;
		}

		public void AddZoomOutChanged(EventHandler handler)
		{
			zoomOutChanged += handler;
		}

		public void RemoveZoomOutChanged(EventHandler handler)
		{
			zoomOutChanged -= handler;
		}

		public void AddPrintChanged(EventHandler handler)
		{
			printChanged += handler;
		}

		public void RemovePrintChanged(EventHandler handler)
		{
			printChanged -= handler;
		}

		public void AddCutChanged(EventHandler handler)
		{
			cutChanged += handler;
		}

		public void RemoveCutChanged(EventHandler handler)
		{
			cutChanged -= handler;
		}

		public void AddCopyChanged(EventHandler handler)
		{
			copyChanged += handler;
		}

		public void RemoveCopyChanged(EventHandler handler)
		{
			copyChanged -= handler;
		}

		public void AddPasteChanged(EventHandler handler)
		{
			pasteChanged += handler;
		}

		public void RemovePasteChanged(EventHandler handler)
		{
			pasteChanged -= handler;
		}

		public void AddDeleteChanged(EventHandler handler)
		{
			deleteChanged += handler;
		}

		public void RemoveDeleteChanged(EventHandler handler)
		{
			deleteChanged -= handler;
		}

		public void AddUndoChanged(EventHandler handler)
		{
			undoChanged += handler;
		}

		public void RemoveUndoChanged(EventHandler handler)
		{
			undoChanged -= handler;
		}

		public void AddRedoChanged(EventHandler handler)
		{
			redoChanged += handler;
		}

		public void RemoveRedoChanged(EventHandler handler)
		{
			redoChanged -= handler;
		}

		/// <summary>
		/// A command of the selected page that can run while the page allows it.
		/// </summary>
		private sealed class EditCommand : ICommand
		{
			private readonly ControlAdapter adapter;
			private readonly Func<ControlAdapter, bool> canExecute;
			private readonly Action<ControlAdapter> execute;

			public EditCommand(ControlAdapter adapter, Func<ControlAdapter, bool> canExecute, Action<ControlAdapter> execute)
			{
				this.adapter = adapter;
				this.canExecute = canExecute;
				this.execute = execute;
			}

			public event EventHandler CanExecuteChanged;

			public bool CanExecute(object parameter)
			{
				return canExecute(adapter);
			}

			public void Execute(object parameter)
			{
				execute(adapter);
			}

			public void RaiseCanExecuteChanged()
			{
				CanExecuteChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
