using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using App;
using RenreNex.UI.Projects;

namespace App.Selection
{
	/// <summary>
	///The tab page
	/// </summary>
	public partial class ControlAdapter
	{
		/// <summary>Occurs when the file name has been changed</summary>
		public event EventHandler FileNameChanged;

		/// <summary>Occurs when the description has been changed</summary>
		public event EventHandler DescriptionChanged;

		/// <summary>Occurs when the selection has been changed</summary>
		public event EventHandler SelectionChanged;

		/// <summary>Occurs when the tooltip has been changed</summary>
		public event EventHandler ToolTipChanged;

		/// <summary>Occurs when the last block tooltip has been changed</summary>
		public event EventHandler LastBlockToolTipChanged;

		/// <summary>Occurs when the zoom availability has been changed</summary>
		public event EventHandler CanZoomChanged;

		/// <summary>Occurs when the Close status has been changed</summary>
		public event EventHandler CanCloseChanged;

		/// <summary>Occurs when the Save status has been changed</summary>
		public event EventHandler CanSaveChanged;

		/// <summary>Occurs when the zoom has been changed</summary>
		public event EventHandler ZoomChanged;

		/// <summary>Occurs when the active view has been changed</summary>
		public event EventHandler ActiveViewChanged;

		/// <summary>Occurs when the activity has been changed</summary>
		public event EventHandler IsActiveChanged;

		/// <summary>Occurs when the Undo status has been changed</summary>
		public event EventHandler CanUndoChanged;

		/// <summary>Occurs when the Redo status has been changed</summary>
		public event EventHandler CanRedoChanged;

		/// <summary>Occurs when the Cut status has been changed</summary>
		public event EventHandler CanCutChanged;

		/// <summary>Occurs when the Copy status has been changed</summary>
		public event EventHandler CanCopyChanged;

		/// <summary>Occurs when the SaveAll status has been changed</summary>
		public event EventHandler CanSaveAllChanged;

		/// <summary>Occurs when the Run status has been changed</summary>
		public event EventHandler CanRunChanged;

		/// <summary>Occurs when the Build status has been changed</summary>
		public event EventHandler CanBuildChanged;

		/// <summary>Occurs when the Stop status has been changed</summary>
		public event EventHandler CanStopChanged;

		/// <summary>Occurs when the Reload status has been changed</summary>
		public event EventHandler CanReloadChanged;

		/// <summary>Occurs when the read-only status has been changed</summary>
		public event EventHandler IsReadOnlyChanged;

		/// <summary>Occurs when the busy status has been changed</summary>
		public event EventHandler IsBusyChanged;

		/// <summary>Occurs when a page requests the popup</summary>
		public event SeriesChangedHandler PopupRequested;

		/// <summary>Occurs when the page content has been changed</summary>
		public event EventHandler ContentChanged;

		/// <summary>Occurs when the page state has been changed</summary>
		public event EventHandler StateChanged;

		/// <summary>Occurs when the control gets the focus</summary>
		public event EventHandler FocusGained;

		/// <summary>Occurs when the control loses the focus</summary>
		public event EventHandler FocusLost;

		/// <summary>Occurs when all statuses have been refreshed</summary>
		public event EventHandler StatusRefreshed;

		/// <summary>
		/// Gets the selected page
		/// </summary>
		/// <returns>The tab page</returns>
		public ITabPage SelectedProject
		{
			get
			{
				// Only a selected TabItem holds a page. Any other selected item, or none, yields
				// null.
				var tabItem = this.TabControl.SelectedItem as TabItem;
				if (tabItem == null)
				{
					return null;
				}
				// The Tag of a selected TabItem must hold an ITabPage or null. Any other object
				// makes this cast throw.
				return (ITabPage)tabItem.Tag;
			}
		}

		/// <summary>
		/// Subscribes to the events of the page
		/// </summary>
		/// <param name="project">The page</param>
		public virtual void AttachProject(ITabPage project)
		{
			// A null page is ignored. Each attach needs a matching DetachProject, and attaching
			// the same page twice subscribes every handler twice.
			if (project != null)
			{
				// The handlers read SelectedProject, not the sender. An event from an attached
				// page that is not selected therefore only re-syncs with the selected page.
				project.FileNameChanged += this.OnPageFileNameChanged;
				project.DescriptionChanged += this.OnPageDescriptionChanged;
				project.ToolTipChanged += this.OnPageToolTipChanged;
				project.LastBlockToolTipChanged += this.OnPageLastBlockToolTipChanged;
				project.CanZoomChanged += this.OnPageCanZoomChanged;
				project.CanCloseChanged += this.OnPageCanCloseChanged;
				project.CanSaveChanged += this.OnPageCanSaveChanged;
				project.ZoomChanged += this.OnPageZoomChanged;
				project.ViewChanged += this.OnPageViewChanged;
				project.CanUndoChanged += this.OnPageCanUndoChanged;
				project.CanRedoChanged += this.OnPageCanRedoChanged;
				project.CanCutChanged += this.OnPageCanCutChanged;
				project.CanCopyChanged += this.OnPageCanCopyChanged;
				project.CanSaveAllChanged += this.OnPageCanSaveAllChanged;
				project.CanRunChanged += this.OnPageCanRunChanged;
				project.CanBuildChanged += this.OnPageCanBuildChanged;
				project.CanStopChanged += this.OnPageCanStopChanged;
				project.CanReloadChanged += this.OnPageCanReloadChanged;
				project.IsReadOnlyChanged += this.OnPageIsReadOnlyChanged;
				project.IsBusyChanged += this.OnPageIsBusyChanged;
				project.PopupRequested += this.OnPagePopupRequested;
				project.ContentChanged += this.OnPageContentChanged;
				project.StateChanged += this.OnPageStateChanged;
			}
		}

