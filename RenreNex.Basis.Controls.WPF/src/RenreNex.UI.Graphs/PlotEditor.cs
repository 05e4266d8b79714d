/*
 * Edits the chart style of whatever item is selected in the bound project's diagram. SetProject
 * and SetModelDirty both lead to Reload. Reload finds the style, opens an edit on it and builds
 * controls whose handlers write each change straight into the style. Each change goes through
 * SetModified, which enables Apply and raises started on the first change. Apply ends the open
 * edit and opens a new one. Cancel goes back through Reload, which cancels the open edit before
 * reading the selection again.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using Collections;
using Commands;
using RenreNex.UI.Projects;

namespace RenreNex.UI.Graphs
{
	/// <summary>
	/// The editor of the chart selected on the project's current page: its plot type, title,
	/// marks and grid. The edits go into the chart's style at once; Apply and OK keep them, Cancel
	/// puts the style back as it was. OK and Cancel then ask the host to close the editor. Without
	/// a selected chart it says so. While the model is dirty the editor follows the selection.
	/// </summary>
	public class PlotEditor : UserControl, global::App.Tree.IPlotControl
	{
		private static readonly ResourceManager resources = new ResourceManager(typeof(PlotEditor));
		private static readonly string noSelectedPlotText = resources.GetString("noSelectedPlotText");
		private static readonly string titleText = resources.GetString("titleText");
		private static readonly string showMarksText = resources.GetString("showMarksText");
		private static readonly string showGridText = resources.GetString("showGridText");
		/// <summary>
		/// The type label and the three button labels are looked up in the resources of other
		/// types, not in this editor's own resources.
		/// </summary>
		private static readonly string resultTypeText = new ResourceManager(typeof(PlotTypeBox)).GetString("resultTypeText");
		private static readonly string okText = new ResourceManager(typeof(RenreNex.UI.Projects.DiagramEditor)).GetString("okText");
		private static readonly string applyText = new ResourceManager(typeof(RenreNex.UI.Projects.DiagramEditor)).GetString("applyText");
		private static readonly string cancelText = new ResourceManager(typeof(RenreNex.UI.Projects.DiagramEditor)).GetString("cancelText");

		/// <summary>
		/// The combo box lists these modes in this order, so a box index maps straight back to an
		/// index in this array.
		/// </summary>
		private static readonly DisplayMode[] plotTypes = new DisplayMode[]
		{
			DisplayMode.Line, DisplayMode.FillUpperArea, DisplayMode.FillLowerArea, DisplayMode.Points,
			DisplayMode.Sticks, DisplayMode.ConnectLine, DisplayMode.HorizStairs, DisplayMode.VertStairs,
			DisplayMode.BeforeHorizStairs
		};

		/// <summary>
		/// Gaps around the panels are 8; each button gets 4 on either side, so neighbouring buttons
		/// sit 8 apart.
		/// </summary>
		private const int margin = 8;

		private readonly TextBlock header = new TextBlock();
		private readonly ContentControl body = new ContentControl();
		private readonly Button okButton = new Button();
		private readonly Button applyButton = new Button();
		private readonly Button cancelButton = new Button();
		private ProjectForm project;
		/// <summary>
		/// The style whose edit is open; Reload cancels that edit before replacing it, and Apply
		/// ends it and opens another.
		/// </summary>
		private IGraphicStyle editing;
		/// <summary>
		/// Selection changes reload the editor only while this is true.
		/// </summary>
		private bool modelDirty;
		/// <summary>
		/// True from the first control change until Apply or Reload.
		/// </summary>
		private bool modified;
		/// <summary>
		/// Tracks modified: it is set on the first change and cleared when changes are applied or
		/// dropped.
		/// </summary>
		private bool active;
		private EventHandler started;
		private EventHandler stopped;
		private EventHandler paused;
		private EventHandler resumed;
		private EventHandler closed;

		public PlotEditor()
		{
			header.Margin = new Thickness(margin);
			body.Margin = new Thickness(margin, 0, margin, 0);
			okButton.Content = okText;
			applyButton.Content = applyText;
			cancelButton.Content = cancelText;
			okButton.Click += OnOkClick;
			applyButton.Click += OnApplyClick;
			cancelButton.Click += OnCancelClick;
			StackPanel buttons = new StackPanel();
			buttons.Orientation = Orientation.Horizontal;
			buttons.HorizontalAlignment = HorizontalAlignment.Right;
			buttons.Margin = new Thickness(margin);
			foreach (Button button in new Button[] { okButton, applyButton, cancelButton })
			{
				button.Margin = new Thickness(margin / 2, 0, margin / 2, 0);
				buttons.Children.Add(button);
			}
			DockPanel panel = new DockPanel();
			DockPanel.SetDock(header, Dock.Top);
			DockPanel.SetDock(buttons, Dock.Bottom);
			panel.Children.Add(header);
			panel.Children.Add(buttons);
			panel.Children.Add(body);
			Content = panel;
			UpdateButtons();
		}

		public ProjectForm GetProject()
		{
			return project;
		}

		/// <summary>
		/// Binds the editor to a project window, or unbinds it with null.
		/// </summary>
		public void SetProject(ProjectForm value)
		{
			// Passing the bound project again does nothing, so its unapplied edits survive.
			if (project != value)
			{
				if (project != null)
				{
					// Both events go to one handler, which decides whether to reload.
					project.Diagram().SelectedPageChanged -= OnSelectionChanged;
					project.Diagram().DataChanged -= OnSelectionChanged;
				}
				project = value;
				if (project != null)
				{
					project.Diagram().SelectedPageChanged += OnSelectionChanged;
					project.Diagram().DataChanged += OnSelectionChanged;
				}
				Reload();
			}
		}

		/// <summary>
		/// Whether the editor follows the selection of the project's page.
		/// </summary>
		public bool GetModelDirty()
		{
			return modelDirty;
		}

		public void SetModelDirty(bool value)
		{
			if (modelDirty != value)
			{
				modelDirty = value;
				Reload();
			}
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			// Reloading cancels the open edit, so a selection change while edits are pending
			// leaves the editor on its current chart.
			if (modelDirty && !modified)
			{
				Reload();
			}
		}

		/// <summary>
		/// Shows the chart selected, dropping the edits not applied.
		/// </summary>
		private void Reload()
		{
			if (editing != null)
			{
				// Drops unapplied changes on the previous style before another style is shown.
				editing.CancelEdit();
				editing = null;
			}
			object element = project == null ? null : project.Diagram().GetSelectedItem();
			// An element that provides a style is asked for it first; otherwise the element itself
			// is used only if it is a style.
			IGraphicStyle style = element is IStyleProvider ? ((IStyleProvider)element).GetStyle() : element as IGraphicStyle;
			RenreNex.UI.Documents.DesignElement designElement = element as RenreNex.UI.Documents.DesignElement;
			// Only design elements give a name; any other selection leaves the header empty.
			header.Text = designElement == null ? "" : designElement.GetName();
			if (style == null)
			{
				TextBlock text = new TextBlock();
				text.Text = noSelectedPlotText;
				body.Content = text;
			}
			else
			{
				editing = style;
				style.BeginEdit();
				body.Content = CreateContent(style);
			}
			// Also clears active without raising resumed.
			SetModified(false);
		}

		private UIElement CreateContent(IGraphicStyle style)
		{
			ComboBox typeBox = new ComboBox();
			foreach (DisplayMode mode in plotTypes)
			{
				typeBox.Items.Add(mode.Title());
			}
			// A plot type missing from plotTypes gives -1 here, so the box starts with nothing
			// selected.
			typeBox.SelectedIndex = Array.IndexOf(plotTypes, style.PlotType);
			typeBox.SelectionChanged += delegate(object sender, SelectionChangedEventArgs e)
			{
				// Guards against -1, which the box reports when nothing is selected.
				if (typeBox.SelectedIndex >= 0)
				{
					style.PlotType = plotTypes[typeBox.SelectedIndex];
					SetModified(true);
				}
			};
			TextBox title = new TextBox();
			title.Text = style.Title;
			title.MinWidth = 200;
			// Every keystroke writes the title into the style and marks the editor modified.
			title.TextChanged += delegate(object sender, TextChangedEventArgs e)
			{
				style.Title = title.Text;
				SetModified(true);
			};
			CheckBox marks = new CheckBox();
			marks.Content = showMarksText;
			marks.IsChecked = style.ShowMarks;
			marks.Click += delegate(object sender, RoutedEventArgs e)
			{
				// IsChecked is nullable; comparing with true turns null into false.
				style.ShowMarks = marks.IsChecked == true;
				SetModified(true);
			};
			CheckBox grid = new CheckBox();
			grid.Content = showGridText;
			grid.IsChecked = style.ShowGrid;
			grid.Click += delegate(object sender, RoutedEventArgs e)
			{
				style.ShowGrid = grid.IsChecked == true;
				SetModified(true);
			};
			StackPanel typePanel = new StackPanel();
			typePanel.Orientation = Orientation.Horizontal;
			typePanel.Children.Add(new Label { Content = resultTypeText });
			typePanel.Children.Add(typeBox);
			StackPanel titlePanel = new StackPanel();
			titlePanel.Orientation = Orientation.Horizontal;
			titlePanel.Children.Add(new Label { Content = titleText });
			titlePanel.Children.Add(title);
			StackPanel panel = new StackPanel();
			panel.Children.Add(typePanel);
			panel.Children.Add(titlePanel);
			panel.Children.Add(marks);
			panel.Children.Add(grid);
			return panel;
		}

		private void SetModified(bool value)
		{
			modified = value;
			UpdateButtons();
			// Only a change between states acts: the first change activates the editor and raises
			// started, and clearing modified just drops active.
			if (modified && !active)
			{
				Activate();
			}
			else if (!modified && active)
			{
				active = false;
			}
		}

		private void UpdateButtons()
		{
			applyButton.IsEnabled = modified;
		}

		/// <summary>
		/// The edits are kept: the style's edit ends and a new one begins.
		/// </summary>
		private void Apply()
		{
			if (editing != null)
			{
				editing.EndEdit();
				// Opening a new edit at once lets a later Cancel go back to the state just applied
				// rather than to the original one.
				editing.BeginEdit();
			}
			SetModified(false);
		}

		private void OnOkClick(object sender, RoutedEventArgs e)
		{
			// OK with nothing changed skips Apply and only raises stopped.
			if (modified)
			{
				Apply();
			}
			RaiseStopped(EventArgs.Empty);
		}

		private void OnApplyClick(object sender, RoutedEventArgs e)
		{
			Apply();
		}

		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			// Cancel cancels the edit through Reload and rebuilds the controls from the restored
			// style before raising paused.
			Reload();
			RaisePaused(EventArgs.Empty);
		}

		#region IPlotControl

		/// <summary>
		/// The editor is active while it holds edits not yet applied.
		/// </summary>
		public bool IsActive()
		{
			return active;
		}

		public void Activate()
		{
			if (!active)
			{
				active = true;
				RaiseStarted(EventArgs.Empty);
			}
		}

		public void Deactivate()
		{
			if (active)
			{
				// Reload clears active through SetModified(false) before resumed is raised, so
				// handlers already see the editor inactive.
				Reload();
				RaiseResumed(EventArgs.Empty);
			}
		}

		public void AddStarted(EventHandler handler) { started += handler; }

		public void RemoveStarted(EventHandler handler) { started -= handler; }

		public void AddStopped(EventHandler handler) { stopped += handler; }

		public void RemoveStopped(EventHandler handler) { stopped -= handler; }

		public void AddPaused(EventHandler handler) { paused += handler; }

		public void RemovePaused(EventHandler handler) { paused -= handler; }

		public void AddResumed(EventHandler handler) { resumed += handler; }

		public void RemoveResumed(EventHandler handler) { resumed -= handler; }

		public void AddClosed(EventHandler handler) { closed += handler; }

		public void RemoveClosed(EventHandler handler) { closed -= handler; }

		public void RaiseStarted(EventArgs e)
		{
			// Each Raise method checks for listeners first, so raising with no listeners does
			// nothing.
			if (started != null)
			{
				started(this, e);
			}
		}

		public void RaiseStopped(EventArgs e)
		{
			if (stopped != null)
			{
				stopped(this, e);
			}
		}

		public void RaisePaused(EventArgs e)
		{
			if (paused != null)
			{
				paused(this, e);
			}
		}

		public void RaiseResumed(EventArgs e)
		{
			if (resumed != null)
			{
				resumed(this, e);
			}
		}

		#endregion
	}
}
