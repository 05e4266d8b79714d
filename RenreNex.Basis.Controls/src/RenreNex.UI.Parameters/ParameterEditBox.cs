/*
 * Builds a two-pane Avalonia editor: a tree of variables taken from a parameter group on the left,
 * and an ordered list of chosen variables backed by a changeable source on the right. Setting the
 * group rebinds the tree model, and the model's source-changing and source-changed callbacks clear
 * and refill the tree view. Setting the source hands it to the TreePanel, whose Source is the
 * collection that Remove, MoveUp and MoveDown edit by removing or swapping entries and then
 * reselecting. Button enabled states are recomputed from the panel's selected index, active index
 * and flat mode whenever those change. Selection changes are re-raised to listeners registered
 * through add/remove handler methods.
 */
using System;
using System.Collections;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

using App;
using Commands;
using Diagrams.Parameters;
using Diagrams.Styles;
using Panels;
using App.Diagrams.Descriptors;

namespace RenreNex.UI.Parameters
{
	/// <summary>
	/// This is the parameter edit box.
	/// </summary>
	public partial class ParameterEditBox: UserControl
	{
		/// <summary>
		/// Captions for labels and buttons, filled once by the static constructor from the
		/// resources bundled with this type.
		/// </summary>
		private static readonly string varGroupText;
		private static readonly string availableVarsText;
		private static readonly string selectedVarsText;
		private static readonly string upText;
		private static readonly string downText;
		private static readonly string removeText;
		private static readonly string inText;
		private static readonly string outText;

		/// <summary>
		/// Model behind the available-variables tree; OnGroupChanged rebinds it to the current
		/// group.
		/// </summary>
		private ParameterTreeModel availableVarsSource;
		private TreeView availableVarsListBox;
		/// <summary>
		/// List of chosen variables; its SelectedIndex, ActiveIndex and IsFlatMode decide which of
		/// the Up, Down, Remove and Out buttons are enabled.
		/// </summary>
		private TreePanel selectedVarsListBox;
		private Button upButton;
		private Button downButton;
		private Button removeButton;
		private Button inButton;
		private Button outButton;
		private ParameterGroup group;
		/// <summary>
		/// Handler chains behind the Add/Remove methods; each stays null until a handler is added,
		/// so every raiser checks for null first.
		/// </summary>
		private EventHandler groupChanging;
		private EventHandler groupChanged;
		/// <summary>
		/// Source of the chosen variables, kept here and passed to selectedVarsListBox in
		/// OnSourceChanged.
		/// </summary>
		private ChangingSourceBase selectedVarsSource;
		private EventHandler sourceChanging;
		private EventHandler sourceChanged;
		private EventHandler selectedIndexChanged;

		static ParameterEditBox()
		{
            // The ResourceManager looks up resources named after this type; GetString returns null
            // for a missing key, so a caption can be empty.
            var resourceManager = new System.Resources.ResourceManager(typeof(ParameterEditBox));
            varGroupText = resourceManager.GetString("varGroupText");
            availableVarsText = resourceManager.GetString("availableVarsText");
			selectedVarsText = resourceManager.GetString("selectedVarsText");
			upText = resourceManager.GetString("upText");
			downText = resourceManager.GetString("downText");
			removeText = resourceManager.GetString("removeText");
			inText = resourceManager.GetString("inText");
			outText = resourceManager.GetString("outText");
		}

