using System;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using App;
using App.Selection;
using App.Tabs;
using Collections;
using Modifications;
using RenreNex.UI.Projects;
using RenreNex.UI.Utils;
using Microsoft.FSharp.Control;

namespace RenreNex.UI.Documents
{
    /// <summary>
    /// Defines a user interface element that can contain files, i.e. diagrams.
    /// </summary>
    public partial class DiagramTable : DiagramViewer
    {
		private static readonly string closeText;
        private static readonly string hiddenText;
		private static readonly string nameText;

		private EventHandler modelDetached;
		private EventHandler modelAttached;
		private EventHandler selectedIndexChanged;
		
        /// <summary>
        /// -1 means no page is selected; any negative value is read that way.
        /// </summary>
        private int selectedPageIndex = -1;

        private DiagramList model;

        static DiagramTable()
        {
            ResourceManager resource = new ResourceManager(typeof(DiagramTable));
			closeText  = resource.GetString("closeText");
			hiddenText = resource.GetString("hiddenText");
			nameText = resource.GetString("nameText");
        }
		
		/// <summary>
		/// Gets the current model.
		/// </summary>
		public DiagramList GetModel()
		{
			return model;
		}
		
		/// <summary>
		/// Sets the current model.
		/// </summary>
		public void SetModel(DiagramList value)
		{
			// Detach runs before the field changes and attach after it, so handlers and tabs are
			// removed from the old model and added for the new one; setting the same model again
			// does nothing.
			if (model != value) {
				OnModelDetached(EventArgs.Empty);
				model = value;
				OnModelAttached(EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Adds a handler called when the model is detached from the table.
		/// </summary>
		public void AddModelDetached(EventHandler handler)
		{
			modelDetached += handler;
		}

		/// <summary>
		/// Removes a handler called when the model is detached from the table.
		/// </summary>
		public void RemoveModelDetached(EventHandler handler)
		{
			modelDetached -= handler;
		}

		/// <summary>
		/// Adds a handler called when the model is attached to the table.
		/// </summary>
		public void AddModelAttached(EventHandler handler)
		{
			modelAttached += handler;
		}

		/// <summary>
		/// Removes a handler called when the model is attached to the table.
		/// </summary>
		public void RemoveModelAttached(EventHandler handler)
		{
			modelAttached -= handler;
		}
		
		/// <summary>
		/// Raises an event when the model is detached from the table.
		/// </summary>
		protected virtual void OnModelDetached(EventArgs e)
		{
			if (model != null) {
				// New delegates over the same instance method compare equal, so removing them here
				// undoes the additions made in OnModelAttached.
				model.RemoveItemAdded(new LinkHandler(ItemAdded));
				model.RemoveItemRemoved(new LinkHandler(ItemRemoved));
				model.RemoveItemMoved(new PointHandler(ItemMoved));
				model.RemoveItemReplaced(new ModelChangedHandler(ItemReplaced));
				// Removes from the last index down so earlier indexes stay valid while tabs are
				// taken out; RemovePage checks the tab at each index against the model item.
				for (int pageIndex = model.Count - 1; pageIndex >= 0; --pageIndex) {
					RemovePage(model.GetItem(pageIndex), pageIndex);
				}
			}
			if (modelDetached != null) {
				modelDetached(this, e);
			}
		}
		
		/// <summary>
		/// Raises an event when the model is attached to the table.
		/// </summary>
		protected virtual void OnModelAttached(EventArgs e)
		{
			if (model != null) {
				model.AddItemAdded(new LinkHandler(ItemAdded));
				model.AddItemRemoved(new LinkHandler(ItemRemoved));
				model.AddItemMoved(new PointHandler(ItemMoved));
				model.AddItemReplaced(new ModelChangedHandler(ItemReplaced));
				// Pages are added in model order, so tab index equals model index for every page.
				for (int pageIndex = 0; pageIndex < model.Count; pageIndex++) {
					AddPage(model.GetItem(pageIndex), pageIndex);
				}
			}
			if (modelAttached != null) {
				modelAttached(this, e);
			}
		}
		
		private void ItemAdded(Object sender, ItemChangeArgs evt)
		{
			AddPage(evt.GetItem(), evt.GetIndex());
		}
		
		private void ItemRemoved(Object sender, ItemChangeArgs evt)
		{
			RemovePage(evt.GetItem(), evt.GetIndex());
		}
		
		private void ItemMoved(Object sender, ItemMovedArgs evt)
		{
			MovePage(evt.GetItem(), evt.GetSourceIndex(), evt.GetTargetIndex());
		}
		
		private void ItemReplaced(Object sender, ItemReplacedArgs evt)
		{
			UpdatePageHeader(evt.GetItem(), evt.GetIndex());
		}

		private void PageStateChanged(Object sender, EventArgs e)
		{
			// The sender is the changed DiagramList; its model index is used as the tab index,
			// which holds while tabs mirror the model order.
			UpdatePageHeader((DiagramList)sender, model.IndexOf((DiagramList)sender));
		}

		/// <summary>
		/// Attaches the page to the table.
		/// </summary>
		public override void AttachPage(ITabPage page)
		{
			base.AttachPage(page);
			if (page is DiagramPage) {
				((DiagramPage)page).GetDiagrammer().AddSelectedIndexChanged(new EventHandler(SelectedTableSelectionChanged));
			}
			DocumentChanged();
			SelectedItemChanged();
		}

		/// <summary>
		/// Detaches the page from the table.
		/// </summary>
		public override void DetachPage(ITabPage page)
		{
			base.DetachPage(page);
			if (page is DiagramPage) {
				((DiagramPage)page).GetDiagrammer().RemoveSelectedIndexChanged(new EventHandler(SelectedTableSelectionChanged));
			}
			DocumentChanged();
			SelectedItemChanged();
		}

		/// <summary>
		/// Handles a change of the selection by the user.
		/// </summary>
        private void SelectedTableSelectionChanged(Object sender, EventArgs e)
        {
            ControlAdapter adapter = sender as ControlAdapter;
            if (adapter != null) {
                // Copies the selected index of the page's diagrammer control into this table.
                SetSelectedIndex(((SelectingItemsControl)adapter.GetControl()).SelectedIndex);
            }
        }
		
		/// <summary>
		/// Gets the selected diagram page index or a negative value if nothing is selected.
		/// </summary>
		public int GetSelectedIndex()
		{
            return selectedPageIndex;
		}
		
		/// <summary>
		/// Sets the selected diagram page index.
		/// </summary>
		public void SetSelectedIndex(int index)
		{
            if (selectedPageIndex != index) {
                selectedPageIndex = index;
                OnSelectedIndexChanged(EventArgs.Empty);
            }
		}

		/// <summary>
		/// Adds a handler called when the selected diagram page index changes.
		/// </summary>
		public void AddSelectedIndexChanged(EventHandler handler)
		{
			selectedIndexChanged += handler;
		}

		/// <summary>
		/// Removes a handler called when the selected diagram page index changes.
		/// </summary>
		public void RemoveSelectedIndexChanged(EventHandler handler)
		{
			selectedIndexChanged -= handler;
		}

		/// <summary>
		/// Raises an event when the selected diagram page index is changed.
		/// </summary>
		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
            if (selectedIndexChanged != null) {
                selectedIndexChanged(this, e);
            }
		}

		/// <summary>
		/// Restores the selected diagram page index when the selected tab is changed.
		/// </summary>
		protected override void RestoreSelection(EventArgs e)
		{
			base.RestoreSelection(e);
			int tabIndex = GetSelectedTabIndex();
			if (tabIndex >= 0) {
				// Each TabItem carries its DiagramPage in Tag.
				DiagramPage page = (DiagramPage)((TabItem)((ItemsControl)GetControl()).Items[tabIndex]).Tag;
				// A stored index is pushed into the newly shown page first, then read back, so the
				// table keeps whatever index that page actually accepted.
				if (GetSelectedIndex() >= 0) {
                    page.GetDiagrammer().SetSelectedTabIndex(GetSelectedIndex());
				}
                SetSelectedIndex(page.GetDiagrammer().GetSelectedTabIndex());
			}
			SelectedItemChanged();
			PageChanged();
		}
		
		private void DocumentChanged()
		{
		}

        private void SelectedItemChanged()
        {
        }

        private void PageChanged()
        {
        }

		/// <summary>
		/// Activates the diagram page for the specified model.
		/// </summary>
		public void ActivatePage(DiagramList list)
		{
			DiagramPage page = FindPage(list);
			if (page != null) {
                page.SetActive(true);
			}
		}

		/// <summary>
		/// Selects the tab of the diagram page for the specified model.
		/// </summary>
		public void Select(DiagramList list)
		{
			int index = model == null ? -1 : model.IndexOf(list);
			if (index >= 0) {
				SetSelectedTabIndex(index);
			}
		}

		/// <summary>
		/// Checks whether the active page is visible.
		/// </summary>
		public bool IsActivePageVisible()
		{
			DiagramPage page = GetCurrentDocument() as DiagramPage;
			return page != null && page.IsShown();
		}

		/// <summary>
		/// Checks whether the active page can take the focus.
		/// </summary>
		public bool IsActivePageFocusable()
		{
			DiagramPage page = GetCurrentDocument() as DiagramPage;
			return page != null && page.GetTabItem().Focusable;
		}

		/// <summary>
		/// Checks whether the active page is saved.
		/// </summary>
		public bool IsActivePageSaved()
		{
			DiagramPage page = GetCurrentDocument() as DiagramPage;
			return page != null && page.GetDiagrammer().IsSaved();
		}

		/// <summary>
		/// Renames the active diagram page.
		/// </summary>
		public void RenameActivePage()
		{
			RenameContext context = new RenameContext();
			context.table = this;
			context.model = null;
			if (GetCurrentDocument() is DiagramPage) {
				context.model = ((DiagramPage)GetCurrentDocument()).GetModel();
			}
			if (context.model != null) {
				// The prompt is shown only when the current document is a DiagramPage with a
				// model.
				ShowPopup(new ProjectPopupEventArgs(new Action<ProjectPopup>(context.ShowRenamePrompt)));
			}
		}
		
		/// <summary>
		/// Deletes the active diagram page from the diagram table.
		/// </summary>
		public void DeleteActivePage()
		{
			DeleteContext context = new DeleteContext();
			context.table = this;
			if (model != null) {
				int selectedTableIndex = GetSelectedTabIndex();
				if (selectedTableIndex >= 0) {
					TabItem item = (TabItem)((ItemsControl)GetControl()).Items[selectedTableIndex];
					context.page = (DiagramPage)item.Tag;
					context.model = context.page.GetModel();
					// The page and its model are captured now, so the prompt acts on the page
					// selected when it was opened even if the selection changes.
					ShowPopup(new ProjectPopupEventArgs(new Action<ProjectPopup>(context.ShowDeletePrompt)));
				}
			}
		}

		/// <summary>
		/// Gets the diagram page for the specified model.
		/// </summary>
		public DiagramPage FindPage(DiagramList list)
		{
			// Linear scan over all tabs; returns the first page bound to the list, or null.
			ItemsControl tabs = (ItemsControl)GetControl();
			for (int i = 0; i < tabs.Items.Count; i++) {
				DiagramPage diagramPage = ((TabItem)tabs.Items[i]).Tag as DiagramPage;
				if (diagramPage != null && diagramPage.GetModel() == list) {
					return diagramPage;
				}
			}
			return null;
		}

		/// <summary>
		/// Registers the diagram page with the specified index.
		/// </summary>
		private void AddPage(DiagramList page, int pageIndex)
		{
            page.GetChangedEvent().AddHandler(new EventHandler(PageStateChanged));
			DiagramPage pageControl = new DiagramPage();
			TextBlock header = new TextBlock();
			header.Text = GetPageHeaderCaption(page);
			header.FontSize = Defaults.DefaultLimit;
            pageControl.GetTabItem().Header = header;
			pageControl.SetModel(page);
			ItemsControl tabs = (ItemsControl)GetControl();
			// Items.Insert at Count would also append; both branches keep the tab at the model
			// index.
			if (pageIndex == tabs.Items.Count) {
				tabs.Items.Add(pageControl.GetTabItem());
			} else {
				tabs.Items.Insert(pageIndex, pageControl.GetTabItem());
			}
			AttachPage(pageControl);
		}
		
		/// <summary>
		/// Unregisters the diagram page with the specified index.
		/// </summary>
		private void RemovePage(DiagramList page, int pageIndex)
		{
            page.GetChangedEvent().RemoveHandler(new EventHandler(PageStateChanged));
			ItemsControl tabs = (ItemsControl)GetControl();
			DiagramPage pageControl = (DiagramPage)((TabItem)tabs.Items[pageIndex]).Tag;
			// Throws when the tab at the index belongs to another model, since tabs and model are
			// out of step.
			if (pageControl.GetModel() == page) {
				DetachPage(pageControl);
				tabs.Items.Remove(pageControl.GetTabItem());
			} else {
				throw new InvalidOperationException();
			}
			// The model is cleared only after the tab is detached and removed.
			pageControl.SetModel(null);
			pageControl.Dispose();
		}
		
		/// <summary>
		/// Moves the diagram page from the source index to the dest index.
		/// </summary>
		private void MovePage(DiagramList page, int sourceIndex, int destIndex)
		{
			ItemsControl tabs = (ItemsControl)GetControl();
			// The tab is looked up at the source index; if it already holds a different model, the
			// move is accepted only when the destination tab holds this model, so a tab that was
			// already moved is left alone.
			DiagramPage pageControl = (DiagramPage)((TabItem)tabs.Items[sourceIndex]).Tag;
			if (pageControl.GetModel() == page) {
				// Detach and attach around the reorder keep the page registration in step with its
				// new position.
				DetachPage(pageControl);
				tabs.Items.RemoveAt(sourceIndex);
                tabs.Items.Insert(destIndex, pageControl.GetTabItem());
                AttachPage(pageControl);
			} else {
				pageControl = (DiagramPage)((TabItem)tabs.Items[destIndex]).Tag;
				if (pageControl.GetModel() != page) {
					throw new InvalidOperationException();
				}
			}
		}

		/// <summary>
		/// Sets the diagram page text for the specified index.
		/// </summary>
		private void UpdatePageHeader(DiagramList page, int pageIndex)
		{
			DiagramPage pageControl = (DiagramPage)((TabItem)((ItemsControl)GetControl()).Items[pageIndex]).Tag;
			if (pageControl.GetModel() == page) {
				TextBlock header = new TextBlock();
				header.Text = GetPageHeaderCaption(page);
				header.FontSize = Defaults.DefaultLimit;
                pageControl.GetTabItem().Header = header;
			} else {
				throw new InvalidOperationException();
			}
		}

        private static string GetPageHeaderCaption(DiagramList page)
        {
            if (page.IsShown()) {
                // Underscores in the title are shown as spaces; "Main_Flow" becomes "Main Flow".
                return page.GetInfo().GetTitle().Replace("_", " ");
            } else {
                // Hidden pages get the localised hidden text in brackets, such as "Main Flow
                // [hidden]".
                return String.Format("{0} [{1}]", page.GetInfo().GetTitle().Replace("_", " "), hiddenText);
            }
        }

		/// <summary>
		/// Moves the diagram page left.
		/// </summary>
		/// <summary>
		/// Adds a new diagram page at the end of the model and selects its tab.
		/// </summary>
		public void CreateNewDiagram()
		{
			if (model != null) {
				int number = model.Count + 1;
				while (HasPageNamed("Diagram_" + number)) {
					number++;
				}
				model.Add(new DiagramList("Diagram_" + number));
				SetSelectedTabIndex(model.Count - 1);
			}
		}

		private bool HasPageNamed(string name)
		{
			for (int i = 0; i < model.Count; i++) {
				if (model.GetItem(i).GetName().GetText() == name) {
					return true;
				}
			}
			return false;
		}

		public void MovePageLeft()
		{
			int selectedTableIndex = GetSelectedTabIndex();
			// Index 0 cannot move left; a negative index means nothing is selected.
			if (selectedTableIndex > 0) {
				// Only the model is moved; the tab follows through the ItemMoved handler.
				model.Move(selectedTableIndex, selectedTableIndex - 1);
			}
		}
		
		/// <summary>
		/// Moves the diagram page right.
		/// </summary>
		public void MovePageRight()
		{
			int selectedTableIndex = GetSelectedTabIndex();
			// A negative selection index also passes this check and reaches model.Move.
			if (selectedTableIndex < ((ItemsControl)GetControl()).Items.Count - 1) {
				model.Move(selectedTableIndex, selectedTableIndex + 1);
			}
		}

		private sealed partial class RenameContext
		{
			public DiagramTable table;
			public DiagramList model;

			internal void ShowRenamePrompt(ProjectPopup popup)
			{
				RenameDialog dialog = new RenameDialog();
				dialog.owner = this;
				dialog.popup = popup;
				dialog.prompt = new TextPromptControl(DiagramTable.nameText);
				// The prompt starts with the model's current name.
				dialog.prompt.SetText(model.GetName().GetText());
				dialog.prompt.ApplyBackground(table.GetControl());
				dialog.prompt.AddCancelHandler(new EventHandler(dialog.ClosePopup));
				dialog.prompt.AddOkHandler(new EventHandler(dialog.ApplyName));
				dialog.popup.SetContent(dialog.prompt);
			}
		}

		private sealed partial class RenameDialog
		{
			public ProjectPopup popup;
			public TextPromptControl prompt;
			public RenameContext owner;

			internal void ClosePopup(object sender, EventArgs e)
			{
				popup.SetShown(false);
			}

			/// <summary>
			/// Gives the model the name in the prompt and closes the popup.
			/// </summary>
			internal void ApplyName(object sender, EventArgs e)
			{
				popup.SetShown(false);
				owner.model.GetName().SetText(prompt.GetText());
			}
		}

		private sealed class DeleteContext
		{
			public DiagramTable table;
			public DiagramList model;
			public DiagramPage page;

			internal void ShowDeletePrompt(ProjectPopup popup)
			{
				DeleteDialog dialog = new DeleteDialog();
				dialog.context = this;
				dialog.popup = popup;
				YesNoControl control = new YesNoControl(DiagramTable.closeText);
				control.InheritBackground(table.GetControl());
				control.NoClicked += new EventHandler(dialog.ClosePopup);
				control.YesClicked += new EventHandler(dialog.ConfirmDelete);
				dialog.popup.SetContent(control);
			}
		}

		private sealed partial class DeleteDialog
		{
			public ProjectPopup popup;
			public DeleteContext context;

			internal void ClosePopup(object sender, EventArgs e)
			{
				popup.SetShown(false);
			}

			/// <summary>
			/// Removes the page's model from the table's model and closes the popup.
			/// </summary>
			internal void ConfirmDelete(object sender, EventArgs e)
			{
				popup.SetShown(false);
				DiagramList list = context.table.GetModel();
				if (list != null && context.model != null)
				{
					list.Remove(context.model);
				}
			}
		}
	}
}
