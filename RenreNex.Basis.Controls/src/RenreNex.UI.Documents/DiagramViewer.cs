using System;
using Avalonia.Controls;
using App;
using App.Selection;

namespace RenreNex.UI.Documents
{
	/// <summary>
	/// The tabs of a project's pages: every page is attached while its tab is shown, and the
	/// selected tab is the current document.
	/// </summary>
	public abstract class DiagramViewer : ControlAdapter
	{
		/// <summary>
		/// Attaches a page whose tab has been added.
		/// </summary>
		public virtual void AttachPage(ITabPage page)
		{
			AttachProject(page);
		}

		/// <summary>
		/// Detaches a page whose tab is removed.
		/// </summary>
		public virtual void DetachPage(ITabPage page)
		{
			DetachProject(page);
		}

		/// <summary>
		/// Reimplement this to restore the selection inside the page of the selected tab.
		/// </summary>
		protected virtual void RestoreSelection(EventArgs e)
		{
		}

		/// <summary>
		/// Returns the index of the selected tab, or -1.
		/// </summary>
		public int GetSelectedTabIndex()
		{
			return SelectedIndex < TabControl.Items.Count ? SelectedIndex : -1;
		}

		/// <summary>
		/// Selects the tab at the index; an index past the tabs selects none.
		/// </summary>
		public void SetSelectedTabIndex(int index)
		{
			SelectedIndex = index < TabControl.Items.Count ? index : -1;
			RestoreSelection(EventArgs.Empty);
		}

		/// <summary>
		/// Returns the page of the selected tab, or null.
		/// </summary>
		public ITabPage GetCurrentDocument()
		{
			return SelectedProject;
		}

		/// <summary>
		/// Returns true when no page has changes to save.
		/// </summary>
		public bool IsSaved()
		{
			ITabPage page = SelectedProject;
			return page == null || !page.CanSave;
		}

		/// <summary>
		/// Asks the project for a popup.
		/// </summary>
		protected void ShowPopup(ProjectPopupEventArgs e)
		{
			OnPopupRequested(e);
		}
	}
}
