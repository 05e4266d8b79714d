using System;
using System.Windows;
using System.Windows.Controls;
using Collections;
using Factories;
using Model;
using RenreNex.UI.Documents;
using RenreNex.UI.Projects;

namespace DocumentPages
{
	/// <summary>
	/// A page of a project's page table: a tab holding its own tabs of views of one model page.
	/// What the table asks of the page is answered by the view that is current, and the news of
	/// that view is passed on as the page's own.
	/// </summary>
	public abstract class DocumentPage : PrintableTabItem
	{
		/// <summary>
		/// The views of the page.
		/// </summary>
		protected readonly PageTabs tabs;

		/// <summary>
		/// The table the page is shown in, which records the page's changes.
		/// </summary>
		protected DiagramTable diagramPage;

		private DiagramList element;
		private ProjectTabBase current;

		protected DocumentPage()
		{
			tabs = new PageTabs();
			tabs.CurrentPageChanged += OnCurrentPageChanged;
			((ContentControl)this).Content = tabs.GetTabControl();
		}

		/// <summary>
		/// Gets the model page shown.
		/// </summary>
		public DiagramList Element
		{
			get { return element; }
		}

		/// <summary>
		/// Gets the table the page is shown in.
		/// </summary>
		public DiagramTable Table
		{
			get { return diagramPage; }
		}

		/// <summary>
		/// Shows the model page in the table; the views read it again.
		/// </summary>
		public void SetElement(DiagramList value, DiagramTable table)
		{
			element = value;
			diagramPage = table;
			Header = value == null ? "" : value.GetName().GetText();
			foreach (object page in tabs.GetPages())
			{
				if (page is EquationPage)
				{
					((EquationPage)page).Bind(value);
				}
				else if (page is DesignPage)
				{
					((DesignPage)page).Bind(value);
				}
			}
		}

		/// <summary>
		/// Whether the page can be renamed: it shows a model page.
		/// </summary>
		public bool CanRename()
		{
			return element != null;
		}

		/// <summary>
		/// Returns the state of the current view, from which it can be restored.
		/// </summary>
		public virtual Subject GetActiveState()
		{
			return current == null ? null : current.CreateView();
		}

		public override Subject CreateView()
		{
			return GetActiveState();
		}

		private void OnCurrentPageChanged(object sender, EventArgs e)
		{
			if (current != null)
			{
				Unfollow(current);
			}
			current = tabs.GetCurrentPage() as ProjectTabBase;
			if (current != null)
			{
				Follow(current);
			}
			OnRefreshed(e);
			OnOpened(e);
			OnSelected(e);
			OnLoaded(e);
			OnUnloaded(e);
		}

		private void Follow(ProjectTabBase page)
		{
			page.AddLoaded(OnViewLoaded);
			page.AddUnloaded(OnViewUnloaded);
			page.AddOpened(OnViewOpened);
			page.AddModified(OnViewModified);
			page.AddRenamed(OnViewRenamed);
			page.AddSelected(OnViewSelected);
			page.AddCompiled(OnViewCompiled);
			page.AddRunning(OnViewRunning);
			page.AddStopped(OnViewStopped);
			page.AddZoomChanged(OnViewZoomChanged);
			page.AddResized(OnViewResized);
			page.AddSaved(OnViewSaved);
		}

		private void Unfollow(ProjectTabBase page)
		{
			page.RemoveLoaded(OnViewLoaded);
			page.RemoveUnloaded(OnViewUnloaded);
			page.RemoveOpened(OnViewOpened);
			page.RemoveModified(OnViewModified);
			page.RemoveRenamed(OnViewRenamed);
			page.RemoveSelected(OnViewSelected);
			page.RemoveCompiled(OnViewCompiled);
			page.RemoveRunning(OnViewRunning);
			page.RemoveStopped(OnViewStopped);
			page.RemoveZoomChanged(OnViewZoomChanged);
			page.RemoveResized(OnViewResized);
			page.RemoveSaved(OnViewSaved);
		}

		private void OnViewLoaded(object sender, EventArgs e) { OnLoaded(e); }

		private void OnViewUnloaded(object sender, EventArgs e) { OnUnloaded(e); }

		private void OnViewOpened(object sender, EventArgs e) { OnOpened(e); }

		private void OnViewModified(object sender, EventArgs e) { OnModified(e); }

		private void OnViewRenamed(object sender, EventArgs e) { OnRenamed(e); }

		private void OnViewSelected(object sender, EventArgs e) { OnSelected(e); }

		private void OnViewCompiled(object sender, EventArgs e) { OnCompiled(e); }

		private void OnViewRunning(object sender, EventArgs e) { OnRunning(e); }