		public ParameterEditBox()
		{
			availableVarsSource = new ParameterTreeModel();
			// Clearing and refilling bracket a rebind: changing removes the old root, and changed
			// adds the new root and expands its whole subtree. Both handlers read
			// availableVarsListBox, which is created below, so they rely on the model's source not
			// changing before that field is set.
			availableVarsSource.AddSourceChanging(delegate {
				if (availableVarsSource.Source != null)
				{
					availableVarsListBox.Items.Clear();
				}
			});
			availableVarsSource.AddSourceChanged(delegate {
				if (availableVarsSource.Source != null)
				{
					availableVarsListBox.Items.Add(availableVarsSource.Source);
					availableVarsListBox.ExpandSubTree(availableVarsSource.Source);
				}
			});

            availableVarsListBox = new TreeView();
            // A double tap moves the variable in directly, like the In button, but does not
            // advance the tree selection afterwards.
            availableVarsListBox.DoubleTapped += delegate(object source, Avalonia.Input.TappedEventArgs e) {
				OnSelectAvailableVariable(source, EventArgs.Empty);
			};
			// A tree selection change only refreshes the In button.
			availableVarsListBox.SelectionChanged += delegate(object source, SelectionChangedEventArgs e) {
				OnAvailableVariableSelected(source, EventArgs.Empty);
			};
			availableVarsListBox.BorderThickness = new Thickness(1);
			availableVarsListBox.BorderBrush = Brushes.Black;

			ScrollViewer scrollViewer1 = new ScrollViewer();
			scrollViewer1.Content = availableVarsListBox;
			scrollViewer1.HorizontalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto;
			scrollViewer1.VerticalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto;
			// Browser builds use a fixed 200-wide pane, and desktop builds a 300 to 400 wide one;
			// both are capped at 300 high.
			if (OperatingSystem.IsBrowser()) {
				scrollViewer1.MinWidth = 200;
				scrollViewer1.MaxWidth = 200;
				scrollViewer1.MaxHeight = 300;
			} else {
				scrollViewer1.MinWidth = 300;
				scrollViewer1.MaxWidth = 400;
				scrollViewer1.MaxHeight = 300;
			}

			selectedVarsListBox = new TreePanel();
			// A selection change in the chosen list refreshes all four list buttons and then
			// re-raises selectedIndexChanged to this control's listeners.
			selectedVarsListBox.AddSelectedIndexChanged(delegate(object source, EventArgs e) {
				OnSelectedVariablesChanged(source, e);
			});
			// Only the Down button depends on the active index, because it uses that index as its
			// upper bound.
			selectedVarsListBox.AddActiveIndexChanged(delegate {
				UpdateMoveDownButton();
			});
			// Flat mode decides between Remove and Out: Remove is enabled only outside flat mode,
			// and Out only inside it.
			selectedVarsListBox.AddFlatModeChanged(delegate {
				UpdateRemoveButton();
				UpdateOutButton();
			});
			selectedVarsListBox.BorderThickness = new Thickness(1);
			selectedVarsListBox.BorderBrush = Brushes.Black;
			if (OperatingSystem.IsBrowser()) {
				selectedVarsListBox.MinWidth = 150;
				selectedVarsListBox.MaxWidth = 150;
				selectedVarsListBox.MaxHeight = 300;
			} else {
				selectedVarsListBox.MinWidth = 300;
				selectedVarsListBox.MaxWidth = 400;
				selectedVarsListBox.MaxHeight = 300;
			}

			Label label1 = new Label();
			label1.Content = availableVarsText;

			Label label2 = new Label();
			label2.Content = selectedVarsText;

			// Every button starts disabled; the selection handlers enable them later.
			upButton = new Button();
			upButton.IsEnabled = false;
			upButton.Content = upText;
			upButton.Click += delegate {
				OnMoveUpButton();
			};
			upButton.Margin = new Thickness(0, 2, 0, 2);

			downButton = new Button();
			downButton.IsEnabled = false;
			downButton.Content = downText;
			downButton.Click += delegate {
				OnMoveDownButton();
			};
			downButton.Margin = new Thickness(0, 2, 0, 2);

			removeButton = new Button();
			removeButton.IsEnabled = false;
			removeButton.Content = removeText;
			removeButton.Click += delegate {
				OnRemoveButton();
			};
			removeButton.Margin = new Thickness(0, 2, 0, 2);

			StackPanel stackPanel1 = new StackPanel();			
			stackPanel1.VerticalAlignment = VerticalAlignment.Center;
			stackPanel1.Margin = new Thickness(8);
			// From top to bottom the column shows Remove, Down, Up.
			stackPanel1.Children.Add(removeButton);
			stackPanel1.Children.Add(downButton);
            stackPanel1.Children.Add(upButton);

            inButton = new Button();
            inButton.IsEnabled = false;
            inButton.Content = inText;
			inButton.Click += delegate {
				OnInButton();
			};
			inButton.Margin = new Thickness(0, 2, 0, 2);

			outButton = new Button();
			outButton.IsEnabled = false;
			outButton.Content = outText;
			outButton.Click += delegate {
				OnOutButton();
			};
			outButton.Margin = new Thickness(0, 2, 0, 2);

			StackPanel stackPanel2 = new StackPanel();
			stackPanel2.VerticalAlignment = VerticalAlignment.Center;
			stackPanel2.Margin = new Thickness(8);
			stackPanel2.Children.Add(inButton);
			stackPanel2.Children.Add(outButton);

			// Left grid: an auto-sized caption row above a star row that holds the tree and the
			// In/Out column.
			Grid grid3 = new Grid();
			grid3.RowDefinitions.Add(new RowDefinition());
			grid3.RowDefinitions.Add(new RowDefinition());
			grid3.ColumnDefinitions.Add(new ColumnDefinition());
			grid3.ColumnDefinitions.Add(new ColumnDefinition());
			grid3.RowDefinitions[0].Height = GridLength.Auto;
			grid3.RowDefinitions[1].Height = GridLength.Star;
			Grid.SetRow(label1, 0);
			Grid.SetColumn(label1, 0);
			Grid.SetRow(scrollViewer1, 1);
			Grid.SetColumn(scrollViewer1, 0);
			Grid.SetRow(stackPanel2, 1);
			Grid.SetColumn(stackPanel2, 1);
			grid3.Children.Add(label1);
			grid3.Children.Add(scrollViewer1);
			grid3.Children.Add(stackPanel2);

			// Right grid with the same layout, holding the chosen list and the Remove/Down/Up
			// column.
			Grid grid4 = new Grid();
			grid4.RowDefinitions.Add(new RowDefinition());
			grid4.RowDefinitions.Add(new RowDefinition());
			grid4.ColumnDefinitions.Add(new ColumnDefinition());
			grid4.ColumnDefinitions.Add(new ColumnDefinition());
			grid4.RowDefinitions[0].Height = GridLength.Auto;
			grid4.RowDefinitions[1].Height = GridLength.Star;
			Grid.SetRow(label2, 0);
			Grid.SetColumn(label2, 0);
			Grid.SetRow(selectedVarsListBox, 1);
			Grid.SetColumn(selectedVarsListBox, 0);
			Grid.SetRow(stackPanel1, 1);
			Grid.SetColumn(stackPanel1, 1);
			grid4.Children.Add(label2);
			grid4.Children.Add(selectedVarsListBox);
			grid4.Children.Add(stackPanel1);

			StackPanel mainPanel = new StackPanel();
			mainPanel.Orientation = Orientation.Horizontal;
			mainPanel.Children.Add(grid3);
			mainPanel.Children.Add(grid4);

			Content = mainPanel;
		}

