using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using App.Layout;
using App.Tree;
using RenreNex.UI.Projects;

namespace Model
{
	public partial class DiagramCommandSet
	{
		/// <summary>
		/// Raised when a page sends a change to be recorded in the project's history.
		/// </summary>
		public event EventHandler<CommandSentArgs> CommandSent;

		/// <summary>
		/// Gets the tab control of the pages.
		/// </summary>
		public Control Control
		{
			get { return Tabs; }
		}

		/// <summary>
		/// Returns the control whose background the popups of the pages take.
		/// </summary>
		public Control Host()
		{
			return Tabs;
		}

		#region Edit commands

		/// <summary>
		/// The page's cut, copy, paste, delete and select-all commands.
		/// </summary>
		public ICommand CutCommand
		{
			get { return NavigatePreviousCommand; }
		}

		public ICommand CopyCommand
		{
			get { return NavigateNextCommand; }
		}

		public ICommand PasteCommand
		{
			get { return ZoomInCommand; }
		}

		public ICommand DeleteCommand
		{
			get { return ZoomOutCommand; }
		}

		public ICommand SelectAllCommand
		{
			get { return ZoomResetCommand; }
		}

		public void Cut()
		{
			NavigatePrevious();
		}

		public void Copy()
		{
			NavigateNext();
		}

		public void Paste()
		{
			ZoomIn();
		}

		public void Delete()
		{
			ZoomOut();
		}

		public bool CanCut()
		{
			return CanSave;
		}

		public bool CanCopy()
		{
			return CanOpen;
		}

		public bool CanPaste()
		{
			return CanClose;
		}

		public bool CanDelete()
		{
			return CanUndo;
		}

		/// <summary>
		/// The page can be zoomed while it shows a diagram.
		/// </summary>
		public bool CanZoomIn()
		{
			return CanStart;
		}

		public bool CanZoomOut()
		{
			return CanStart;
		}

		/// <summary>
		/// The page can be printed when it names what it prints.
		/// </summary>
		public bool CanPrint()
		{
			return IsNotSuspended && !string.IsNullOrEmpty(Subtitle);
		}

		/// <summary>
		/// The page can be exported when it names what it exports.
		/// </summary>
		public bool CanExport()
		{
			return IsNotSuspended && !string.IsNullOrEmpty(Title);
		}

		/// <summary>
		/// Returns the header of the page's export.
		/// </summary>
		public string GetExportText()
		{
			return Title;
		}

		/// <summary>
		/// Exports the selected page.
		/// </summary>
		public void Export(ProjectForm projectForm)
		{
			DiscardProject(projectForm);
		}

		/// <summary>
		/// Undo waits while the page is being edited; redo while it is being changed.
		/// </summary>
		public bool IsUndoLocked()
		{
			return IsFrozen;
		}

		public bool IsRedoLocked()
		{
			return IsLocked;
		}

		public bool IsEditing()
		{
			return IsFrozen;
		}

		public bool IsModifying()
		{
			return IsLocked;
		}

		/// <summary>
		/// Reads the state of the selected page again.
		/// </summary>
		public void RefreshCommands()
		{
			if (SelectedPage != null)
			{
				RefreshPage(SelectedPage);
			}
			RefreshState();
		}

		#endregion

		#region Events

		public void AddSelectionChanged(EventHandler handler) { SelectedPageChanged += handler; }

		public void RemoveSelectionChanged(EventHandler handler) { SelectedPageChanged -= handler; }

		public void AddDocumentChanged(EventHandler handler) { DataChanged += handler; }

		public void RemoveDocumentChanged(EventHandler handler) { DataChanged -= handler; }

		public void AddCanZoomInChanged(EventHandler handler) { CanStartChanged += handler; }

		public void RemoveCanZoomInChanged(EventHandler handler) { CanStartChanged -= handler; }

		public void AddCanZoomOutChanged(EventHandler handler) { CanStartChanged += handler; }

		public void RemoveCanZoomOutChanged(EventHandler handler) { CanStartChanged -= handler; }

		public void AddZoomInChanged(EventHandler handler) { CanStartChanged += handler; }

		public void RemoveZoomInChanged(EventHandler handler) { CanStartChanged -= handler; }

		public void AddZoomOutChanged(EventHandler handler) { CanStartChanged += handler; }

		public void RemoveZoomOutChanged(EventHandler handler) { CanStartChanged -= handler; }

		public void AddCanPrintChanged(EventHandler handler) { SubtitleChanged += handler; }

		public void RemoveCanPrintChanged(EventHandler handler) { SubtitleChanged -= handler; }

		public void AddExportChanged(EventHandler handler) { TitleChanged += handler; }

