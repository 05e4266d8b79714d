using System;
using System.Resources;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Abstractions;
using App.Tree;
using Factories;
using Model;
using RenreNex.UI.Projects;
using RenreNex.UI.Utils;

namespace RenreNex.UI.Documents
{
	/// <summary>
	/// Represents a table of pages containing the visual diagrams.
	/// </summary>
	public partial class DiagramTable : DeferredRefresher
	{
		/// <summary>
		/// Header texts for the tab, read once per type from the resources named after this class;
		/// a missing key leaves the field null.
		/// </summary>
		private static readonly string closeText;
		private static readonly string hiddenText;
		private static readonly string nameText;

		static DiagramTable ()
		{
			ResourceManager resources = new ResourceManager (typeof(DiagramTable));
			closeText = resources.GetString ("closeText");
			hiddenText = resources.GetString ("hiddenText");
			nameText = resources.GetString ("nameText");
		}

		private EventSignalSource store;

		/// <summary>
		/// Gets or sets the source of pages.
		/// </summary>
		public EventSignalSource Store
		{
			get
			{
				return store;
			}
			set
			{
				// Only a different instance triggers the detach and attach pair, so assigning the
				// same store again keeps the tabs and subscriptions as they are.
				if (!Object.ReferenceEquals (store, value)) 
				{
					OnSourceChanging (EventArgs.Empty);
					store = value;
					OnSourceChanged (EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Raises when the source of pages is changing.
		/// </summary>
		public event EventHandler SourceChanging;

		/// <summary>
		/// Raises when the source of pages has changed.
		/// </summary>
		public event EventHandler SourceChanged;

		/// <summary>
		/// Raises when the source of pages is changing.
		/// </summary>
		protected virtual void OnSourceChanging(EventArgs e)
		{
			// Handlers are removed before the tabs, so nothing from the old store reaches this
			// table while it is being emptied.
			if (store != null)
			{
				store.InsertAt -= EventInsertAtHandler;
				store.Remove -= EventRemoveHandler;
				store.Replace -= EventReplaceHandler;
				store.Insert -= EventInsertHandler;

				// Tabs are removed from the last index down, so each index passed still matches
				// the store; with three pages the calls go for 2, 1, then 0.
				for (int i = store.Count - 1; i >= 0; i--)
				{
					RemoveEventAtHandler (store [i], i);
				}
			}

			if (SourceChanging != null)
			{
				SourceChanging (this, e);
			}
		}
			
		/// <summary>
		/// Raises when the source of pages has been changed.
		/// </summary>
		protected virtual void OnSourceChanged(EventArgs e)
		{
			if (store != null)
			{
				// Subscription comes before the initial fill, and the fill runs in ascending order
				// so each page lands at its own store index.
				store.InsertAt += EventInsertAtHandler;
				store.Remove += EventRemoveHandler;
				store.Replace += EventReplaceHandler;
				store.Insert += EventInsertHandler;

				for (int i = 0; i < store.Count; i++)
				{
					InsertEventAtHandler (store [i], i);
				}
			}

			if (SourceChanged != null)
			{
				SourceChanged (this, e);
			}
		}

		void EventInsertAtHandler (object sender, EventSignalSourceArgs e)
		{
			InsertEventAtHandler (e.Value, e.Index);
		}

		void EventRemoveHandler (object sender, EventSignalSourceArgs e)
		{
			RemoveEventAtHandler (e.Value, e.Index);
		}

		/// <summary>
		/// Adds the specified page.
		/// </summary>
		public override void AttachPage (ProjectTabBase page)
		{
			base.AttachPage (page);

			// Only diagram pages feed the per-page selection into PageIndex; other tab types are
			// attached without that hook.
			if (page is DiagramPage) 
			{
				((DiagramPage)page).EquationTab.SelectionChanged += DiagramSelectionChangedHandler;
			}

			UpdateMenu ();
			UpdateControlState ();
		}

		/// <summary>
		/// Removes the specified page.
		/// </summary>
		public override void DetachPage (ProjectTabBase page)
		{
			base.DetachPage (page);

			if (page is DiagramPage) 
			{
				((DiagramPage)page).EquationTab.SelectionChanged -= DiagramSelectionChangedHandler;
			}

			UpdateMenu ();
			UpdateControlState ();
		}

		void DiagramSelectionChangedHandler (object sender, EventArgs e)
		{
			DiagramCommandSet commandSet = sender as DiagramCommandSet;
			// Events from any sender that is not a command set are ignored.
			if (commandSet != null) 
			{
				PageIndex = ((Selector)commandSet.Control).SelectedIndex;
			}
		}

		/// <summary>
		/// Minus one means no item is selected on the current page.
		/// </summary>
		private int pageIndex = -1;

		/// <summary>
		/// Gets the selected index within the current page. The index is 0 based.
		/// </summary>
		public int PageIndex
		{
			get
			{
				return pageIndex;
			}
			set
			{
				// The event fires only when the value actually changes.
				if (pageIndex != value) 
				{
					pageIndex = value;
					OnPageIndexChanged (EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Raises when the page index has been changed.
		/// </summary>
		public event EventHandler PageIndexChanged;

		/// <summary>
		/// Raises when the page index has been changed.
		/// </summary>
		protected virtual void OnPageIndexChanged(EventArgs e)
		{
			if (PageIndexChanged != null) 
			{
				PageIndexChanged (this, e);
			}
		}
			
		/// <summary>
		/// Handles the selection changes.
		/// </summary>
		protected override void RefreshTabs(EventArgs e)
		{
			base.RefreshTabs (e);

			// After a tab switch PageIndex is taken from the newly shown page, since the selection
			// tracked before belonged to the previous page; with no tab selected it keeps its last
			// value.
			if (SelectedIndex >= 0) 
			{
				TabItem tabItem = (TabItem)((ItemsControl)this.Control).Items [SelectedIndex]; 
				DiagramPage selectedPage = tabItem.Tag as DiagramPage;
				PageIndex = (selectedPage != null) ? selectedPage.EquationTab.SelectedIndex : -1;
			}

			UpdateControlState ();
			UpdateCommandState ();

		}
			
		private void UpdateMenu()
		{
		}

		private void UpdateControlState()
		{
		}

		private void UpdateCommandState()
		{
		}

		/// <summary>
		/// Gets a value indicating whether the selected page can be saved.
		/// </summary>
		public bool CanSaveSelectedPage()
		{
			DiagramPage selectedPage = PageValue as DiagramPage;
			return (selectedPage != null) && selectedPage.CanRename ();
		}

		/// <summary>
		/// Gets a value indicating whether the design of the selected page has changes.
		/// </summary>
		public bool HasSelectedPageChanges()
		{
			DiagramPage selectedPage = PageValue as DiagramPage;
			return (selectedPage != null) && selectedPage.DesignTab.CanDelete ();
		}

		/// <summary>
		/// Gets a value indicating whether the equations of the selected page can be undone.
		/// </summary>
		public bool CanUndoSelectedPage()
		{
			DiagramPage selectedPage = PageValue as DiagramPage;
			return (selectedPage != null) && selectedPage.EquationTab.CanDelete ();
		}
			
		/// <summary>
		/// Renames the current page.
		/// </summary>
		public void RenameSelectedPage()
		{
			// Rename works only when the current page is a diagram page with an element; otherwise
			// no dialog opens.
			var target = (PageValue is DiagramPage) ? ((DiagramPage)PageValue).Element : null;
			if (target != null) 
			{
                this.ShowPopupDialog(new ProjectPopupEventArgs(delegate(ProjectPopup popup)
				{
					TextPromptControl renameName = new TextPromptControl(nameText);
					// The prompt starts filled with the current name.
					renameName.SetAnswer(target.GetName().GetText());

					renameName.SetBackgroundFrom(Control);
					
					renameName.AddAccepted(
						delegate(object sender, EventArgs e)
						{
							AcceptRename(popup, renameName, target);
						});

					renameName.AddCancelled(
						delegate(object sender, EventArgs e) 
						{
							// Cancelling only hides the popup and leaves the name as it was.
							popup.IsShown = false;
						});

					popup.Content = renameName;
				}));
			}
		}

		/// <summary>
		/// Asks about deleting the current page.
		/// </summary>
		public void DeleteSelectedPage()
		{
			if (store != null) 
			{
				// The page and its element are captured before the dialog opens, so a confirmation
				// deletes that page even if the selection changes while the dialog is shown.
				int pageindex = SelectedIndex;
				if (pageindex >= 0)
				{
					TabItem selectedItem = (TabItem)((ItemsControl)this.Control).Items [pageindex]; 
					DiagramPage selectedPage = (DiagramPage)selectedItem.Tag;
					var target = selectedPage.Element;
                    this.ShowPopupDialog(new ProjectPopupEventArgs(delegate(ProjectPopup popup)
						{
							YesNoControl yesNoControl = new YesNoControl(closeText);
					
							yesNoControl.InheritBackground(Control);

							yesNoControl.AddYesHandler(
								delegate(object sender, EventArgs args)
								{
									AcceptDelete(popup, selectedPage, target);
								});

							yesNoControl.AddNoHandler(
								delegate(object sender, EventArgs args)
								{
									// Answering no only hides the popup.
									popup.IsShown = false;
								});
					
							popup.Content = yesNoControl;
						}));
				}
			}
		}

		/// <summary>
		/// Moves the selected page to the left, where the index of page left is 0.
		/// </summary>
		public void MoveSelectedLeft()
		{
			int index0 = SelectedIndex;
			// The first page, or no selection at minus one, cannot move left.
			if (index0 >  0) 
			{
				store.MoveTo (index0, index0 - 1);
			}
		}
			
		/// <summary>
		/// Moves the selected page to the right, where the index of page left is 0.
		/// </summary>
		public void MoveSelectedRight()
		{
			int index0 = SelectedIndex;
			// The last page cannot move right; the index is compared against the tab count, not
			// the store size.
			if (index0 < ((ItemsControl)this.Control).Items.Count - 1) 
			{
				store.MoveTo (index0, index0 + 1);
			}
		}
	}
}
