using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using App.Tree;
using RenreNex.UI.Projects;
namespace Model
{
	/// <summary>
	/// Represents a tab control of project pages.
	/// </summary>
	public partial class DiagramCommandSet : TabControl, IDisposable
	{
		private TabControl tabControl;
		private ICommand navigateFirstCommand;
		private ICommand navigateLastCommand;
		private ICommand navigatePreviousCommand;
		private ICommand navigateNextCommand;
		private ICommand zoomInCommand;
		private ICommand zoomOutCommand;
		private ICommand zoomResetCommand;
		private bool isActiveField;
		private UIElement contentField;
		private object dataField;
		private object contextField;
		/// <summary>
		/// These are raw values copied from the selected page, and the public properties combine
		/// them with the suspension state.
		/// </summary>
		private bool canStartField;
		private bool canStopField;
		private bool canPauseField;
		private bool canResumeField;
		private bool canResetField;
		private bool canRunField;
		private bool canRefreshField;
		private bool canSaveField;
		private bool canOpenField;
		private bool canCloseField;
		private bool canUndoField;
		private bool canRedoField;
		private bool isFrozenField;
		private bool isLockedField;
		/// <summary>
		/// This is the nesting depth of SuspendUpdates; zero means notifications flow.
		/// </summary>
		private int suspendCount;
		private bool hasFocusField;
		// current title of the selected page or ""
		private string titleField;
		// current status of the selected page or ""
		private string subtitleField;
		// current zoom value
		private double zoomField;
		/// <summary>
		/// Gets the inner tab control.
		/// </summary>
		public TabControl Tabs
		{
			get
			{
				return tabControl;
			}
		}
		#region Constructors
		/// <summary>
		/// Creates a tab control of project pages.
		/// </summary>
		public DiagramCommandSet ()
		{
			// These start as the no-page values the helpers return: "", "" and 1.0.
			this.titleField = "";
			this.subtitleField = "";
			this.zoomField = 1;
			// The control is its own inner tab control, and Tabs, SelectedPage and SyncSelection
			// all read through this field.
			this.tabControl = this;
            tabControl.Tag = this;
			//
			IsVisibleChanged += ControlVisibilityChanged;
            tabControl.GotFocus += GotFocus_Event;
            tabControl.LostFocus += LostFocus_Event;
			//
			DefaultMacros ();
		}
		#endregion Constructors
		/// <summary>
		/// Raises the SelectionChanged event. 
		/// </summary>
		/// <param name="e"></param>
		protected override void OnSelectionChanged (SelectionChangedEventArgs e)
		{
			// The base call comes first so that SelectedItem already holds the new tab when
			// SelectedPage is read.
			base.OnSelectionChanged (e);
			// The page refreshes before RefreshState copies its values, so the mirrored fields see
			// current data.
			RefreshPage (SelectedPage);
			RefreshState ();
			// Subscribers hear of the new selection only after every mirrored field has been
			// updated for it.
			RaiseSelectionChanged (e);
			RefreshTabs (e);
			// Page active flags are brought in line with the selection after subscribers have been
			// told.
			SyncSelection ();
			e.Handled = true;
		}
		#region Commands
		/// <summary>
		/// Gets the navigate first command. 
		/// </summary>
		public ICommand NavigateFirstCommand
		{
			get
			{
				return navigateFirstCommand;
			}
		}
		/// <summary>
		/// Gets the navigate last command. 
		/// </summary>
		public ICommand NavigateLastCommand
		{
			get
			{
				return navigateLastCommand;
			}
		}
		/// <summary>
		/// Gets the navigate previous command. 
		/// </summary>
		public ICommand NavigatePreviousCommand
		{
			get
			{
				return navigatePreviousCommand;
			}
		}
		/// <summary>
		/// Gets the navigate next command. 
		/// </summary>
		public ICommand NavigateNextCommand
		{
			get
			{
				return navigateNextCommand;
			}
		}
		/// <summary>
		/// Gets the zoom in command. 
		/// </summary>
		public ICommand ZoomInCommand
		{
			get
			{
				return zoomInCommand;
			}
		}
		/// <summary>
		/// Gets the zoom out command. 
		/// </summary>
		public ICommand ZoomOutCommand
		{
			get
			{
				return zoomOutCommand;
			}
		}
		/// <summary>
		/// Gets the zoom reset command. 
		/// </summary>
		public ICommand ZoomResetCommand
		{
			get
			{
				return zoomResetCommand;
			}
		}
		// create commands
		private void DefaultMacros ()
		{
			// The commands are built in the constructor, so they hook the parent's events before
			// any outside subscriber and run first when those events fire.
			navigateFirstCommand = new NavigateFirstCommandImpl (this);
			navigateLastCommand = new NavigateLastCommandImpl (this);
			navigatePreviousCommand = new NavigatePreviousCommandImpl (this);
			navigateNextCommand = new NavigateNextCommandImpl (this);
			zoomInCommand = new ZoomInCommandImpl (this);
			zoomOutCommand = new ZoomOutCommandImpl (this);
			zoomResetCommand = new ZoomResetCommandImpl (this);
		}
		#endregion Commands
		#region Page Events
		/// <summary>
		/// Gets the selected page or a null value.
		/// </summary>
		public ProjectTabBase SelectedPage
		{
			get
			{
				// This returns null when nothing is selected or when the selected item is not a
				// TabItem. The hard cast on Tag throws InvalidCastException unless each TabItem's
				// Tag holds its ProjectTabBase; a null Tag yields null.
				TabItem tabItem = Tabs.SelectedItem as TabItem;
				if (tabItem == null)
				{
					return null;
				}
				return (ProjectTabBase)tabItem.Tag;
			}
		}
		/// <summary>
		/// Attaches the event handlers to the page.
		/// </summary>
		public virtual void SubscribePage (ProjectTabBase page)
		{
			// A null page is ignored. This list, UnsubscribePage, RefreshState and
			// NotifySuspendStateChanged must stay in step whenever a mirrored value is added or
			// removed.
			if (page != null)
			{
				page.AddLoaded (UpdateTitle);
				page.AddUnloaded (UpdateSubtitle);
				page.AddClosing (UpdateData);
				page.AddClosed (UpdateContext);
				page.AddOpened (UpdateCanStart);
				page.AddModified (UpdateCanStop);
				page.AddRenamed (UpdateCanPause);
				page.AddSaved (UpdateZoom);
				page.AddSelected (UpdateContent);
				page.AddActivated (UpdateCanResume);
				page.AddDeactivated (UpdateCanReset);
				page.AddFocused (UpdateCanRun);
				page.AddBlurred (UpdateCanRefresh);
				page.AddCompiled (UpdateCanSave);
				page.AddRunning (UpdateCanOpen);
				page.AddStopped (UpdateCanClose);
				page.AddZoomChanged (UpdateCanUndo);
				page.AddResized (UpdateCanRedo);
				page.AddMoved (UpdateIsFrozen);
				page.AddExpanded (UpdateIsLocked);
				// ProjectChanged carries ProjectPopupEventArgs through ItemChangedHandler rather
				// than EventHandler, hence the explicit delegate.
				page.AddProjectChanged (new ItemChangedHandler (ForwardProjectChanged));
				page.AddCollapsed (ForwardProjectLoaded);
				page.AddRefreshed (ForwardProjectSaved);
			}
		}
		/// <summary>
		/// Detaches the event handlers from the page.
		/// </summary>
		public virtual void UnsubscribePage (ProjectTabBase page)
		{
			if (page != null)
			{
				page.RemoveLoaded (UpdateTitle);
				page.RemoveUnloaded (UpdateSubtitle);
				page.RemoveClosing (UpdateData);
				page.RemoveClosed (UpdateContext);
				page.RemoveOpened (UpdateCanStart);
				page.RemoveModified (UpdateCanStop);
				page.RemoveRenamed (UpdateCanPause);
				page.RemoveSaved (UpdateZoom);
				page.RemoveSelected (UpdateContent);
				page.RemoveActivated (UpdateCanResume);
				page.RemoveDeactivated (UpdateCanReset);
				page.RemoveFocused (UpdateCanRun);
				page.RemoveBlurred (UpdateCanRefresh);
				page.RemoveCompiled (UpdateCanSave);
				page.RemoveRunning (UpdateCanOpen);
				page.RemoveStopped (UpdateCanClose);
				page.RemoveZoomChanged (UpdateCanUndo);
				page.RemoveResized (UpdateCanRedo);
				page.RemoveMoved (UpdateIsFrozen);
				page.RemoveExpanded (UpdateIsLocked);
				// A fresh delegate still removes the one added earlier, because delegates compare
				// equal by target and method.
				page.RemoveProjectChanged (new ItemChangedHandler (ForwardProjectChanged));
				page.RemoveCollapsed (ForwardProjectLoaded);
				page.RemoveRefreshed (ForwardProjectSaved);
			}
		}
		/// <summary>
		/// Updates the state taken from the selected page.
		/// </summary>
		private void RefreshState ()
		{
			// This re-reads every mirrored value from the selected page. Each Update method raises
			// its event only when the value actually differs, so calling this with an unchanged
			// page raises nothing. UpdateCanStart may run UpdateZoom ahead of its own turn.
			EventArgs e = EventArgs.Empty;
			UpdateTitle (this, e);
			UpdateSubtitle (this, e);
			UpdateCanStart (this, e);
			UpdateCanStop (this, e);
			UpdateCanPause (this, e);
			UpdateZoom (this, e);
			UpdateData (this, e);
			UpdateContext (this, e);
			UpdateContent (this, e);
			UpdateCanResume (this, e);
			UpdateCanReset (this, e);
			UpdateCanRun (this, e);
			UpdateCanRefresh (this, e);
			UpdateCanSave (this, e);
			UpdateCanOpen (this, e);
			UpdateCanClose (this, e);
			UpdateCanUndo (this, e);
			UpdateCanRedo (this, e);
			UpdateIsFrozen (this, e);
			UpdateIsLocked (this, e);
		}
		/// <summary>
		/// Refreshes all pages.
		/// </summary>
		public virtual void CloseAllPages ()
		{
			// This calls Refresh on every page. Each item must be a TabItem whose Tag is a
			// ProjectTabBase, or the casts throw.
			foreach (object item in Tabs.Items)
			{
				((ProjectTabBase)((TabItem)item).Tag).Refresh ();
			}
		}
		/// <summary>
		/// Reloads all pages.
		/// </summary>
		public virtual void RefreshAllPages ()
		{
			// The same rule applies here, with Reload instead of Refresh.
			foreach (object item in Tabs.Items)
			{
				((ProjectTabBase)((TabItem)item).Tag).Reload ();
			}
		}
		/// <summary>
		/// Gets or sets whether the control is active.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return isActiveField;
			}
			set
			{
				// This acts only on a real change, and IsActiveChanged fires before the page is
				// touched. Setting true does not activate the page; pages become active through
				// SyncSelection.
				if (isActiveField != value)
				{
					isActiveField = value;
					RaiseIsActiveChanged (EventArgs.Empty);
					if (!isActiveField && SelectedPage != null)
					{
						SelectedPage.SetActive (false);
					}
				}
			}
		}
		/// <summary>
		/// Marks the selected page as active and the other pages as inactive.
		/// </summary>
		public void SyncSelection ()
		{
			// The typed foreach casts every item, so an item that is not a TabItem throws
			// InvalidCastException. Tabs without a ProjectTabBase Tag are skipped. Only the item
			// that is reference-equal to SelectedItem is set active.
			foreach (TabItem tabItem in tabControl.Items)
			{
				ProjectTabBase page = tabItem.Tag as ProjectTabBase;
				if (page != null)
				{
					page.SetActive (tabControl.SelectedItem == tabItem);
				}
			}
		}
		#endregion Page Events
		#region Page State
		/// <summary>
		/// Gets the presenter of the selected page or null.
		/// </summary>
		public UIElement Content
		{
			get
			{
				return contentField;
			}
		}
		/// <summary>
		/// Gets whether the start is allowed.
		/// </summary>
		public bool CanStart
		{
			get
			{
				// While updates are suspended, every CanX property reads false whatever its field
				// holds.
				return canStartField && IsNotSuspended;
			}
		}
		/// <summary>
		/// Gets whether the stop is allowed.
		/// </summary>
		public bool CanStop
		{
			get
			{
				return canStopField && IsNotSuspended;
			}
		}
		/// <summary>
		/// Gets whether the pause is allowed.
		/// </summary>
		public bool CanPause
		{
			get
			{
				return canPauseField && IsNotSuspended;
			}
		}
		/// <summary>
		/// Gets whether the resume is allowed.
		/// </summary>
		public bool CanResume
		{
			get
			{
				return canResumeField && IsNotSuspended;
			}
		}
		/// <summary>
		/// Gets whether the reset is allowed.
		/// </summary>
		public bool CanReset
		{
			get
			{
				return canResetField && IsNotSuspended;
			}
		}
		/// <summary>
		/// Gets whether the run is allowed.
		/// </summary>
		public bool CanRun
		{
			get
			{
				return canRunField && IsNotSuspended;
			}
		}
		/// <summary>
		/// Gets whether the refresh is allowed.
		/// </summary>
		public bool CanRefresh
		{
			get
			{
				return canRefreshField && IsNotSuspended;
			}
		}
		/// <summary>
		/// Gets whether the save is allowed.
		/// </summary>
		public bool CanSave
		{
			get
			{
				return canSaveField && IsNotSuspended;
			}
		}
		/// <summary>
		/// Gets whether the open is allowed.
		/// </summary>
		public bool CanOpen
		{
			get
			{
				return canOpenField && IsNotSuspended;
			}
		}
		/// <summary>
		/// Gets whether the close is allowed.
		/// </summary>
		public bool CanClose
		{
			get
			{
				return canCloseField && IsNotSuspended;
			}
		}
		/// <summary>
		/// Gets whether the undo is allowed.
		/// </summary>
		public bool CanUndo
		{
			get
			{
				return canUndoField && IsNotSuspended;
			}
		}
		/// <summary>
		/// Gets whether the redo is allowed.
		/// </summary>
		public bool CanRedo
		{
			get
			{
				return canRedoField && IsNotSuspended;
			}
		}
		/// <summary>
		/// Gets whether the control is frozen.
		/// </summary>
		public bool IsFrozen
		{
			get
			{
				// While suspended, IsFrozen and IsLocked read true, the opposite of the CanX
				// properties.
				return isFrozenField || !IsNotSuspended;
			}
		}
		/// <summary>
		/// Gets whether the control is locked.
		/// </summary>
		public bool IsLocked
		{
			get
			{
				return isLockedField || !IsNotSuspended;
			}
		}
		/// <summary>
		/// Gets the title of the selected page or an empty string "".
		/// </summary>
		public string Title
		{
			get
			{
				return titleField;
			}
		}
		/// <summary>
		/// Gets the status of the selected page or an empty string "".
		/// </summary>
		public string Subtitle
		{
			get
			{
				return subtitleField;
			}
		}
		/// <summary>
		/// Gets the content of the selected page or null.
		/// </summary>
		public object Data
		{
			get
			{
				return dataField;
			}
		}
		/// <summary>
		/// Gets the data context of the selected page or null.
		/// </summary>
		public object Context
		{
			get
			{
				return contextField;
			}
		}
		/// <summary>
		/// Gets or sets the zoom value of the selected page.
		/// </summary>
		public double Zoom
		{
			get
			{
				// This reads the page, not zoomField. It needs a selected page, because
				// SelectedPage is null otherwise and the access throws.
				return SelectedPage.Zoom;
			}
			set
			{
				// The field takes the value before ApplyZoom runs, so a later UpdateZoom raises
				// ZoomChanged only if the page's zoom ends up different from it.
				SelectedPage.ApplyZoom (zoomField = value);
			}
		}
		/// <summary>
		/// Opens the project in the selected page.
		/// </summary>
		public void LoadProject (ProjectForm projectForm)
		{
			// Like every action below, this needs a selected page. With none, SelectedPage is null
			// and the call throws NullReferenceException.
			SelectedPage.Open (projectForm);
		}
		/// <summary>
		/// Closes the project in the selected page.
		/// </summary>
		public void UnloadProject (ProjectForm projectForm)
		{
			SelectedPage.Close (projectForm);
		}
		/// <summary>
		/// Saves the project of the selected page.
		/// </summary>
		public void SaveProject (ProjectForm projectForm)
		{
			SelectedPage.Save (projectForm);
		}
		/// <summary>
		/// Exports the project of the selected page.
		/// </summary>
		public void DiscardProject (ProjectForm projectForm)
		{
			SelectedPage.Export (projectForm);
		}
		/// <summary>
		/// Validates the selected page.
		/// </summary>
		public void NavigatePrevious ()
		{
			SelectedPage.Validate ();
		}
		/// <summary>
		/// Compiles the selected page.
		/// </summary>
		public void NavigateNext ()
		{
			SelectedPage.Compile ();
		}
		/// <summary>
		/// Runs the selected page.
		/// </summary>
		public void ZoomIn ()
		{
			SelectedPage.Run ();
		}
		/// <summary>
		/// Moves the selected page to the specified point.
		/// </summary>
		public void PanTo (Point point)
		{
			SelectedPage.MoveTo (point);
		}
		/// <summary>
		/// Selects the selected page.
		/// </summary>
		public void ZoomOut ()
		{
			SelectedPage.Select ();
		}
		/// <summary>
		/// Deselects the selected page.
		/// </summary>
		public void ZoomReset ()
		{
			SelectedPage.Deselect ();
		}
		/// <summary>
		/// Focuses the selected page.
		/// </summary>
		public void NavigateFirst ()
		{
			SelectedPage.Focus2 ();
		}
		/// <summary>
		/// Blurs the selected page.
		/// </summary>
		public void NavigateLast ()
		{
			SelectedPage.Blur ();
		}
		/// <summary>
		/// Reserved action that is not supported.
		/// </summary>
		public void ReservedAction ()
		{
			throw new NotSupportedException ("TODO");
		}
		#endregion Page State
		#region Suspending
		/// <summary>
		/// Gets whether the notifications are not suspended.
		/// </summary>
		public bool IsNotSuspended
		{
			get
			{
				// This is true only at zero; a negative count also reads as suspended.
				return suspendCount == 0;
			}
		}
		/// <summary>
		/// Resumes the notifications and notifies a subscriber 
		/// about the changed state.
		/// </summary>
		protected void ResumeUpdates ()
		{
			// The pre-decrement means only the step from 1 to 0 notifies. Each call must pair with
			// an earlier SuspendUpdates. An unpaired call takes the count below zero, where
			// IsNotSuspended stays false until later suspends bring it back to zero.
			if (--suspendCount == 0)
			{
				NotifySuspendStateChanged (EventArgs.Empty);
			}
		}
		/// <summary>
		/// Suspends the notifications and notifies a subscriber 
		/// about the changed state.
		/// </summary>
		protected void SuspendUpdates ()
		{
			// The post-increment means only the step from 0 to 1 notifies, and nested calls just
			// count. For example, suspend, suspend, resume, resume notifies on the first suspend
			// and on the last resume only.
			if (suspendCount++ == 0)
			{
				NotifySuspendStateChanged (EventArgs.Empty);
			}
		}
		#endregion Suspending
		#region Events
		/// <summary>
		/// Occurs when the title has been changed.
		/// </summary>
		public event EventHandler TitleChanged;
		/// <summary>
		/// Occurs when the subtitle has been changed.
		/// </summary>
		public event EventHandler SubtitleChanged;
		/// <summary>
		/// Occurs when the selected page has been changed.
		/// </summary>
		public event EventHandler SelectedPageChanged;
		/// <summary>
		/// Occurs when the data has been changed.
		/// </summary>
		public event EventHandler DataChanged;
		/// <summary>
		/// Occurs when the context has been changed.
		/// </summary>
		public event EventHandler ContextChanged;
		/// <summary>
		/// Occurs when the CanStart property has been changed.
		/// </summary>
		public event EventHandler CanStartChanged;
		/// <summary>
		/// Occurs when the CanStop property has been changed.
		/// </summary>
		public event EventHandler CanStopChanged;
		/// <summary>
		/// Occurs when the CanPause property has been changed.
		/// </summary>
		public event EventHandler CanPauseChanged;
		/// <summary>
		/// Occurs when the zoom has been changed.
		/// </summary>
		public event EventHandler ZoomChanged;
		/// <summary>
		/// Occurs when the content has been changed.
		/// </summary>
		public event EventHandler ContentChanged;
		/// <summary>
		/// Occurs when the IsActive property has been changed.
		/// </summary>
		public event EventHandler IsActiveChanged;
		/// <summary>
		/// Occurs when the CanResume property has been changed.
		/// </summary>
		public event EventHandler CanResumeChanged;
		/// <summary>
		/// Occurs when the CanReset property has been changed.
		/// </summary>
		public event EventHandler CanResetChanged;
		/// <summary>
		/// Occurs when the CanRun property has been changed.
		/// </summary>
		public event EventHandler CanRunChanged;
		/// <summary>
		/// Occurs when the CanRefresh property has been changed.
		/// </summary>
		public event EventHandler CanRefreshChanged;
		/// <summary>
		/// Occurs when the CanSave property has been changed.
		/// </summary>
		public event EventHandler CanSaveChanged;
		/// <summary>
		/// Occurs when the CanOpen property has been changed.
		/// </summary>
		public event EventHandler CanOpenChanged;
		/// <summary>
		/// Occurs when the CanClose property has been changed.
		/// </summary>
		public event EventHandler CanCloseChanged;
		/// <summary>
		/// Occurs when the CanUndo property has been changed.
		/// </summary>
		public event EventHandler CanUndoChanged;
		/// <summary>
		/// Occurs when the CanRedo property has been changed.
		/// </summary>
		public event EventHandler CanRedoChanged;
		/// <summary>
		/// Occurs when the IsFrozen property has been changed.
		/// </summary>
		public event EventHandler IsFrozenChanged;
		/// <summary>
		/// Occurs when the IsLocked property has been changed.
		/// </summary>
		public event EventHandler IsLockedChanged;
		/// <summary>
		/// Occurs when the project has been changed.
		/// </summary>
		public event ItemChangedHandler ProjectChanged;
		/// <summary>
		/// Occurs when the project has been loaded.
		/// </summary>
		public event EventHandler ProjectLoaded;
		/// <summary>
		/// Occurs when the project has been saved.
		/// </summary>
		public event EventHandler ProjectSaved;
		/// <summary>
		/// Occurs when the control gets the input focus.
		/// </summary>
		public event EventHandler Activated;
		/// <summary>
		/// Occurs when the control loses the input focus.
		/// </summary>
		public event EventHandler Deactivated;
		/// <summary>
		/// Occurs when the notifications have been suspended or resumed.
		/// </summary>
		public event EventHandler StateRefreshed;
		#endregion Events
		#region Event Raisers
		protected virtual void RaiseTitleChanged (EventArgs e)
		{
			if (TitleChanged != null)
			{
				this.TitleChanged (this, e);
			}
		}
		protected virtual void RaiseSubtitleChanged (EventArgs e)
		{
			if (SubtitleChanged != null)
			{
				this.SubtitleChanged (this, e);
			}
		}
		protected virtual void RaiseSelectionChanged (EventArgs e)
		{
			if (SelectedPageChanged != null)
			{
				this.SelectedPageChanged (this, e);
			}
		}
		protected virtual void RaiseDataChanged (EventArgs e)
		{
			if (DataChanged != null)
			{
				this.DataChanged (this, e);
			}
		}
		protected virtual void RaiseContextChanged (EventArgs e)
		{
			if (ContextChanged != null)
			{
				this.ContextChanged (this, e);
			}
		}
		protected virtual void RaiseCanStartChanged (EventArgs e)
		{
			if (CanStartChanged != null)
			{
				this.CanStartChanged (this, e);
			}
		}
		protected virtual void RaiseCanStopChanged (EventArgs e)
		{
			if (CanStopChanged != null)
			{
				this.CanStopChanged (this, e);
			}
		}
		protected virtual void RaiseCanPauseChanged (EventArgs e)
		{
			if (CanPauseChanged != null)
			{
				this.CanPauseChanged (this, e);
			}
		}
		protected virtual void RaiseZoomChanged (EventArgs e)
		{
			if (ZoomChanged != null)
			{
				this.ZoomChanged (this, e);
			}
		}
		protected virtual void RaiseContentChanged (EventArgs e)
		{
			if (ContentChanged != null)
			{
				this.ContentChanged (this, e);
			}
		}
		protected virtual void RaiseIsActiveChanged (EventArgs e)
		{
			if (IsActiveChanged != null)
			{
				this.IsActiveChanged (this, e);
			}
		}
		protected virtual void RaiseCanResumeChanged (EventArgs e)
		{
			if (CanResumeChanged != null)
			{
				this.CanResumeChanged (this, e);
			}
		}
		protected virtual void RaiseCanResetChanged (EventArgs e)
		{
			if (CanResetChanged != null)
			{
				this.CanResetChanged (this, e);
			}
		}
		protected virtual void RaiseCanRunChanged (EventArgs e)
		{
			if (CanRunChanged != null)
			{
				this.CanRunChanged (this, e);
			}
		}
		protected virtual void RaiseCanRefreshChanged (EventArgs e)
		{
			if (CanRefreshChanged != null)
			{
				this.CanRefreshChanged (this, e);
			}
		}
		protected virtual void RaiseCanSaveChanged (EventArgs e)
		{
			if (CanSaveChanged != null)
			{
				this.CanSaveChanged (this, e);
			}
		}
		protected virtual void RaiseCanOpenChanged (EventArgs e)
		{
			if (CanOpenChanged != null)
			{
				this.CanOpenChanged (this, e);
			}
		}
		protected virtual void RaiseCanCloseChanged (EventArgs e)
		{
			if (CanCloseChanged != null)
			{
				this.CanCloseChanged (this, e);
			}
		}
		protected virtual void RaiseCanUndoChanged (EventArgs e)
		{
			if (CanUndoChanged != null)
			{
				this.CanUndoChanged (this, e);
			}
		}
		protected virtual void RaiseCanRedoChanged (EventArgs e)
		{
			if (CanRedoChanged != null)
			{
				this.CanRedoChanged (this, e);
			}
		}
		protected virtual void RaiseIsFrozenChanged (EventArgs e)
		{
			if (IsFrozenChanged != null)
			{
				this.IsFrozenChanged (this, e);
			}
		}
		protected virtual void RaiseIsLockedChanged (EventArgs e)
		{
			if (IsLockedChanged != null)
			{
				this.IsLockedChanged (this, e);
			}
		}
		protected virtual void RaiseProjectChanged (ProjectPopupEventArgs e)
		{
			if (ProjectChanged != null)
			{
				this.ProjectChanged (this, e);
			}
		}
		protected virtual void RaiseProjectLoaded (EventArgs e)
		{
			if (ProjectLoaded != null)
			{
				this.ProjectLoaded (this, e);
			}
		}
		protected virtual void RaiseProjectSaved (EventArgs e)
		{
			if (ProjectSaved != null)
			{
				this.ProjectSaved (this, e);
			}
		}
		protected virtual void RaiseActivated (EventArgs e)
		{
			if (Activated != null)
			{
				this.Activated (this, e);
			}
		}
		protected virtual void RaiseDeactivated (EventArgs e)
		{
			if (Deactivated != null)
			{
				this.Deactivated (this, e);
			}
		}
		protected virtual void RaiseStateRefreshed (EventArgs e)
		{
			if (StateRefreshed != null)
			{
				this.StateRefreshed (this, e);
			}
		}
		#endregion Event Raisers
		#region Page Event Handlers
		private void UpdateTitle (object sender, EventArgs e)
		{
			// String != compares contents, so a new but equal title raises nothing. Note that the
			// page title is read twice here.
			if (titleField != GetTitle (SelectedPage))
			{
				titleField = GetTitle (SelectedPage);
				RaiseTitleChanged (e);
			}
		}
		//
		private void UpdateSubtitle (object sender, EventArgs e)
		{
			if (subtitleField != GetStatus (SelectedPage))
			{
				subtitleField = GetStatus (SelectedPage);
				RaiseSubtitleChanged (e);
			}
		}
		//
		private void UpdateContent (object sender, EventArgs e)
		{
			// This is a reference comparison, so ContentChanged is raised only when the page
			// exposes a different presenter instance.
			if (contentField != GetPresenter (SelectedPage))
			{
				contentField = GetPresenter (SelectedPage);
				RaiseContentChanged (e);
			}
		}
		//
		private void UpdateData (object sender, EventArgs e)
		{
			// The operands are typed object, so this compares references. A new instance that is
			// Equals-equal to the old one still raises DataChanged.
			if (dataField != GetContent (SelectedPage))
			{
				dataField = GetContent (SelectedPage);
				RaiseDataChanged (e);
			}
		}
		//
		private void UpdateContext (object sender, EventArgs e)
		{
			// This is a reference comparison, as with Data.
			if (contextField != GetDataContext (SelectedPage))
			{
				contextField = GetDataContext (SelectedPage);
				RaiseContextChanged (e);
			}
		}
		//
		private void UpdateCanStart (object sender, EventArgs e)
		{
			// The test guarantees the field differs from the page value, so negating it copies
			// that value. While suspended, the field still changes but the Notify method raises
			// nothing.
			if (canStartField != GetIsModified (SelectedPage))
			{
				canStartField = !canStartField;
				NotifyCanStartChanged (e);
				// UpdateZoom copies the page zoom only while GetIsModified is true, so a flip of
				// that flag gives it a chance to pick up a zoom that changed in the meantime.
				UpdateZoom (sender, e);
			}
		}
		//
		private void UpdateCanStop (object sender, EventArgs e)
		{
			if (canStopField != GetIsReadOnly (SelectedPage))
			{
				canStopField = !canStopField;
				NotifyCanStopChanged (e);
			}
		}
		//
		private void UpdateCanPause (object sender, EventArgs e)
		{
			if (canPauseField != GetIsVisibleInTree (SelectedPage))
			{
				canPauseField = !canPauseField;
				NotifyCanPauseChanged (e);
			}
		}
		//
		private void UpdateZoom (object sender, EventArgs e)
		{
			// With no selected page, GetIsModified is false, so zoomField keeps its last value
			// instead of falling back to 1.0.
			if (GetIsModified (SelectedPage) && zoomField != GetZoom (SelectedPage))
			{
				zoomField = GetZoom (SelectedPage);
				RaiseZoomChanged (e);
			}
		}
		//
		private void UpdateCanResume (object sender, EventArgs e)
		{
			if (canResumeField != GetCanClose (SelectedPage))
			{
				canResumeField = !canResumeField;
				NotifyCanResumeChanged (e);
			}
		}
		//
		private void UpdateCanReset (object sender, EventArgs e)
		{
			if (canResetField != GetCanSave (SelectedPage))
			{
				canResetField = !canResetField;
				NotifyCanResetChanged (e);
			}
		}
		//
		private void UpdateCanRun (object sender, EventArgs e)
		{
			if (canRunField != GetCanUndo (SelectedPage))
			{
				canRunField = !canRunField;
				NotifyCanRunChanged (e);
			}
		}
		//
		private void UpdateCanRefresh (object sender, EventArgs e)
		{
			if (canRefreshField != GetCanRedo (SelectedPage))
			{
				canRefreshField = !canRefreshField;
				NotifyCanRefreshChanged (e);
			}
		}
		//
		private void UpdateCanSave (object sender, EventArgs e)
		{
			if (canSaveField != GetIsDirty (SelectedPage))
			{
				canSaveField = !canSaveField;
				NotifyCanSaveChanged (e);
			}
		}
		//
		private void UpdateCanOpen (object sender, EventArgs e)
		{
			if (canOpenField != GetIsLocked (SelectedPage))
			{
				canOpenField = !canOpenField;
				NotifyCanOpenChanged (e);
			}
		}
		//
		private void UpdateCanClose (object sender, EventArgs e)
		{
			if (canCloseField != GetIsSaved (SelectedPage))
			{
				canCloseField = !canCloseField;
				NotifyCanCloseChanged (e);
			}
		}
		//
		private void UpdateCanUndo (object sender, EventArgs e)
		{
			if (canUndoField != GetIsLoaded (SelectedPage))
			{
				canUndoField = !canUndoField;
				NotifyCanUndoChanged (e);
			}
		}
		//
		private void UpdateCanRedo (object sender, EventArgs e)
		{
			if (canRedoField != GetIsPinned (SelectedPage))
			{
				canRedoField = !canRedoField;
				NotifyCanRedoChanged (e);
			}
		}
		//
		private void UpdateIsFrozen (object sender, EventArgs e)
		{
			if (isFrozenField != GetIsExpanded (SelectedPage))
			{
				isFrozenField = !isFrozenField;
				NotifyIsFrozenChanged (e);
			}
		}
		//
		private void UpdateIsLocked (object sender, EventArgs e)
		{
			if (isLockedField != GetIsFocusable (SelectedPage))
			{
				isLockedField = !isLockedField;
				NotifyIsLockedChanged (e);
			}
		}
		//
		private void NotifySuspendStateChanged (EventArgs e)
		{
			// This runs when suspension starts and when it ends. Each CanX property reads its
			// field && IsNotSuspended, so toggling suspension changes only the flags whose field
			// is true. A false field reads false either way and gets no event. IsFrozen and
			// IsLocked read field || suspended, so they change only when their field is false,
			// which is why the last two tests are inverted. StateRefreshed is raised before any of
			// these.
			RaiseStateRefreshed (e);
			if (canSaveField)
			{
				RaiseCanSaveChanged (e);
			}
			if (canOpenField)
			{
				RaiseCanOpenChanged (e);
			}
			if (canCloseField)
			{
				RaiseCanCloseChanged (e);
			}
			if (canUndoField)
			{
				RaiseCanUndoChanged (e);
			}
			if (canRedoField)
			{
				RaiseCanRedoChanged (e);
			}
			if (canStartField)
			{
				RaiseCanStartChanged (e);
			}
			if (canStopField)
			{
				RaiseCanStopChanged (e);
			}
			if (canPauseField)
			{
				RaiseCanPauseChanged (e);
			}
			if (canResumeField)
			{
				RaiseCanResumeChanged (e);
			}
			if (canResetField)
			{
				RaiseCanResetChanged (e);
			}
			if (canRunField)
			{
				RaiseCanRunChanged (e);
			}
			if (canRefreshField)
			{
				RaiseCanRefreshChanged (e);
			}
			if (!isFrozenField)
			{
				RaiseIsFrozenChanged (e);
			}
			if (!isLockedField)
			{
				RaiseIsLockedChanged (e);
			}
		}
		//
		private void NotifyCanSaveChanged (EventArgs e)
		{
			// Every Notify method drops the event while suspended, even though the field has
			// already changed. The resume pass in NotifySuspendStateChanged re-raises the flags
			// whose fields are true.
			if (IsNotSuspended)
			{
				RaiseCanSaveChanged (e);
			}
		}
		//
		private void NotifyCanOpenChanged (EventArgs e)
		{
			if (IsNotSuspended)
			{
				RaiseCanOpenChanged (e);
			}
		}
		//
		private void NotifyCanCloseChanged (EventArgs e)
		{
			if (IsNotSuspended)
			{
				RaiseCanCloseChanged (e);
			}
		}
		//
		private void NotifyCanUndoChanged (EventArgs e)
		{
			if (IsNotSuspended)
			{
				RaiseCanUndoChanged (e);
			}
		}
		//
		private void NotifyCanRedoChanged (EventArgs e)
		{
			if (IsNotSuspended)
			{
				RaiseCanRedoChanged (e);
			}
		}
		//
		private void NotifyIsFrozenChanged (EventArgs e)
		{
			if (IsNotSuspended)
			{
				RaiseIsFrozenChanged (e);
			}
		}
		//
		private void NotifyIsLockedChanged (EventArgs e)
		{
			if (IsNotSuspended)
			{
				RaiseIsLockedChanged (e);
			}
		}
		//
		private void NotifyCanStartChanged (EventArgs e)
		{
			if (IsNotSuspended)
			{
				RaiseCanStartChanged (e);
			}
		}
		//
		private void NotifyCanStopChanged (EventArgs e)
		{
			if (IsNotSuspended)
			{
				RaiseCanStopChanged (e);
			}
		}
		//
		private void NotifyCanPauseChanged (EventArgs e)
		{
			if (IsNotSuspended)
			{
				RaiseCanPauseChanged (e);
			}
		}
		//
		private void NotifyCanResumeChanged (EventArgs e)
		{
			if (IsNotSuspended)
			{
				RaiseCanResumeChanged (e);
			}
		}
		//
		private void NotifyCanResetChanged (EventArgs e)
		{
			if (IsNotSuspended)
			{
				RaiseCanResetChanged (e);
			}
		}
		//
		private void NotifyCanRunChanged (EventArgs e)
		{
			if (IsNotSuspended)
			{
				RaiseCanRunChanged (e);
			}
		}
		//
		private void NotifyCanRefreshChanged (EventArgs e)
		{
			if (IsNotSuspended)
			{
				RaiseCanRefreshChanged (e);
			}
		}
		//
		private void ForwardProjectChanged (object sender, ProjectPopupEventArgs e)
		{
			RaiseProjectChanged (e);
		}
		//
		private void ForwardProjectLoaded (object sender, EventArgs e)
		{
			RaiseProjectLoaded (e);
		}
		//
		private void ForwardProjectSaved (object sender, EventArgs e)
		{
			RaiseProjectSaved (e);
		}
		#endregion Page Event Handlers
		#region Focus
		/// <summary>
		/// Gets whether the control has the input focus.
		/// </summary>
		public bool HasFocus
		{
			get
			{
				return hasFocusField;
			}
		}
		//
		private void SetHasFocus (bool value)
		{
			// GotFocus and LostFocus bubble up from child elements, so several can arrive for one
			// focus change. The flag check raises Activated or Deactivated once per transition.
			// When focus moves between two children inside the control, LostFocus then GotFocus
			// give Deactivated then Activated.
			if (hasFocusField != value)
			{
				hasFocusField = value;
				if (hasFocusField)
				{
					RaiseActivated (EventArgs.Empty);
					return;
				}
				RaiseDeactivated (EventArgs.Empty);
			}
		}
		//
		/// <summary>
		/// Processes the event Got Focus.
		/// </summary>
		private void GotFocus_Event (object sender, RoutedEventArgs e)
		{
			SetHasFocus (true);
		}
		//
		/// <summary>
		/// Processes the event Lost Focus.
		/// </summary>
		private void LostFocus_Event (object sender, RoutedEventArgs e)
		{
			SetHasFocus (false);
		}
		#endregion Focus
		#region Page Helpers
		/// <summary>
		/// These helpers map a missing page to false, "", null or 1.0, which are the values
		/// mirrored when nothing is selected. The 1.0 matches the initial zoomField.
		/// </summary>
		private static bool GetIsModified (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.IsModified;
			}
			return false;
		}
		//
		private static bool GetIsReadOnly (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.IsReadOnly;
			}
			return false;
		}
		//
		private static bool GetIsVisibleInTree (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.IsVisibleInTree;
			}
			return false;
		}
		//
		private static bool GetCanClose (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.CanClose;
			}
			return false;
		}
		//
		private static bool GetCanSave (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.CanSave;
			}
			return false;
		}
		//
		private static bool GetCanUndo (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.CanUndo;
			}
			return false;
		}
		//
		private static bool GetCanRedo (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.CanRedo;
			}
			return false;
		}
		//
		private static bool GetIsDirty (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.IsDirty;
			}
			return false;
		}
		//
		private static bool GetIsLocked (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.IsLocked;
			}
			return false;
		}
		//
		private static bool GetIsSaved (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.IsSaved;
			}
			return false;
		}
		//
		private static bool GetIsLoaded (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.IsLoaded;
			}
			return false;
		}
		//
		private static bool GetIsPinned (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.IsPinned;
			}
			return false;
		}
		//
		private static bool GetIsExpanded (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.IsExpanded;
			}
			return false;
		}
		//
		private static bool GetIsFocusable (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.IsFocusable;
			}
			return false;
		}
		//
		private static string GetTitle (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.Title;
			}
			return "";
		}
		//
		private static string GetStatus (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.Status;
			}
			return "";
		}
		//
		private static UIElement GetPresenter (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.Presenter;
			}
			return null;
		}
		//
		private static object GetContent (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.Content;
			}
			return null;
		}
		//
		private static object GetDataContext (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.DataContext;
			}
			return null;
		}
		//
		private static double GetZoom (ProjectTabBase page)
		{
			if (page != null)
			{
				return page.Zoom;
			}
			return 1.0;
		}
		//
		private static void RefreshPage (ProjectTabBase page)
		{
			if (page != null)
			{
				page.Refresh ();
			}
		}
		#endregion Page Helpers
		#region IDisposable Members
		/// <summary>
		/// Performs the user-defined tasks associated with freeing and
		/// resetting the object.
		/// </summary>
		public virtual void Dispose ()
		{
		}
		#endregion IDisposable Members
		#region Event Handlers
		/// <summary>
		/// Processes the event Visibility Changed.
		/// </summary>
		private void ControlVisibilityChanged (object sender, DependencyPropertyChangedEventArgs e)
		{
			// This runs on both showing and hiding. With no selected page nothing is refreshed,
			// and the mirrored values keep their last state.
			if (SelectedPage != null)
			{
				RefreshPage (SelectedPage);
				RefreshState ();
			}
			OnEventRaised (EventArgs.Empty);
		}
		#endregion Event Handlers
		#region Commands
		/// <summary>
		/// Each command takes its CanExecute from one parent flag and re-raises that flag's change
		/// event as CanExecuteChanged, so WPF re-queries it only then. This one follows CanStop.
		/// The parent's event holds a reference to the command, so the two share a lifetime.
		/// </summary>
		private class NavigateFirstCommandImpl : ICommand
		{
			private DiagramCommandSet parent;
			public NavigateFirstCommandImpl (DiagramCommandSet parent)
			{
				this.parent = parent;
				parent.CanStopChanged += ParentCanExecuteChanged;
			}
			#region ICommand Members
			public event EventHandler CanExecuteChanged;
			public bool CanExecute (object parameter)
			{
				return parent.CanStop;
			}
			public void Execute (object parameter)
			{
				parent.NavigateFirst ();
			}
			#endregion
			private void ParentCanExecuteChanged (object sender, EventArgs e)
			{
				if (CanExecuteChanged != null)
				{
					CanExecuteChanged (this, e);
				}
			}
		}
		private class NavigateLastCommandImpl : ICommand
		{
			private DiagramCommandSet parent;
			public NavigateLastCommandImpl (DiagramCommandSet parent)
			{
				this.parent = parent;
				parent.CanPauseChanged += ParentCanExecuteChanged;
			}
			#region ICommand Members
			public event EventHandler CanExecuteChanged;
			public bool CanExecute (object parameter)
			{
				return parent.CanPause;
			}
			public void Execute (object parameter)
			{
				parent.NavigateLast ();
			}
			#endregion
			private void ParentCanExecuteChanged (object sender, EventArgs e)
			{
				if (CanExecuteChanged != null)
				{
					CanExecuteChanged (this, e);
				}
			}
		}
		private class NavigatePreviousCommandImpl : ICommand
		{
			private DiagramCommandSet parent;
			public NavigatePreviousCommandImpl (DiagramCommandSet parent)
			{
				this.parent = parent;
				parent.CanSaveChanged += ParentCanExecuteChanged;
			}
			#region ICommand Members
			public event EventHandler CanExecuteChanged;
			public bool CanExecute (object parameter)
			{
				return parent.CanSave;
			}
			public void Execute (object parameter)
			{
				parent.NavigatePrevious ();
			}
			#endregion
			private void ParentCanExecuteChanged (object sender, EventArgs e)
			{
				if (CanExecuteChanged != null)
				{
					CanExecuteChanged (this, e);
				}
			}
		}
		private class NavigateNextCommandImpl : ICommand
		{
			private DiagramCommandSet parent;
			public NavigateNextCommandImpl (DiagramCommandSet parent)
			{
				this.parent = parent;
				parent.CanOpenChanged += ParentCanExecuteChanged;
			}
			#region ICommand Members
			public event EventHandler CanExecuteChanged;
			public bool CanExecute (object parameter)
			{
				return parent.CanOpen;
			}
			public void Execute (object parameter)
			{
				parent.NavigateNext ();
			}
			#endregion
			private void ParentCanExecuteChanged (object sender, EventArgs e)
			{
				if (CanExecuteChanged != null)
				{
					CanExecuteChanged (this, e);
				}
			}
		}
		private class ZoomInCommandImpl : ICommand
		{
			private DiagramCommandSet parent;
			public ZoomInCommandImpl (DiagramCommandSet parent)
			{
				this.parent = parent;
				parent.CanCloseChanged += ParentCanExecuteChanged;
			}
			#region ICommand Members
			public event EventHandler CanExecuteChanged;
			public bool CanExecute (object parameter)
			{
				return parent.CanClose;
			}
			public void Execute (object parameter)
			{
				parent.ZoomIn ();
			}
			#endregion
			private void ParentCanExecuteChanged (object sender, EventArgs e)
			{
				if (CanExecuteChanged != null)
				{
					CanExecuteChanged (this, e);
				}
			}
		}
		private class ZoomOutCommandImpl : ICommand
		{
			private DiagramCommandSet parent;
			public ZoomOutCommandImpl (DiagramCommandSet parent)
			{
				this.parent = parent;
				parent.CanUndoChanged += ParentCanExecuteChanged;
			}
			#region ICommand Members
			public event EventHandler CanExecuteChanged;
			public bool CanExecute (object parameter)
			{
				return parent.CanUndo;
			}
			public void Execute (object parameter)
			{
				parent.ZoomOut ();
			}
			#endregion
			private void ParentCanExecuteChanged (object sender, EventArgs e)
			{
				if (CanExecuteChanged != null)
				{
					CanExecuteChanged (this, e);
				}
			}
		}
		private class ZoomResetCommandImpl : ICommand
		{
			private DiagramCommandSet parent;
			public ZoomResetCommandImpl (DiagramCommandSet parent)
			{
				this.parent = parent;
				parent.CanRedoChanged += ParentCanExecuteChanged;
			}
			#region ICommand Members
			public event EventHandler CanExecuteChanged;
			public bool CanExecute (object parameter)
			{
				return parent.CanRedo;
			}
			public void Execute (object parameter)
			{
				parent.ZoomReset ();
			}
			#endregion
			private void ParentCanExecuteChanged (object sender, EventArgs e)
			{
				if (CanExecuteChanged != null)
				{
					CanExecuteChanged (this, e);
				}
			}
		}
		#endregion Commands
	}
}
