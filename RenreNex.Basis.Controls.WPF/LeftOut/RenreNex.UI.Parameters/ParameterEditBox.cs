/*
 * Builds a two-pane WPF editor where the user picks parameters from a tree on the left and keeps
 * an ordered list of chosen ones on the right. Setting Project binds the project selector, whose
 * filter events clear and refill the tree. Tree selection and double clicks drive adding, and the
 * in, out, remove, up and down buttons edit the list through its items as an IMovableList. Each
 * change in the list's items, count or selected index re-evaluates which buttons are enabled, and
 * item changes reach hosts as SelectedVarsChanged.
 */
namespace RenreNex.UI.Parameters;

using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using App.Graphing;
using App.Panels;
using App.Tree;
using Bindings;

/// <summary>
/// Represents an edit box with the available parameters to select.
/// </summary>
public partial class ParameterEditBox : UserControl
{
	// Localizable and non-localizable string resources
	private static readonly string? varGroupText;
	/// <summary>
	/// Each text is read once in the static constructor and shared by all instances;
	/// ResourceManager.GetString returns null for a key that is absent, so the fields are nullable
	/// and a label or button then shows no text.
	/// </summary>
	private static readonly string? availableVarsText;
	private static readonly string? selectedVarsText;
	private static readonly string? upText;
	private static readonly string? downText;
	private static readonly string? removeText;
	private static readonly string? inText;
	private static readonly string? outText;

	static ParameterEditBox()
	{
		// ResourceManager built from a type looks for the resource set named after that type's
		// full name in the type's assembly.
		var resources = new ResourceManager(typeof(ParameterEditBox));
		
		varGroupText = resources.GetString("varGroupText");
		availableVarsText = resources.GetString("availableVarsText");
		selectedVarsText = resources.GetString("selectedVarsText");
		upText = resources.GetString("upText");
		downText = resources.GetString("downText");
		removeText = resources.GetString("removeText");
		inText = resources.GetString("inText");
		outText = resources.GetString("outText");
	}

	/// <summary>
	/// Used as the top and bottom margin of every button, so two stacked buttons end up 4 units
	/// apart.
	/// </summary>
	private const int MarginSize = 2;

	// The available parameters.
	private readonly TreeView availableParameters;

	// The selected parameters to use.
	private readonly ParameterList selectedParameters;

	// The buttons.
	private readonly Button upButton;
	private readonly Button downButton;
	private readonly Button rmvButton;
	private readonly Button inButton;
	private readonly Button outButton;

	// the vars project
	private BindingTarget? allParameters;