		/// <summary>
		/// Returns the parameter group which the available variables are taken from.
		/// </summary>
		public ParameterGroup GetGroup()
		{
			return group;
		}

		/// <summary>
		/// Sets the parameter group which the available variables are taken from.
		/// </summary>
		public void SetGroup(ParameterGroup value)
		{
			// Setting the same group again raises nothing and does not rebind. Changing fires
			// before the field is updated, so its handlers still see the old group through
			// GetGroup.
			if (group != value)
			{
				OnGroupChanging(EventArgs.Empty);
				group = value;
				OnGroupChanged(EventArgs.Empty);
			}
		}

		public void AddGroupChanging(EventHandler handler)
		{
			groupChanging += handler;
		}

		public void RemoveGroupChanging(EventHandler handler)
		{
			groupChanging -= handler;
		}

		public void AddGroupChanged(EventHandler handler)
		{
			groupChanged += handler;
		}

		public void RemoveGroupChanged(EventHandler handler)
		{
			groupChanged -= handler;
		}

		protected virtual void OnGroupChanging(EventArgs e)
		{
			if (groupChanging != null)
			{
				groupChanging(this, e);
			}
		}

		/// <summary>
		/// The tree is rebound before groupChanged handlers run, so those handlers see the tree
		/// already refilled for the new group.
		/// </summary>
		protected virtual void OnGroupChanged(EventArgs e)
		{
			((ITreeBinding)availableVarsSource).Bind(group);

			if (groupChanged != null)
			{
				groupChanged(this, e);
			}
		}