		/// <summary>
		/// Unsubscribes from the events of the page
		/// </summary>
		/// <param name="project">The page</param>
		public virtual void DetachProject(ITabPage project)
		{
			// This removes one subscription of each handler. A page that was never attached is
			// left as it is.
			if (project != null)
			{
				project.FileNameChanged -= this.OnPageFileNameChanged;
				project.DescriptionChanged -= this.OnPageDescriptionChanged;
				project.ToolTipChanged -= this.OnPageToolTipChanged;
				project.LastBlockToolTipChanged -= this.OnPageLastBlockToolTipChanged;
				project.CanZoomChanged -= this.OnPageCanZoomChanged;
				project.CanCloseChanged -= this.OnPageCanCloseChanged;
				project.CanSaveChanged -= this.OnPageCanSaveChanged;
				project.ZoomChanged -= this.OnPageZoomChanged;
				project.ViewChanged -= this.OnPageViewChanged;
				project.CanUndoChanged -= this.OnPageCanUndoChanged;
				project.CanRedoChanged -= this.OnPageCanRedoChanged;
				project.CanCutChanged -= this.OnPageCanCutChanged;
				project.CanCopyChanged -= this.OnPageCanCopyChanged;
				project.CanSaveAllChanged -= this.OnPageCanSaveAllChanged;
				project.CanRunChanged -= this.OnPageCanRunChanged;
				project.CanBuildChanged -= this.OnPageCanBuildChanged;
				project.CanStopChanged -= this.OnPageCanStopChanged;
				project.CanReloadChanged -= this.OnPageCanReloadChanged;
				project.IsReadOnlyChanged -= this.OnPageIsReadOnlyChanged;
				project.IsBusyChanged -= this.OnPageIsBusyChanged;
				project.PopupRequested -= this.OnPagePopupRequested;
				project.ContentChanged -= this.OnPageContentChanged;
				project.StateChanged -= this.OnPageStateChanged;
			}
		}

		/// <summary>
		/// Refreshes all statuses from the selected page
		/// </summary>
		private void RefreshStatus()
		{
			// Each handler compares its cache with the selected page and raises an event only on a
			// difference, so repeated calls announce nothing new. CanZoom is synced before Zoom
			// because the zoom is only taken while the page allows zooming.
			var args = EventArgs.Empty;
			this.OnPageFileNameChanged(this, args);
			this.OnPageDescriptionChanged(this, args);
			this.OnPageCanZoomChanged(this, args);
			this.OnPageCanCloseChanged(this, args);
			this.OnPageCanSaveChanged(this, args);
			this.OnPageZoomChanged(this, args);
			this.OnPageToolTipChanged(this, args);
			this.OnPageLastBlockToolTipChanged(this, args);
			this.OnPageViewChanged(this, args);
			this.OnPageCanUndoChanged(this, args);
			this.OnPageCanRedoChanged(this, args);
			this.OnPageCanCutChanged(this, args);
			this.OnPageCanCopyChanged(this, args);
			this.OnPageCanSaveAllChanged(this, args);
			this.OnPageCanRunChanged(this, args);
			this.OnPageCanBuildChanged(this, args);
			this.OnPageCanStopChanged(this, args);
			this.OnPageCanReloadChanged(this, args);
			this.OnPageIsReadOnlyChanged(this, args);
			this.OnPageIsBusyChanged(this, args);
		}

		/// <summary>
		/// Refresh all projects
		/// </summary>
		public virtual void RefreshAllProjects()
		{
			// Every item must be a TabItem whose Tag holds an ITabPage; otherwise the cast or the
			// call throws.
			foreach (var tabItem in this.TabControl.Items)
			{
				((ITabPage)((TabItem)tabItem).Tag).Refresh();
			}
		}

		/// <summary>
		/// Load all projects
		/// </summary>
		public virtual void LoadAllProjects()
		{
			// The precondition is the same as for RefreshAllProjects: every item must be a TabItem
			// holding an ITabPage.
			foreach (var tabItem in this.TabControl.Items)
			{
				((ITabPage)((TabItem)tabItem).Tag).Load();
			}
		}