	/// <summary>
	/// Creates a new edit box.
	/// </summary>
	public ParameterEditBox()
	{
		// 1. Creating and initializing.

		// selector of the available parameters
		projectSelector = new ProjectSelector();
		// Changing fires before the selector swaps its filter and Changed after, so the tree can
		// drop the old root before the new one is added.
		projectSelector.FilterChanging += ProjectSelectorFilterChangingHandler;
		projectSelector.FilterChanged += ProjectSelectorFilterChangedHandler;

		// available parameters tree view
		availableParameters = new TreeView();
		availableParameters.MouseDoubleClick += AvailableParametersMouseDoubleClickHandler;

		availableParameters.SelectedItemChanged += AvailableParametersSelectedItemChangedHandler;

		// scroll viewer for available parameters 
		var availableParametersScrollViewer = new ScrollViewer
		{
			Content = availableParameters,
			HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
			VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
			MinWidth = 300,
			MaxWidth = 400,
			MaxHeight = 300
		};

		// list of selected parameters
		selectedParameters = new ParameterList();
		// Items, count and selection are observed separately; which buttons are enabled depends on
		// all three.
		selectedParameters.ItemsChanged += SelectedParametersItemsChangedHandler;
		selectedParameters.CountChanged += SelectedParametersCountChangedHandler;
		selectedParameters.SelectedIndexChanged += SelectedParametersSelectedIndexChangedHandler;
		selectedParameters.MinWidth = 300;
		selectedParameters.MaxWidth = 400;
		selectedParameters.MaxHeight = 300;

		// caption for available parameters
		var availableParametersLabel = new Label
		{
			Content = availableVarsText
		};

		// caption for the selected parameters
		var selectedParametersLabel = new Label
		{
			Content = selectedVarsText
		};

		// buttons up, down and remove
		upButton = new Button
		{
			IsEnabled = false,
			Content = upText
		};
		// All five buttons start disabled and are enabled only by the Update methods once a
		// selection event arrives.
		upButton.Click += UpButtonClickHandler;
		upButton.Margin = new Thickness(0, MarginSize, 0, MarginSize);

		downButton = new Button
		{
			IsEnabled = false,
			Content = downText
		};
		downButton.Click += DownButtonClickHandler;
		downButton.Margin = new Thickness(0, MarginSize, 0, MarginSize);

		rmvButton = new Button
		{
			IsEnabled = false,
			Content = removeText
		};
		rmvButton.Click += RemoveButtonClickHandler;
		rmvButton.Margin = new Thickness(0, MarginSize, 0, MarginSize);

		var moveButtonsStackPanel = new StackPanel
		{
			VerticalAlignment = VerticalAlignment.Center,
			Margin = new Thickness(8)
		};
		// Children stack top to bottom in the order added, so remove sits above down, which sits
		// above up.
		moveButtonsStackPanel.Children.Add(rmvButton);
		moveButtonsStackPanel.Children.Add(downButton);
		moveButtonsStackPanel.Children.Add(upButton);

		// buttons in and out
		inButton = new Button
		{
			IsEnabled = false,
			Content = inText
		};
		inButton.Click += InButtonClickHandler;
		inButton.Margin = new Thickness(0, MarginSize, 0, MarginSize);

		outButton = new Button
		{
			IsEnabled = false,
			Content = outText
		};
		outButton.Click += OutButtonClickHandler;
		outButton.Margin = new Thickness(0, MarginSize, 0, MarginSize);

		var inOutButtonsStackPanel = new StackPanel
		{
			VerticalAlignment = VerticalAlignment.Center,
			Margin = new Thickness(8)
		};
		inOutButtonsStackPanel.Children.Add(inButton);
		inOutButtonsStackPanel.Children.Add(outButton);

		// 2. Grids.

		// main grid: captions, lists of available and selected parameters, and buttons in and out
		var availableParametersMainGrid = new Grid();
		availableParametersMainGrid.RowDefinitions.Add(new RowDefinition());
		availableParametersMainGrid.RowDefinitions.Add(new RowDefinition());
		availableParametersMainGrid.ColumnDefinitions.Add(new ColumnDefinition());
		availableParametersMainGrid.ColumnDefinitions.Add(new ColumnDefinition());
		availableParametersMainGrid.RowDefinitions[0].Height = GridLength.Auto;
		availableParametersMainGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
		Grid.SetRow(availableParametersLabel, 0);
		Grid.SetColumn(availableParametersLabel, 0);
		Grid.SetRow(availableParametersScrollViewer, 1);
		Grid.SetColumn(availableParametersScrollViewer, 0);
		Grid.SetRow(inOutButtonsStackPanel, 1);
		Grid.SetColumn(inOutButtonsStackPanel, 1);
		availableParametersMainGrid.Children.Add(availableParametersLabel);
		availableParametersMainGrid.Children.Add(availableParametersScrollViewer);
		availableParametersMainGrid.Children.Add(inOutButtonsStackPanel);

		// Same two-row, two-column layout as the left grid, with the selected list in column 0 and
		// the move and remove buttons in column 1.
		var selectedParametersMainGrid = new Grid();
		selectedParametersMainGrid.RowDefinitions.Add(new RowDefinition());
		selectedParametersMainGrid.RowDefinitions.Add(new RowDefinition());
		selectedParametersMainGrid.ColumnDefinitions.Add(new ColumnDefinition());
		selectedParametersMainGrid.ColumnDefinitions.Add(new ColumnDefinition());
		selectedParametersMainGrid.RowDefinitions[0].Height = GridLength.Auto;
		selectedParametersMainGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
		Grid.SetRow(selectedParametersLabel, 0);
		Grid.SetColumn(selectedParametersLabel, 0);
		Grid.SetRow(selectedParameters, 1);
		Grid.SetColumn(selectedParameters, 0);
		Grid.SetRow(moveButtonsStackPanel, 1);
		Grid.SetColumn(moveButtonsStackPanel, 1);
		selectedParametersMainGrid.Children.Add(selectedParametersLabel);
		selectedParametersMainGrid.Children.Add(selectedParameters);
		selectedParametersMainGrid.Children.Add(moveButtonsStackPanel);

		// 3. Setting the properties.
		var stackPanel = new StackPanel
		{
			Orientation = Orientation.Horizontal,
			Children = {availableParametersMainGrid, selectedParametersMainGrid}
		};
		Content = stackPanel;
	}

	/// <summary>
	/// Removes the filter of the project selector from the available parameters.
	/// </summary>
	private void ProjectSelectorFilterChangingHandler(object sender, EventArgs e)
	{
		// Clears the tree only when a filter was shown, while the old filter is still current.
		if (projectSelector.Filter != null)
		{
			availableParameters.Items.Clear();
		}
	}