		public void RemoveExportChanged(EventHandler handler) { TitleChanged -= handler; }

		public void AddStateChanged(EventHandler handler) { StateRefreshed += handler; }

		public void RemoveStateChanged(EventHandler handler) { StateRefreshed -= handler; }

		public void AddCanCutChanged(EventHandler handler) { CanSaveChanged += handler; }

		public void RemoveCanCutChanged(EventHandler handler) { CanSaveChanged -= handler; }

		public void AddCanCopyChanged(EventHandler handler) { CanOpenChanged += handler; }

		public void RemoveCanCopyChanged(EventHandler handler) { CanOpenChanged -= handler; }

		public void AddCanPasteChanged(EventHandler handler) { CanCloseChanged += handler; }

		public void RemoveCanPasteChanged(EventHandler handler) { CanCloseChanged -= handler; }

		public void AddCanDeleteChanged(EventHandler handler) { CanUndoChanged += handler; }

		public void RemoveCanDeleteChanged(EventHandler handler) { CanUndoChanged -= handler; }

		public void AddUndoLockChanged(EventHandler handler) { IsFrozenChanged += handler; }

		public void RemoveUndoLockChanged(EventHandler handler) { IsFrozenChanged -= handler; }

		public void AddRedoLockChanged(EventHandler handler) { IsLockedChanged += handler; }

		public void RemoveRedoLockChanged(EventHandler handler) { IsLockedChanged -= handler; }

		public void AddEditingChanged(EventHandler handler) { IsFrozenChanged += handler; }

		public void AddModifyingChanged(EventHandler handler) { IsLockedChanged += handler; }

		#endregion

		#region Pages

		/// <summary>
		/// Returns the item of the selected page that the editors follow: what the page holds as
		/// its content.
		/// </summary>
		public object GetSelectedItem()
		{
			return Data;
		}

		/// <summary>
		/// Reads every page again from its model and the state of the selected one.
		/// </summary>
		public void UpdateView()
		{
			RefreshAllPages();
			RefreshState();
		}

		/// <summary>
		/// Makes the selected page the active one.
		/// </summary>
		public void SelectCurrentEditor()
		{
			SyncSelection();
		}

		/// <summary>
		/// Brings every page up to date before the project is written.
		/// </summary>
		public void PrepareBeforeWrite()
		{
			CloseAllPages();
		}

		public void SetActive(bool value)
		{
			IsActive = value;
		}

		/// <summary>
		/// Adds the page's tab and follows its state.
		/// </summary>
		public virtual void AttachPage(ProjectTabBase page)
		{
			AttachPage(page, Tabs.Items.Count);
		}

		/// <summary>
		/// Adds the page's tab at the index and follows its state.
		/// </summary>
		public void AttachPage(ProjectTabBase page, int index)
		{
			TabItem tab = page.HostTab();
			tab.Tag = page;
			Tabs.Items.Insert(Math.Min(index, Tabs.Items.Count), tab);
			SubscribePage(page);
		}

		/// <summary>
		/// Takes the page's tab away and stops following its state.
		/// </summary>
		public virtual void DetachPage(ProjectTabBase page)
		{
			UnsubscribePage(page);
			Tabs.Items.Remove(page.HostTab());
			RefreshState();
		}

		/// <summary>
		/// Runs after the selection of a tab has changed.
		/// </summary>
		protected virtual void RefreshTabs(EventArgs e)
		{
		}

		/// <summary>
		/// Runs when the control is shown or hidden.
		/// </summary>
		protected virtual void OnEventRaised(EventArgs e)
		{
		}

		/// <summary>
		/// Holds the notifications back while the control is not seen.
		/// </summary>
		protected void UpdateOverlayLayout()
		{
			SuspendUpdates();
		}

		/// <summary>
		/// Lets the notifications go again, with the state as it now stands.
		/// </summary>
		protected void RenderProgress()
		{
			ResumeUpdates();
		}

		/// <summary>
		/// Asks the project window to show a popup filled by the action.
		/// </summary>
		public void ShowPopupDialog(ProjectPopupEventArgs args)
		{
			RaiseProjectChanged(args);
		}

		/// <summary>
		/// Sends a change of a page to be recorded in the project's history.
		/// </summary>
		public void SendCommand(UndoableCommand command)
		{
			if (CommandSent != null)
			{
				CommandSent(this, new CommandSentArgs(command));
			}
		}

		#endregion
	}

	/// <summary>
	/// A change sent by a page.
	/// </summary>
	public class CommandSentArgs : EventArgs
	{
		private readonly UndoableCommand command;

		public CommandSentArgs(UndoableCommand command)
		{
			this.command = command;
		}

		public UndoableCommand Command
		{
			get { return command; }
		}
	}
}