		/// <summary>
		/// Gets or sets whether the adapter is active
		/// </summary>
		/// <returns>The value</returns>
		public bool IsActive
		{
			get
			{
				return this.isActive;
			}
			set
			{
				// Only a real change raises IsActiveChanged.
				if (this.isActive != value)
				{
					this.isActive = value;
					this.OnIsActiveChanged(EventArgs.Empty);
					// Only deactivation is pushed to the selected page here. Activating a page is
					// left to RefreshTabStates.
					if (!this.isActive && this.SelectedProject != null)
					{
						this.SelectedProject.IsActive = false;
					}
				}
			}
		}

		/// <summary>
		/// Applies the selection to the tab pages
		/// </summary>
		public void RefreshTabStates()
		{
			// Select
			foreach (TabItem tabItem in this.tabControl.Items)
			{
				// Afterwards exactly the selected item's page is active and all others are
				// inactive. Items without a page are skipped.
				ITabPage project = tabItem.Tag as ITabPage;
				if (project != null)
				{
					project.IsActive = (this.tabControl.SelectedItem == tabItem);
				}
			}
		}

		/// <summary>
		/// Gets the active view
		/// </summary>
		/// <returns>The control</returns>
		public Control ActiveView
		{
			get
			{
				return this.activeView;
			}
		}

		/// <summary>Whether the zoom is available</summary>
		public bool CanZoom
		{
			get
			{
				// Every Can property reads false while notifications are suspended, whatever the
				// page reports. The cached flag is combined with IsOpen on each read.
				return this.allowCanZoom && this.IsOpen;
			}
		}

		/// <summary>Whether the page can be closed</summary>
		public bool CanClose
		{
			get
			{
				return this.allowCanClose && this.IsOpen;
			}
		}

		/// <summary>Whether the page can be saved</summary>
		public bool CanSave
		{
			get
			{
				return this.allowCanSave && this.IsOpen;
			}
		}

		/// <summary>Whether the Undo is available</summary>
		public bool CanUndo
		{
			get
			{
				return this.allowCanUndo && this.IsOpen;
			}
		}

		/// <summary>Whether the Redo is available</summary>
		public bool CanRedo
		{
			get
			{
				return this.allowCanRedo && this.IsOpen;
			}
		}

		/// <summary>Whether the Cut is available</summary>
		public bool CanCut
		{
			get
			{
				return this.allowCanCut && this.IsOpen;
			}
		}

		/// <summary>Whether the Copy is available</summary>
		public bool CanCopy
		{
			get
			{
				return this.allowCanCopy && this.IsOpen;
			}
		}

		/// <summary>Whether all pages can be saved</summary>
		public bool CanSaveAll
		{
			get
			{
				return this.allowCanSaveAll && this.IsOpen;
			}
		}

		/// <summary>Whether the page can be run</summary>
		public bool CanRun
		{
			get
			{
				return this.allowCanRun && this.IsOpen;
			}
		}

		/// <summary>Whether the page can be built</summary>
		public bool CanBuild
		{
			get
			{
				return this.allowCanBuild && this.IsOpen;
			}
		}

		/// <summary>Whether the page can be stopped</summary>
		public bool CanStop
		{
			get
			{
				return this.allowCanStop && this.IsOpen;
			}
		}

		/// <summary>Whether the page can be reloaded</summary>
		public bool CanReload
		{
			get
			{
				return this.allowCanReload && this.IsOpen;
			}
		}

		/// <summary>Whether the page is read-only</summary>
		public bool IsReadOnly
		{
			get
			{
				// This has the opposite sense to the Can properties: while notifications are
				// suspended, the page reads as read-only.
				return this.isReadOnly || !this.IsOpen;
			}
		}

		/// <summary>Whether the page is busy</summary>
		public bool IsBusy
		{
			get
			{
				// Likewise, the page reads as busy while notifications are suspended.
				return this.isBusy || !this.IsOpen;
			}
		}

		/// <summary>
		/// Gets the file name
		/// </summary>
		/// <returns>The name</returns>
		public string FileName
		{
			get
			{
				return this.fileName;
			}
		}

		/// <summary>
		/// Gets the description
		/// </summary>
		/// <returns>The description</returns>
		public string Description
		{
			get
			{
				return this.description;
			}
		}

		/// <summary>
		/// Gets the tooltip
		/// </summary>
		/// <returns>The tip</returns>
		public object ToolTip
		{
			get
			{
				return this.toolTip;
			}
		}

		/// <summary>
		/// Gets the last block tooltip
		/// </summary>
		/// <returns>The last block tip</returns>
		public object LastBlockToolTip
		{
			get
			{
				return this.lastBlockToolTip;
			}
		}

		/// <summary>
		/// Gets the zoom
		/// </summary>
		/// <returns>The value</returns>
		public double Zoom
		{
			get
			{
				// This reads the page live rather than the cached zoom. It needs a selected page
				// and throws when there is none.
				return this.SelectedProject.Zoom;
			}
			set
			{
				// The cache is written together with the page. When the page reports the new zoom,
				// OnPageZoomChanged finds no difference, so setting the zoom here raises no
				// ZoomChanged unless the page stores a different value.
				this.SelectedProject.Zoom = this.zoom = value;
			}
		}