		private void OnViewStopped(object sender, EventArgs e) { OnStopped(e); }

		private void OnViewZoomChanged(object sender, EventArgs e) { OnZoomChanged(e); }

		private void OnViewResized(object sender, EventArgs e) { OnResized(e); }

		private void OnViewSaved(object sender, EventArgs e) { OnSaved(e); }

		#region The current view's state

		public override bool IsModified
		{
			get { return current != null && current.IsModified; }
		}

		public override bool IsDirty
		{
			get { return current != null && current.IsDirty; }
		}

		public override bool IsLocked
		{
			get { return current != null && current.IsLocked; }
		}

		public override bool IsSaved
		{
			get { return current != null && current.IsSaved; }
		}

		public override bool IsLoaded
		{
			get { return current != null && current.IsLoaded; }
		}

		public override bool IsPinned
		{
			get { return current != null && current.IsPinned; }
		}

		public override string Title
		{
			get { return current == null ? "" : current.Title; }
		}

		public override string Status
		{
			get { return current == null ? "" : current.Status; }
		}

		public override object Content
		{
			get { return current == null ? null : current.Content; }
		}

		public override UIElement Presenter
		{
			get { return current == null ? null : current.Presenter; }
		}

		public override double Zoom
		{
			get { return current == null ? 1.0 : current.Zoom; }
			set
			{
				if (current != null)
				{
					current.Zoom = value;
				}
			}
		}

		public override void ApplyZoom(double zoom)
		{
			Zoom = zoom;
		}

		public override void Refresh()
		{
			if (current != null)
			{
				current.Refresh();
			}
		}

		public override void Reload()
		{
			foreach (object page in tabs.GetPages())
			{
				if (page is ProjectTabBase)
				{
					((ProjectTabBase)page).Reload();
				}
				else if (page is DiagramCommandSet)
				{
					((DiagramCommandSet)page).UpdateView();
				}
			}
		}

		public override void Export(ProjectForm form)
		{
			if (current != null)
			{
				current.Export(form);
			}
		}

		public override void Validate()
		{
			if (current != null && current.IsDirty)
			{
				current.Validate();
			}
		}

		public override void Compile()
		{
			if (current != null && current.IsLocked)
			{
				current.Compile();
			}
		}

		public override void Run()
		{
			if (current != null && current.IsSaved)
			{
				current.Run();
			}
		}

		public override void MoveTo(Point point)
		{
			if (current != null && current.IsSaved)
			{
				current.MoveTo(point);
			}
		}

		public override void Select()
		{
			if (current != null && current.IsLoaded)
			{
				current.Select();
			}
		}

		public override void Deselect()
		{
			if (current != null && current.IsPinned)
			{
				current.Deselect();
			}
		}

		public override void Focus2()
		{
			if (current != null && current.IsModified)
			{
				current.Focus2();
			}
		}

		public override void Blur()
		{
			if (current != null && current.IsModified)
			{
				current.Blur();
			}
		}

		#endregion
	}

	/// <summary>
	/// The tabs of the views of a page and the view that is current.
	/// </summary>
	public class PageTabs
	{
		private readonly TabControl tabControl = new TabControl();

		public PageTabs()
		{
			tabControl.SelectionChanged += OnSelectionChanged;
		}

		/// <summary>
		/// Raised when another view becomes current.
		/// </summary>
		public event EventHandler CurrentPageChanged;

		public TabControl GetTabControl()
		{
			return tabControl;
		}

		/// <summary>
		/// Returns the views, in the order of their tabs.
		/// </summary>
		public System.Collections.Generic.List<object> GetPages()
		{
			System.Collections.Generic.List<object> pages = new System.Collections.Generic.List<object>();
			foreach (object item in tabControl.Items)
			{
				TabItem tab = item as TabItem;
				if (tab != null && tab.Tag != null)
				{
					pages.Add(tab.Tag);
				}
			}
			return pages;
		}

		/// <summary>
		/// Returns the view of the selected tab, or null.
		/// </summary>
		public object GetCurrentPage()
		{
			TabItem tab = tabControl.SelectedItem as TabItem;
			return tab == null ? null : tab.Tag;
		}

		/// <summary>
		/// Selects the tab of the view.
		/// </summary>
		public void SetCurrentPage(object page)
		{
			foreach (object item in tabControl.Items)
			{
				TabItem tab = item as TabItem;
				if (tab != null && tab.Tag == page)
				{
					tabControl.SelectedItem = tab;
					return;
				}
			}
		}

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.OriginalSource == tabControl)
			{
				e.Handled = true;
				if (CurrentPageChanged != null)
				{
					CurrentPageChanged(this, EventArgs.Empty);
				}
			}
		}
	}
}