		/// <summary>
		/// Returns the selected variable source.
		/// </summary>
		public ChangingSourceBase GetSource()
		{
			return selectedVarsSource;
		}

		/// <summary>
		/// Sets the selected variable source.
		/// </summary>
		public void SetSource(ChangingSourceBase value)
		{
			// As with SetGroup, an unchanged value raises nothing, and sourceChanging handlers
			// still see the old source.
			if (selectedVarsSource != value)
			{
				OnSourceChanging(EventArgs.Empty);
				selectedVarsSource = value;
				OnSourceChanged(EventArgs.Empty);
			}
		}

		public void AddSourceChanging(EventHandler handler)
		{
			sourceChanging += handler;
		}

		public void RemoveSourceChanging(EventHandler handler)
		{
			sourceChanging -= handler;
		}

		public void AddSourceChanged(EventHandler handler)
		{
			sourceChanged += handler;
		}

		public void RemoveSourceChanged(EventHandler handler)
		{
			sourceChanged -= handler;
		}

		protected virtual void OnSourceChanging(EventArgs e)
		{
			if (sourceChanging != null)
			{
				sourceChanging(this, e);
			}
		}
            
		protected virtual void OnSourceChanged(EventArgs e)
		{
			// The panel is given the new source before sourceChanged handlers run.
			selectedVarsListBox.SetSource(selectedVarsSource);

			if (sourceChanged != null)
			{
				sourceChanged(this, e);
			}
		}

		private void OnSelectAvailableVariable(object source, EventArgs e)
		{
			MoveVariableIn();
		}

		private void OnAvailableVariableSelected(object source, EventArgs e)
		{
			UpdateInButton();
		}

		private void OnSelectedVariablesChanged(object source, EventArgs e)
		{
			UpdateMoveUpButton();
			UpdateMoveDownButton();
			UpdateRemoveButton();
			UpdateOutButton();
			OnSelectedIndexChanged(e);
		}

		private void UpdateMoveUpButton()
		{
			// Up needs a row above the selection, so index 0 and -1 (nothing selected) both
			// disable it.
			upButton.IsEnabled = selectedVarsListBox.SelectedIndex() > 0;
		}

		private void UpdateMoveDownButton()
		{
			// Down is enabled for indexes from 0 up to ActiveIndex, not including it; with
			// ActiveIndex 3, rows 0 to 2 can move down and row 3 cannot.
			downButton.IsEnabled = 0 <= selectedVarsListBox.SelectedIndex()
				&& selectedVarsListBox.SelectedIndex() < selectedVarsListBox.ActiveIndex();
		}

		private void UpdateRemoveButton()
		{
			removeButton.IsEnabled = 0 <= selectedVarsListBox.SelectedIndex()
				&& !selectedVarsListBox.IsFlatMode();
		}

		private void UpdateOutButton()
		{
			outButton.IsEnabled = 0 <= selectedVarsListBox.SelectedIndex()
				&& selectedVarsListBox.IsFlatMode();
		}