		/// <summary>
		/// Adds the form to the selected page
		/// </summary>
		/// <param name="project">The form</param>
		public void AddForm(ProjectForm project)
		{
			// This and the other forwarders below need a selected page; with none they throw.
			this.SelectedProject.AddForm(project);
		}

		/// <summary>
		/// Removes the form from the selected page
		/// </summary>
		/// <param name="project">The form</param>
		public void RemoveForm(ProjectForm project)
		{
			this.SelectedProject.RemoveForm(project);
		}

		/// <summary>
		/// Shows the form in the selected page
		/// </summary>
		/// <param name="project">The form</param>
		public void ShowForm(ProjectForm project)
		{
			this.SelectedProject.ShowForm(project);
		}

		/// <summary>
		/// Hides the form in the selected page
		/// </summary>
		/// <param name="project">The form</param>
		public void HideForm(ProjectForm project)
		{
			this.SelectedProject.HideForm(project);
		}

		/// <summary>
		/// Invoked when the save all command is required
		/// </summary>
		public void SaveAll()
		{
			this.SelectedProject.SaveAll();
		}

		/// <summary>
		/// Invoked when the run command is required
		/// </summary>
		public void Run()
		{
			this.SelectedProject.Run();
		}

		/// <summary>
		/// Invoked when the build command is required
		/// </summary>
		public void Build()
		{
			this.SelectedProject.Build();
		}

		/// <summary>
		/// Placed in the specified point
		/// </summary>
		/// <param name="currentPoint">The point</param>
		public void BringToPoint(Avalonia.Point currentPoint)
		{
			this.SelectedProject.BringToPoint(currentPoint);
		}

		/// <summary>
		/// Invoked when the stop command is required
		/// </summary>
		public void Stop()
		{
			this.SelectedProject.Stop();
		}

		/// <summary>
		/// Invoked when the reload command is required
		/// </summary>
		public void Reload()
		{
			this.SelectedProject.Reload();
		}

		/// <summary>
		/// Invoked when the close command is required
		/// </summary>
		public void Close()
		{
			this.SelectedProject.Close();
		}

		/// <summary>
		/// Invoked when the save command is required
		/// </summary>
		public void Save()
		{
			this.SelectedProject.Save();
		}

		/// <summary>
		/// The operation is not supported
		/// </summary>
		public void ThrowNotSupported()
		{
			throw new NotSupportedException("TODO");
		}

		// Internal

		/// <summary>
		/// Checks whether events are on
		/// </summary>
		/// <returns>True if is active, false otherwise</returns>
		public bool IsOpen
		{
			get
			{
				// Zero means notifications are on. Each EventsDisable adds one and each
				// EventsEnable takes one away.
				return this.eventsCounter == 0;
			}
		}

