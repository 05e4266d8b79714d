/*
 * Gives the base of a page shown in a project tab. Its virtual capability flags, text and view
 * properties and command hooks answer false, empty, null or nothing until a subclass overrides
 * them. The page keeps its own zoom, opacity, active and selected state. It raises an event when
 * the zoom, active or selected state changes, and offers protected On methods through which
 * subclasses raise the rest. Its tab is made on first request and carries the page in its Tag.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using RenreNex.UI.Projects;

namespace App.Selection
{
	/// <summary>
	/// A page shown as a tab of the project: its state, the commands it offers and the events
	/// that tell when they change. A page offers no command until a subclass says so.
	/// </summary>
	public abstract class ITabPage
	{
		/// <summary>
		/// Made on the first call of GetTabItem and kept after that; null until then.
		/// </summary>
		private TabItem tabItem;
		private bool isActive;
		private bool isSelected;
		/// <summary>
		/// Zoom and opacity start at 1.0, and no bound is kept on either here.
		/// </summary>
		private double zoom = 1.0;
		private double opacity = 1.0;

		/// <summary>
		/// Only ZoomChanged, StateChanged and SelectedChanged are raised by this class's own
		/// setters; every other event is raised only when a subclass calls its On method.
		/// </summary>
		public event EventHandler FileNameChanged;
		public event EventHandler DescriptionChanged;
		public event EventHandler ToolTipChanged;
		public event EventHandler LastBlockToolTipChanged;
		public event EventHandler CanZoomChanged;
		public event EventHandler CanCloseChanged;
		public event EventHandler CanSaveChanged;
		public event EventHandler ZoomChanged;
		public event EventHandler ViewChanged;
		public event EventHandler CanUndoChanged;
		public event EventHandler CanRedoChanged;
		public event EventHandler CanCutChanged;
		public event EventHandler CanCopyChanged;
		public event EventHandler CanSaveAllChanged;
		public event EventHandler CanRunChanged;
		public event EventHandler CanBuildChanged;
		public event EventHandler CanStopChanged;
		public event EventHandler CanReloadChanged;
		public event EventHandler IsReadOnlyChanged;
		public event EventHandler IsBusyChanged;
		public event EventHandler ContentChanged;
		public event EventHandler StateChanged;
		public event SeriesChangedHandler PopupRequested;
		public event EventHandler SelectedChanged;

		/// <summary>
		/// The tab that shows the page; its Tag is the page.
		/// </summary>
		public TabItem GetTabItem()
		{
			// The tab is built once, and its Tag points back to the page;
			// ControlAdapter.DestroyDiagram reads that Tag to find the page to detach and dispose
			// when it removes the last tab.
			if (tabItem == null)
			{
				tabItem = new TabItem();
				tabItem.Tag = this;
				// View is read only here, when the tab is first made; a later change of View does
				// not reach the tab's Content unless a subclass sets it.
				tabItem.Content = View;
			}
			return tabItem;
		}

		/// <summary>
		/// This and every other capability flag below answer false, so a page with no overrides
		/// offers no command.
		/// </summary>
		public virtual bool CanClose
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanDetach
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanDrag
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanDrop
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanEdit
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanFloat
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanHide
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanLock
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanMaximize
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanMinimize
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanPin
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanRename
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanResize
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanSave
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanZoom
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanUndo
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanRedo
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanCut
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanCopy
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanSaveAll
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanRun
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanBuild
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanStop
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanReload
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsBusy
		{
			get
			{
				return false;
			}
		}

		public virtual string Title
		{
			get
			{
				return "";
			}
		}

		/// <summary>
		/// Title is empty by default and both tooltip properties fall back to it: ToolTip returns
		/// Tooltip, which returns Title, so a subclass that overrides only Title changes all three.
		/// </summary>
		public virtual string Tooltip
		{
			get
			{
				return Title;
			}
		}

		public virtual string FileName
		{
			get
			{
				return "";
			}
		}

		public virtual string Description
		{
			get
			{
				return "";
			}
		}

		public virtual object Tag
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Content and the tab's Content both come from View, which is null by default, so a page
		/// with no View gives its tab no content.
		/// </summary>
		public virtual object Content
		{
			get
			{
				return View;
			}
		}

		public virtual object ToolTip
		{
			get
			{
				return Tooltip;
			}
		}

		public virtual object LastBlockToolTip
		{
			get
			{
				return null;
			}
		}

		public virtual Control View
		{
			get
			{
				return null;
			}
		}

		public virtual Control GetHeaderControl
		{
			get
			{
				// Calling this makes the tab if it does not exist yet; the result is null when the
				// header is unset or is not a Control, such as a plain string.
				return GetTabItem().Header as Control;
			}
		}

		public virtual bool CanPaste
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanDelete
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanPrint
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanExport
		{
			get
			{
				return false;
			}
		}

		public virtual bool CanSelectAll
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The header of the command that exports the page; null when the page cannot be exported.
		/// </summary>
		public virtual string ExportTitle
		{
			get
			{
				return null;
			}
		}

		public virtual void Cut()
		{
		}

		public virtual void Copy()
		{
		}

		public virtual void Paste()
		{
		}

		public virtual void Delete()
		{
		}

		public virtual void SelectAll()
		{
		}

		public virtual void Export(ProjectForm form)
		{
		}

		/// <summary>
		/// The element of the page that the editors work on, or null.
		/// </summary>
		public virtual object ActiveDiagram
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Opacity changes raise no event and are not compared with the old value.
		/// </summary>
		public virtual double Opacity
		{
			get
			{
				return opacity;
			}
			set
			{
				opacity = value;
			}
		}

		/// <summary>
		/// The scale of the page's view; a change raises ZoomChanged.
		/// </summary>
		public virtual double Zoom
		{
			get
			{
				return zoom;
			}
			set
			{
				// The exact comparison keeps a setter call with the same value, such as setting
				// 1.0 on a fresh page, from raising ZoomChanged.
				if (zoom != value)
				{
					zoom = value;
					OnZoomChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Whether the page is the active one of its project.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return isActive;
			}
			set
			{
				// The setter goes through the virtual SetActive, so an override of SetActive also
				// governs this property.
				SetActive(value);
			}
		}

		public virtual void SetActive(bool value)
		{
			if (isActive != value)
			{
				isActive = value;
				// A change of the active state is reported through StateChanged, since no event of
				// its own exists for it.
				OnStateChanged(EventArgs.Empty);
			}
		}

		public virtual bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				// As with Zoom, an unchanged value raises nothing.
				if (isSelected != value)
				{
					isSelected = value;
					OnSelectedChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Reset through Close, and the project and form hooks after them, do nothing here; each
		/// acts only where a subclass overrides it.
		/// </summary>
		public virtual void Reset()
		{
		}

		public virtual void Refresh()
		{
		}

		public virtual void Validate()
		{
		}

		public virtual void Save()
		{
		}

		public virtual void Load()
		{
		}

		public virtual void Expand()
		{
		}

		public virtual void Collapse()
		{
		}

		public virtual void Show()
		{
		}

		public virtual void Hide()
		{
		}

		public virtual void SaveAll()
		{
		}

		public virtual void Build()
		{
		}

		public virtual void Run()
		{
		}

		public virtual void Stop()
		{
		}

		public virtual void Reload()
		{
		}

		public virtual void Close()
		{
		}

		public virtual void BindProject(ProjectForm form)
		{
		}

		public virtual void UnbindProject(ProjectForm form)
		{
		}

		public virtual void OpenProject(ProjectForm form)
		{
		}

		public virtual void CloseProject(ProjectForm form)
		{
		}

		public virtual void AddForm(ProjectForm form)
		{
		}

		public virtual void RemoveForm(ProjectForm form)
		{
		}

		public virtual void ShowForm(ProjectForm form)
		{
		}

		public virtual void HideForm(ProjectForm form)
		{
		}

		public virtual void MoveTo(Point point)
		{
		}

		public virtual void BringToPoint(Point point)
		{
			// BringToPoint defers to MoveTo, so overriding MoveTo alone covers both.
			MoveTo(point);
		}

		public virtual SelectionContext GetParentItem()
		{
			// No parent selection context is given unless a subclass supplies one.
			return null;
		}

		/// <summary>
		/// Each On method raises its event with the page as sender; a subclass that overrides one
		/// must call the base method, or that event's handlers are not run.
		/// </summary>
		protected virtual void OnSelectedChanged(EventArgs e)
		{
			SelectedChanged?.Invoke(this, e);
		}

		protected virtual void OnPopupRequested(ProjectPopupEventArgs e)
		{
			PopupRequested?.Invoke(this, e);
		}

		protected virtual void OnFileNameChanged(EventArgs e)
		{
			FileNameChanged?.Invoke(this, e);
		}

		protected virtual void OnDescriptionChanged(EventArgs e)
		{
			DescriptionChanged?.Invoke(this, e);
		}

		protected virtual void OnToolTipChanged(EventArgs e)
		{
			ToolTipChanged?.Invoke(this, e);
		}

		protected virtual void OnLastBlockToolTipChanged(EventArgs e)
		{
			LastBlockToolTipChanged?.Invoke(this, e);
		}

		protected virtual void OnCanZoomChanged(EventArgs e)
		{
			CanZoomChanged?.Invoke(this, e);
		}

		protected virtual void OnCanCloseChanged(EventArgs e)
		{
			CanCloseChanged?.Invoke(this, e);
		}

		protected virtual void OnCanSaveChanged(EventArgs e)
		{
			CanSaveChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Runs from the Zoom setter after the new value is stored, so handlers read the new zoom.
		/// </summary>
		protected virtual void OnZoomChanged(EventArgs e)
		{
			ZoomChanged?.Invoke(this, e);
		}

		protected virtual void OnViewChanged(EventArgs e)
		{
			ViewChanged?.Invoke(this, e);
		}

		protected virtual void OnCanUndoChanged(EventArgs e)
		{
			CanUndoChanged?.Invoke(this, e);
		}

		protected virtual void OnCanRedoChanged(EventArgs e)
		{
			CanRedoChanged?.Invoke(this, e);
		}

		protected virtual void OnCanCutChanged(EventArgs e)
		{
			CanCutChanged?.Invoke(this, e);
		}

		protected virtual void OnCanCopyChanged(EventArgs e)
		{
			CanCopyChanged?.Invoke(this, e);
		}

		protected virtual void OnCanSaveAllChanged(EventArgs e)
		{
			CanSaveAllChanged?.Invoke(this, e);
		}

		protected virtual void OnCanRunChanged(EventArgs e)
		{
			CanRunChanged?.Invoke(this, e);
		}

		protected virtual void OnCanBuildChanged(EventArgs e)
		{
			CanBuildChanged?.Invoke(this, e);
		}

		protected virtual void OnCanStopChanged(EventArgs e)
		{
			CanStopChanged?.Invoke(this, e);
		}

		protected virtual void OnCanReloadChanged(EventArgs e)
		{
			CanReloadChanged?.Invoke(this, e);
		}

		protected virtual void OnIsReadOnlyChanged(EventArgs e)
		{
			IsReadOnlyChanged?.Invoke(this, e);
		}

		protected virtual void OnIsBusyChanged(EventArgs e)
		{
			IsBusyChanged?.Invoke(this, e);
		}

		protected virtual void OnContentChanged(EventArgs e)
		{
			ContentChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Runs from SetActive after isActive is set, so handlers see the new IsActive.
		/// </summary>
		protected virtual void OnStateChanged(EventArgs e)
		{
			StateChanged?.Invoke(this, e);
		}
	}
}