	/// <summary>
	/// Shows the filter of the project selector in the available parameters.
	/// </summary>
	private void ProjectSelectorFilterChangedHandler(object sender, EventArgs e)
	{
		if (projectSelector.Filter != null)
		{
			// The filter is added as the tree's root item, and its whole subtree is expanded so
			// every parameter is visible without clicking.
			availableParameters.Items.Add(projectSelector.Filter);
			projectSelector.Filter.ExpandSubtree();
		}
	}

	/// <summary>
	/// Returns or sets the vars project.
	/// </summary>
	public BindingTarget? Project
	{
		get { return allParameters; }
		set
		{
			// Assigning the instance already held raises neither event and does not rebind the
			// selector.
			if (!ReferenceEquals(allParameters, value))
			{
				// Changing is raised while the field still holds the old project, and Changed
				// after it holds the new one.
				OnProjectChanging(EventArgs.Empty);
				allParameters = value;
				OnProjectChanged(EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Occurs when the variables project is about to be changed.
	/// </summary>
	public event EventHandler? ProjectChanging;

	/// <summary>
	/// Occurs when the variables project has been changed.
	/// </summary>
	public event EventHandler? ProjectChanged;

	/// <summary>
	/// Occurs when the variables project is about to be changed.
	/// </summary>
	protected virtual void OnProjectChanging(EventArgs e)
	{
		// Copying the delegate to a local means a handler removed between the null check and the
		// call cannot cause a null invocation.
		EventHandler? h = ProjectChanging;
		if (h != null)
		{
			h(this, e);
		}
	}

	/// <summary>
	/// The variables project has been changed.
	/// </summary>
	protected virtual void OnProjectChanged(EventArgs e)
	{
		// Binding runs before subscribers are called, so ProjectChanged handlers see the selector
		// already bound to the new project.
		BindProject();
		EventHandler? h = ProjectChanged;
		if (h != null)
		{
			h(this, e);
		}
	}

	/// <summary>
	/// Occurs when the selected vars group is about to be changed.
	/// </summary>
	public event EventHandler? SelectedVarGroupChanging;

	/// <summary>
	/// Occurs when the selected vars group has been changed.
	/// </summary>
	public event EventHandler? SelectedVarGroupChanged;

	/// <summary>
	/// Occurs when the selected vars group is about to be changed.
	/// </summary>
	protected virtual void OnSelectedVarGroupChanging(EventArgs e)
	{
		EventHandler? h = SelectedVarGroupChanging;
		if (h != null)
		{
			h(this, e);
		}
	}

	/// <summary>
	/// The selected vars group has been changed.
	/// </summary>
	protected virtual void OnSelectedVarGroupChanged(EventArgs e)
	{
		// As with the project, the list is rebound before SelectedVarGroupChanged subscribers run.
		BindSelectedVarGroup();
		EventHandler? h = SelectedVarGroupChanged;
		if (h != null)
		{
			h(this, e);
		}
	}

	private void AvailableParametersMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
	{
		// A double click adds the current tree selection just as the in button does, but without
		// moving the selection to the next item.
		AvailableParametersItemActivatedHandler(sender, EventArgs.Empty);
	}

	private void AvailableParametersSelectedItemChangedHandler(object sender, RoutedPropertyChangedEventArgs<object> e)
	{
		AvailableParametersTreeViewSelectedItemChangedEventHandler(sender, EventArgs.Empty);
	}

	private void AvailableParametersTreeViewSelectedItemChangedEventHandler(object sender, EventArgs e)
	{
		UpdateInButton();
	}

	private void AvailableParametersItemActivatedHandler(object sender, EventArgs e)
	{
		AddSelectedParameter();
	}

	/// <summary>
	/// An item change can shift the selected row's position or removability, so all four list
	/// buttons are refreshed before hosts are told.
	/// </summary>
	private void SelectedParametersItemsChangedHandler(object sender, EventArgs e)
	{
		UpdateUpButton();
		UpdateDownButton();
		UpdateRemoveButton();
		UpdateOutButton();
		OnSelectedVarsChanged(e);
	}

	private void SelectedParametersCountChangedHandler(object sender, EventArgs e)
	{
		// Only the down button depends on Count; for example, index 2 stops being movable down
		// when the count drops from 4 to 3.
		UpdateDownButton();
	}

	private void SelectedParametersSelectedIndexChangedHandler(object sender, EventArgs e)
	{
		UpdateUpButton();
		UpdateDownButton();
		UpdateRemoveButton();
		UpdateOutButton();
	}

	private void BindProject()
	{
		((IParameterBinding)projectSelector).Bind(allParameters);
	}

	private void BindSelectedVarGroup()
	{
		selectedParameters.Bind(selectedVarGroup);
	}

	private void UpdateUpButton()
	{
		// The top row, index 0, cannot move up; a negative index means no selection and also
		// disables it.
		upButton.IsEnabled = selectedParameters.SelectedIndex > 0;
	}

	private void UpdateDownButton()
	{
		// Enabled only for a selected row that is not the last; with Count 4, index 2 enables it
		// and index 3 disables it.
		downButton.IsEnabled = 0 <= selectedParameters.SelectedIndex && selectedParameters.SelectedIndex < selectedParameters.Count - 1;
	}

	private void UpdateRemoveButton()
	{
		// Uses the negated CanRemoveSelectedVar result while the out button uses it directly, so
		// for a selected row exactly one of the two is enabled.
		rmvButton.IsEnabled = 0 <= selectedParameters.SelectedIndex && !selectedParameters.CanRemoveSelectedVar();
	}

	private void UpdateOutButton()
	{
		outButton.IsEnabled = 0 <= selectedParameters.SelectedIndex && selectedParameters.CanRemoveSelectedVar();
	}

	private void UpdateInButton()
	{
		if (availableParameters.SelectedItem != null)
		{
			// SelectedItem is cast to TreeViewItem, so the tree must hold TreeViewItem objects;
			// the selector's tag for that item decides whether it may be added.
			inButton.IsEnabled = IsSelectableParameter(projectSelector.GetTag((TreeViewItem)availableParameters.SelectedItem));
		}
		else
		{
			inButton.IsEnabled = false;
		}
	}

	private void UpButtonClickHandler(object sender, EventArgs e)
	{
		MoveSelectedVarUp();
	}

	private void DownButtonClickHandler(object sender, EventArgs e)
	{
		MoveSelectedVarDown();
	}

	private void RemoveButtonClickHandler(object sender, EventArgs e)
	{
		RemoveSelectedVar();
	}

	private void OutButtonClickHandler(object sender, EventArgs e)
	{
		RemoveSelectedVar();
	}

	private void InButtonClickHandler(object sender, EventArgs e)
	{
		// After adding, selection moves to the next top-level item so repeated clicks add
		// consecutive entries; with 5 roots and index 2 selected, index 3 becomes selected.
		// Items.IndexOf only finds top-level items, so a nested selection gives -1 and the
		// selection stays put.
		AddSelectedParameter();
		if (availableParameters.SelectedItem != null)
		{
			int k = availableParameters.Items.IndexOf(availableParameters.SelectedItem);
			if (0 <= k && 1 + k < availableParameters.Items.Count)
			{
				((TreeViewItem)availableParameters.Items[1 + k]).IsSelected = true;
			}
		}
	}

	private void RemoveSelectedVar()
	{
		// With no items bound to the list, nothing happens.
		if (selectedParameters.GetItems() != null)
		{
			int k = selectedParameters.SelectedIndex;
			if (k >= 0)
			{
				((IMovableList)selectedParameters.GetItems()).RemoveAt(k);
			}
			if (((ICollection)selectedParameters.GetItems()).Count > 0)
			{
				// Keeps the same position selected, or the new last row if the last was removed;
				// for example, removing index 2 of 3 leaves 2 rows and selects min(2, 1) = 1.
				selectedParameters.SelectIndex(Math.Min(k, ((ICollection)selectedParameters.GetItems()).Count - 1));
			}
		}
	}

	private void MoveSelectedVarUp()
	{
		if (selectedParameters.GetItems() != null)
		{
			int k = selectedParameters.SelectedIndex;
			// Index 0 and no selection are both excluded; the moved item stays selected at its new
			// position.
			if (k > 0)
			{
				((IMovableList)selectedParameters.GetItems()).Move(k, k - 1);
				selectedParameters.SelectIndex(k - 1);
			}
		}
	}

	private void MoveSelectedVarDown()
	{
		if (selectedParameters.GetItems() != null)
		{
			int k = selectedParameters.SelectedIndex;
			// The move goes ahead only while a row exists below k; for example, with k = 1 and
			// Count 3 the item moves to index 2, which is then selected.
			if (k + 1 < selectedParameters.Count)
			{
				((IMovableList)selectedParameters.GetItems()).Move(k, k + 1);
				selectedParameters.SelectIndex(k + 1);
			}
		}
	}

	/// <summary>
	/// Returns the index of the selected var.
	/// </summary>
	public int SelectedIndex
	{
		// Forwards the list's index; the methods here treat any negative value as no selection.
		get { return selectedParameters.SelectedIndex; }
	}

	/// <summary> Occurs when the selected vars have been changed. </summary>
	public event EventHandler? SelectedVarsChanged;

	/// <summary>
	/// Occurs when the selected vars have been changed.
	/// </summary>
	protected virtual void OnSelectedVarsChanged(EventArgs e)
	{
		// Raised from SelectedParametersItemsChangedHandler after the button states are refreshed,
		// so handlers see the updated enabled states.
		EventHandler? j = SelectedVarsChanged;
		if (j != null)
		{
			j(this, e);
		}
	}
}