		private void UpdateInButton()
		{
			// The selected tree item is mapped back to its variable by the model, and
			// canMakeInVariable decides whether it may be added.
			if (availableVarsListBox.SelectedItem != null)
			{
				inButton.IsEnabled = canMakeInVariable(
					availableVarsSource.GetVariable((TreeViewItem)availableVarsListBox.SelectedItem));
			}
			else
			{
				inButton.IsEnabled = false;
			}
		}

		private void OnMoveUpButton()
		{
			MoveUp();
		}

		private void OnMoveDownButton()
		{
			MoveDown();
		}

		private void OnRemoveButton()
		{
			Remove();
		}

		private void OnOutButton()
		{
			// Out performs the same removal as Remove; the two differ only in the mode that
			// enables them.
			Remove();
		}

		private void OnInButton()
		{
			MoveVariableIn();

			// After moving a variable in, the selection advances to the next item so that repeated
			// clicks add items one after another. IndexOf searches only the view's top-level
			// Items, so a nested selection gives -1 and the selection stays where it is.
			if (availableVarsListBox.SelectedItem != null)
			{
				int index = availableVarsListBox.Items.IndexOf(availableVarsListBox.SelectedItem);
				// The bounds check leaves the last item selected when there is no next one.
				if (0 <= index && 1 + index < availableVarsListBox.Items.Count)
				{
					availableVarsListBox.SelectedItem = availableVarsListBox.Items[1 + index];
				}
			}
		}

		private void Remove()
		{
			if (selectedVarsListBox.Source() != null)
			{
				// A selectedIndex of -1 skips the removal but still goes on to the reselect step.
				int selectedIndex = selectedVarsListBox.SelectedIndex();
				if (selectedIndex >= 0)
				{
					selectedVarsListBox.Source().Remove(selectedIndex);
				}
				if (((ICollection)selectedVarsListBox.Source()).Count > 0)
				{
					// The reselect index is clamped to the new last row: removing row 4 of 5
					// leaves rows 0 to 3, so Math.Min(4, 3) selects row 3. When the list becomes
					// empty, nothing is selected.
					selectedVarsListBox.SelectItemAt(Math.Min(selectedIndex, ((ICollection)selectedVarsListBox.Source()).Count - 1));
				}
			}
		}

		private void MoveUp()
		{
			if (selectedVarsListBox.Source() != null)
			{
				int selectedIndex = selectedVarsListBox.SelectedIndex();
				if (selectedIndex > 0)
				{
					// The swap is followed by a reselect so the selection follows the moved item;
					// for example, index 2 swaps with 1 and then 1 is selected.
					selectedVarsListBox.Source().Swap(selectedIndex, selectedIndex - 1);
					selectedVarsListBox.SelectItemAt(selectedIndex - 1);
				}
			}
		}

		private void MoveDown()
		{
			if (selectedVarsListBox.Source() != null)
			{
				int selectedIndex = selectedVarsListBox.SelectedIndex();
				// Down is bounded by ActiveIndex, not by the item count; for example, index 1
				// swaps with 2 and then 2 is selected.
				if (selectedIndex < selectedVarsListBox.ActiveIndex())
				{
					selectedVarsListBox.Source().Swap(selectedIndex, selectedIndex + 1);
					selectedVarsListBox.SelectItemAt(selectedIndex + 1);
				}
			}
		}

		/// <summary>
		/// Return the selected variable index or -1 if no variable has been selected to display.
		/// </summary>
		public int GetSelectedIndex()
		{
			// Delegates to the panel, so this returns whatever index the panel currently reports.
			return selectedVarsListBox.SelectedIndex();
		}

		public void AddSelectedIndexChanged(EventHandler handler)
		{
			selectedIndexChanged += handler;
		}

		public void RemoveSelectedIndexChanged(EventHandler handler)
		{
			selectedIndexChanged -= handler;
		}

		/// <summary>
		/// Raises the event that the selected index has changed.
		/// </summary>
		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			// Handlers receive this control as the sender, not the inner panel that raised the
			// original event.
			if (selectedIndexChanged != null)
			{
				selectedIndexChanged(this, e);
			}
		}
	}
}