		/// <summary>
		/// Enable events
		/// </summary>
		protected void EventsEnable()
		{
			// Calls must pair with EventsDisable. Only the step from 1 to 0 is announced: for
			// Disable, Disable, Enable, Enable, OnStatusChanged runs on the first Disable and the
			// last Enable only.
			if (--this.eventsCounter == 0)
			{
				this.OnStatusChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Disable events
		/// </summary>
		protected void EventsDisable()
		{
			// Only the step from 0 to 1 is announced, because that is when every Can property
			// turns false and IsReadOnly and IsBusy turn true.
			if (this.eventsCounter++ == 0)
			{
				this.OnStatusChanged(EventArgs.Empty);
			}
		}

		// Event raising

		protected virtual void OnFileNameChanged(EventArgs args)
		{
			if (this.FileNameChanged != null)
			{
				this.FileNameChanged(this, args);
			}
		}

		protected virtual void OnDescriptionChanged(EventArgs args)
		{
			if (this.DescriptionChanged != null)
			{
				this.DescriptionChanged(this, args);
			}
		}

		protected virtual void OnSelectionChanged(EventArgs args)
		{
			if (this.SelectionChanged != null)
			{
				this.SelectionChanged(this, args);
			}
		}

		protected virtual void OnToolTipChanged(EventArgs args)
		{
			if (this.ToolTipChanged != null)
			{
				this.ToolTipChanged(this, args);
			}
		}

		protected virtual void OnLastBlockToolTipChanged(EventArgs args)
		{
			if (this.LastBlockToolTipChanged != null)
			{
				this.LastBlockToolTipChanged(this, args);
			}
		}

		protected virtual void OnCanZoomChanged(EventArgs args)
		{
			if (this.CanZoomChanged != null)
			{
				this.CanZoomChanged(this, args);
			}
		}

		protected virtual void OnCanCloseChanged(EventArgs args)
		{
			if (this.CanCloseChanged != null)
			{
				this.CanCloseChanged(this, args);
			}
		}

		protected virtual void OnCanSaveChanged(EventArgs args)
		{
			if (this.CanSaveChanged != null)
			{
				this.CanSaveChanged(this, args);
			}
		}

		protected virtual void OnZoomChanged(EventArgs args)
		{
			if (this.ZoomChanged != null)
			{
				this.ZoomChanged(this, args);
			}
		}

		protected virtual void OnActiveViewChanged(EventArgs args)
		{
			if (this.ActiveViewChanged != null)
			{
				this.ActiveViewChanged(this, args);
			}
		}

		protected virtual void OnIsActiveChanged(EventArgs args)
		{
			if (this.IsActiveChanged != null)
			{
				this.IsActiveChanged(this, args);
			}
		}

		protected virtual void OnCanUndoChanged(EventArgs args)
		{
			if (this.CanUndoChanged != null)
			{
				this.CanUndoChanged(this, args);
			}
		}

		protected virtual void OnCanRedoChanged(EventArgs args)
		{
			if (this.CanRedoChanged != null)
			{
				this.CanRedoChanged(this, args);
			}
		}

		protected virtual void OnCanCutChanged(EventArgs args)
		{
			if (this.CanCutChanged != null)
			{
				this.CanCutChanged(this, args);
			}
		}

		protected virtual void OnCanCopyChanged(EventArgs args)
		{
			if (this.CanCopyChanged != null)
			{
				this.CanCopyChanged(this, args);
			}
		}

		protected virtual void OnCanSaveAllChanged(EventArgs args)
		{
			if (this.CanSaveAllChanged != null)
			{
				this.CanSaveAllChanged(this, args);
			}
		}

		protected virtual void OnCanRunChanged(EventArgs args)
		{
			if (this.CanRunChanged != null)
			{
				this.CanRunChanged(this, args);
			}
		}

		protected virtual void OnCanBuildChanged(EventArgs args)
		{
			if (this.CanBuildChanged != null)
			{
				this.CanBuildChanged(this, args);
			}
		}

		protected virtual void OnCanStopChanged(EventArgs args)
		{
			if (this.CanStopChanged != null)
			{
				this.CanStopChanged(this, args);
			}
		}

		protected virtual void OnCanReloadChanged(EventArgs args)
		{
			if (this.CanReloadChanged != null)
			{
				this.CanReloadChanged(this, args);
			}
		}

		protected virtual void OnIsReadOnlyChanged(EventArgs args)
		{
			if (this.IsReadOnlyChanged != null)
			{
				this.IsReadOnlyChanged(this, args);
			}
		}

		protected virtual void OnIsBusyChanged(EventArgs args)
		{
			if (this.IsBusyChanged != null)
			{
				this.IsBusyChanged(this, args);
			}
		}

		protected virtual void OnPopupRequested(ProjectPopupEventArgs args)
		{
			if (this.PopupRequested != null)
			{
				this.PopupRequested(this, args);
			}
		}

		protected virtual void OnContentChanged(EventArgs args)
		{
			if (this.ContentChanged != null)
			{
				this.ContentChanged(this, args);
			}
		}

		protected virtual void OnStateChanged(EventArgs args)
		{
			if (this.StateChanged != null)
			{
				this.StateChanged(this, args);
			}
		}

		protected virtual void OnFocusGained(EventArgs args)
		{
			if (this.FocusGained != null)
			{
				this.FocusGained(this, args);
			}
		}

		protected virtual void OnFocusLost(EventArgs args)
		{
			if (this.FocusLost != null)
			{
				this.FocusLost(this, args);
			}
		}

		protected virtual void OnStatusRefreshed(EventArgs args)
		{
			if (this.StatusRefreshed != null)
			{
				this.StatusRefreshed(this, args);
			}
		}

		// Property changes

		/// <summary>
		/// Occurs when the file name of the page has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageFileNameChanged(object sender, EventArgs args)
		{
			// Strings compare by value, so only a real text change raises FileNameChanged. Unlike
			// the availability flags, this is not held back while suspended.
			if (this.fileName != FileNameStatus(this.SelectedProject))
			{
				this.fileName = FileNameStatus(this.SelectedProject);
				this.OnFileNameChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the description of the page has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageDescriptionChanged(object sender, EventArgs args)
		{
			if (this.description != DescriptionStatus(this.SelectedProject))
			{
				this.description = DescriptionStatus(this.SelectedProject);
				this.OnDescriptionChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the view of the page has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageViewChanged(object sender, EventArgs args)
		{
			// Views compare by reference, so only a different control instance counts as a change.
			if (this.activeView != ViewStatus(this.SelectedProject))
			{
				this.activeView = ViewStatus(this.SelectedProject);
				this.OnActiveViewChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the tooltip of the page has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageToolTipChanged(object sender, EventArgs args)
		{
			// Objects compare by reference here. An equal value held in a new instance still
			// counts as a change and raises the event.
			if (this.toolTip != ToolTipStatus(this.SelectedProject))
			{
				this.toolTip = ToolTipStatus(this.SelectedProject);
				this.OnToolTipChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the last block tooltip of the page has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageLastBlockToolTipChanged(object sender, EventArgs args)
		{
			if (this.lastBlockToolTip != LastBlockToolTipStatus(this.SelectedProject))
			{
				this.lastBlockToolTip = LastBlockToolTipStatus(this.SelectedProject);
				this.OnLastBlockToolTipChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the zoom availability has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageCanZoomChanged(object sender, EventArgs args)
		{
			// A difference means the page holds the negation of the cache, so flipping the cache
			// stores the new value. The cache is updated even while suspended; only the event is
			// held back.
			if (allowCanZoom != AllowCanZoom(this.SelectedProject))
			{
				allowCanZoom = !allowCanZoom;
				this.RaiseCanZoomChanged(args);
				// Zoom updates are ignored while zooming is unavailable, so the zoom is re-read
				// here in case it became available.
				this.OnPageZoomChanged(sender, args);
			}
		}

		/// <summary>
		/// Occurs when the Close status has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageCanCloseChanged(object sender, EventArgs args)
		{
			if (allowCanClose != AllowCanClose(this.SelectedProject))
			{
				allowCanClose = !allowCanClose;
				this.RaiseCanCloseChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the Save status has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageCanSaveChanged(object sender, EventArgs args)
		{
			if (allowCanSave != AllowCanSave(this.SelectedProject))
			{
				allowCanSave = !allowCanSave;
				this.RaiseCanSaveChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the zoom has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageZoomChanged(object sender, EventArgs args)
		{
			// While the page disallows zooming, the cached zoom keeps its last value and no
			// ZoomChanged is raised. This check does not depend on IsOpen.
			if (AllowCanZoom(this.SelectedProject) && this.zoom != ZoomStatus(this.SelectedProject))
			{
				this.zoom = ZoomStatus(this.SelectedProject);
				this.OnZoomChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the Undo status has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageCanUndoChanged(object sender, EventArgs args)
		{
			if (allowCanUndo != AllowCanUndo(this.SelectedProject))
			{
				allowCanUndo = !allowCanUndo;
				this.RaiseCanUndoChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the Redo status has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageCanRedoChanged(object sender, EventArgs args)
		{
			if (allowCanRedo != AllowCanRedo(this.SelectedProject))
			{
				allowCanRedo = !allowCanRedo;
				this.RaiseCanRedoChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the Cut status has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageCanCutChanged(object sender, EventArgs args)
		{
			if (allowCanCut != AllowCanCut(this.SelectedProject))
			{
				allowCanCut = !allowCanCut;
				this.RaiseCanCutChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the Copy status has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageCanCopyChanged(object sender, EventArgs args)
		{
			if (allowCanCopy != AllowCanCopy(this.SelectedProject))
			{
				allowCanCopy = !allowCanCopy;
				this.RaiseCanCopyChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the SaveAll status has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageCanSaveAllChanged(object sender, EventArgs args)
		{
			if (allowCanSaveAll != AllowCanSaveAll(this.SelectedProject))
			{
				allowCanSaveAll = !allowCanSaveAll;
				this.RaiseCanSaveAllChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the Run status has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageCanRunChanged(object sender, EventArgs args)
		{
			if (allowCanRun != AllowCanRun(this.SelectedProject))
			{
				allowCanRun = !allowCanRun;
				this.RaiseCanRunChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the Build status has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageCanBuildChanged(object sender, EventArgs args)
		{
			if (allowCanBuild != AllowCanBuild(this.SelectedProject))
			{
				allowCanBuild = !allowCanBuild;
				this.RaiseCanBuildChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the Stop status has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageCanStopChanged(object sender, EventArgs args)
		{
			if (allowCanStop != AllowCanStop(this.SelectedProject))
			{
				allowCanStop = !allowCanStop;
				this.RaiseCanStopChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the Reload status has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageCanReloadChanged(object sender, EventArgs args)
		{
			if (allowCanReload != AllowCanReload(this.SelectedProject))
			{
				allowCanReload = !allowCanReload;
				this.RaiseCanReloadChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the read-only status has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageIsReadOnlyChanged(object sender, EventArgs args)
		{
			if (isReadOnly != ReadOnlyStatus(this.SelectedProject))
			{
				isReadOnly = !isReadOnly;
				this.RaiseIsReadOnlyChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the busy status has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageIsBusyChanged(object sender, EventArgs args)
		{
			if (isBusy != BusyStatus(this.SelectedProject))
			{
				isBusy = !isBusy;
				this.RaiseIsBusyChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the status changes
		/// </summary>
		/// <param name="args">The arguments</param>
		private void OnStatusChanged(EventArgs args)
		{
			// This runs both on suspend and on resume. StatusRefreshed goes first, then an event
			// for each flag whose public value flips with IsOpen.
			this.OnStatusRefreshed(args);

			// A Can flag cached as false reads false both ways, so only flags cached as true are
			// announced.
			if (allowCanSaveAll)
			{
				this.OnCanSaveAllChanged(args);
			}

			if (allowCanRun)
			{
				this.OnCanRunChanged(args);
			}

			if (allowCanBuild)
			{
				this.OnCanBuildChanged(args);
			}

			if (allowCanStop)
			{
				this.OnCanStopChanged(args);
			}

			if (allowCanReload)
			{
				this.OnCanReloadChanged(args);
			}

			if (allowCanZoom)
			{
				this.OnCanZoomChanged(args);
			}

			if (allowCanClose)
			{
				this.OnCanCloseChanged(args);
			}

			if (allowCanSave)
			{
				this.OnCanSaveChanged(args);
			}

			if (allowCanUndo)
			{
				this.OnCanUndoChanged(args);
			}

			if (allowCanRedo)
			{
				this.OnCanRedoChanged(args);
			}

			if (allowCanCut)
			{
				this.OnCanCutChanged(args);
			}

			if (allowCanCopy)
			{
				this.OnCanCopyChanged(args);
			}

			// Read-only and busy are the inverse case. A cached true reads true both ways, so only
			// false caches are announced.
			if (!isReadOnly)
			{
				this.OnIsReadOnlyChanged(args);
			}

			if (!isBusy)
			{
				this.OnIsBusyChanged(args);
			}
		}

		/// <summary>
		/// Raises the SaveAll status change when events are on
		/// </summary>
		/// <param name="args">The arguments</param>
		private void RaiseCanSaveAllChanged(EventArgs args)
		{
			// The event is held back while suspended, but the cache is already updated. On resume
			// OnStatusChanged announces the flag if it is now true; a flag that turned false reads
			// false before and after, so nothing is missed.
			if (this.IsOpen)
			{
				this.OnCanSaveAllChanged(args);
			}
		}

		/// <summary>
		/// Raises the Run status change when events are on
		/// </summary>
		/// <param name="args">The arguments</param>
		private void RaiseCanRunChanged(EventArgs args)
		{
			if (this.IsOpen)
			{
				this.OnCanRunChanged(args);
			}
		}

		/// <summary>
		/// Raises the Build status change when events are on
		/// </summary>
		/// <param name="args">The arguments</param>
		private void RaiseCanBuildChanged(EventArgs args)
		{
			if (this.IsOpen)
			{
				this.OnCanBuildChanged(args);
			}
		}

		/// <summary>
		/// Raises the Stop status change when events are on
		/// </summary>
		/// <param name="args">The arguments</param>
		private void RaiseCanStopChanged(EventArgs args)
		{
			if (this.IsOpen)
			{
				this.OnCanStopChanged(args);
			}
		}

		/// <summary>
		/// Raises the Reload status change when events are on
		/// </summary>
		/// <param name="args">The arguments</param>
		private void RaiseCanReloadChanged(EventArgs args)
		{
			if (this.IsOpen)
			{
				this.OnCanReloadChanged(args);
			}
		}

		/// <summary>
		/// Raises the read-only status change when events are on
		/// </summary>
		/// <param name="args">The arguments</param>
		private void RaiseIsReadOnlyChanged(EventArgs args)
		{
			if (this.IsOpen)
			{
				this.OnIsReadOnlyChanged(args);
			}
		}

		/// <summary>
		/// Raises the busy status change when events are on
		/// </summary>
		/// <param name="args">The arguments</param>
		private void RaiseIsBusyChanged(EventArgs args)
		{
			if (this.IsOpen)
			{
				this.OnIsBusyChanged(args);
			}
		}

		/// <summary>
		/// Raises the zoom availability change when events are on
		/// </summary>
		/// <param name="args">The arguments</param>
		private void RaiseCanZoomChanged(EventArgs args)
		{
			if (this.IsOpen)
			{
				this.OnCanZoomChanged(args);
			}
		}

		/// <summary>
		/// Raises the Close status change when events are on
		/// </summary>
		/// <param name="args">The arguments</param>
		private void RaiseCanCloseChanged(EventArgs args)
		{
			if (this.IsOpen)
			{
				this.OnCanCloseChanged(args);
			}
		}

		/// <summary>
		/// Raises the Save status change when events are on
		/// </summary>
		/// <param name="args">The arguments</param>
		private void RaiseCanSaveChanged(EventArgs args)
		{
			if (this.IsOpen)
			{
				this.OnCanSaveChanged(args);
			}
		}

		/// <summary>
		/// Raises the Undo status change when events are on
		/// </summary>
		/// <param name="args">The arguments</param>
		private void RaiseCanUndoChanged(EventArgs args)
		{
			if (this.IsOpen)
			{
				this.OnCanUndoChanged(args);
			}
		}

		/// <summary>
		/// Raises the Redo status change when events are on
		/// </summary>
		/// <param name="args">The arguments</param>
		private void RaiseCanRedoChanged(EventArgs args)
		{
			if (this.IsOpen)
			{
				this.OnCanRedoChanged(args);
			}
		}

		/// <summary>
		/// Raises the Cut status change when events are on
		/// </summary>
		/// <param name="args">The arguments</param>
		private void RaiseCanCutChanged(EventArgs args)
		{
			if (this.IsOpen)
			{
				this.OnCanCutChanged(args);
			}
		}

		/// <summary>
		/// Raises the Copy status change when events are on
		/// </summary>
		/// <param name="args">The arguments</param>
		private void RaiseCanCopyChanged(EventArgs args)
		{
			if (this.IsOpen)
			{
				this.OnCanCopyChanged(args);
			}
		}

		/// <summary>
		/// Occurs when the page requests the popup
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPagePopupRequested(object sender, ProjectPopupEventArgs args)
		{
			// Popup, content and state events pass through unfiltered and ungated, with the
			// adapter as sender and the page's own arguments.
			this.OnPopupRequested(args);
		}

		/// <summary>
		/// Occurs when the page content has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageContentChanged(object sender, EventArgs args)
		{
			this.OnContentChanged(args);
		}

		/// <summary>
		/// Occurs when the page state has been changed
		/// </summary>
		/// <param name="sender">The page</param>
		/// <param name="args">The arguments</param>
		private void OnPageStateChanged(object sender, EventArgs args)
		{
			this.OnStateChanged(args);
			RaiseEditStateChanged();
		}

		/// <summary>
		/// Checks whether the control has the focus
		/// </summary>
		/// <returns>True if focused, false otherwise</returns>
		public bool IsFocused
		{
			get
			{
				return this.isFocused;
			}
		}

		/// <summary>
		/// Sets the focus state
		/// </summary>
		/// <param name="value">The state</param>
		private void SetFocus(bool value)
		{
			// Focus events can repeat, for example when focus moves between children of the tab
			// control. This check keeps a repeat from raising FocusGained or FocusLost again.
			if (this.isFocused != value)
			{
				this.isFocused = value;
				if (this.isFocused)
				{
					this.OnFocusGained(EventArgs.Empty);
					return;
				}
				this.OnFocusLost(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Invoked when focus is awarded
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="args">The arguments</param>
		private void OnGotFocus(object sender, GotFocusEventArgs args)
		{
			// Invoke

			this.SetFocus(true);
		}

		/// <summary>
		/// Invoked when focus is removed
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="args">The arguments</param>
		private void OnLostFocus(object sender, RoutedEventArgs args)
		{
			// Invoke
			
			this.SetFocus(false);
		}

		/// <summary>
		/// With no page, every availability helper answers false. The value helpers return "", null
		/// or 1.0, which match the initial field values.
		/// </summary>
		private static bool AllowCanZoom(ITabPage project)
		{
			return project != null && project.CanZoom;
		}

		private static bool AllowCanClose(ITabPage project)
		{
			return project != null && project.CanClose;
		}

		private static bool AllowCanSave(ITabPage project)
		{
			return project != null && project.CanSave;
		}

		private static bool AllowCanUndo(ITabPage project)
		{
			return project != null && project.CanUndo;
		}

		private static bool AllowCanRedo(ITabPage project)
		{
			return project != null && project.CanRedo;
		}

		private static bool AllowCanCut(ITabPage project)
		{
			return project != null && project.CanCut;
		}

		private static bool AllowCanCopy(ITabPage project)
		{
			return project != null && project.CanCopy;
		}

		private static bool AllowCanSaveAll(ITabPage project)
		{
			return project != null && project.CanSaveAll;
		}

		private static bool AllowCanRun(ITabPage project)
		{
			return project != null && project.CanRun;
		}

		private static bool AllowCanBuild(ITabPage project)
		{
			return project != null && project.CanBuild;
		}

		private static bool AllowCanStop(ITabPage project)
		{
			return project != null && project.CanStop;
		}

		private static bool AllowCanReload(ITabPage project)
		{
			return project != null && project.CanReload;
		}

		private static bool ReadOnlyStatus(ITabPage project)
		{
			return project != null && project.IsReadOnly;
		}

		private static bool BusyStatus(ITabPage project)
		{
			return project != null && project.IsBusy;
		}

		private static string FileNameStatus(ITabPage project)
		{
			if (project != null)
			{
				return project.FileName;
			}
			
			return "";
		}
		
		private static string DescriptionStatus(ITabPage project)
		{
			if (project != null)
			{
				return project.Description;
			}
			
			return "";
		}
	   
		private static Avalonia.Controls.Control ViewStatus(ITabPage project)
		{
			if (project != null)
			{
				return project.View;
			}
			
			return null;
		}

		private static object ToolTipStatus(ITabPage project)
		{
			if (project != null)
			{
				return project.ToolTip;
			}
			
			return null;
		}

		private static object LastBlockToolTipStatus(ITabPage project)
		{
			if (project != null)
			{
				return project.LastBlockToolTip;
			}
			
			return null;
		}

		private static double ZoomStatus(ITabPage project)
		{
			if (project != null)
			{
				return project.Zoom;
			}
			
			// 1.0 is also the initial cached zoom.
			return 1.0;
		}

		private static void RefreshPage(ITabPage project)
		{
			if (project != null)
			{
				project.Refresh();
			}
		}
	}
}
