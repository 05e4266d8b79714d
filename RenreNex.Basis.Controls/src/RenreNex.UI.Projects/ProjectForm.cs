/*
 * Builds the content of one project window: a model holder, a log object that backs undo and redo,
 * a diagram table of pages, a menu, a toolbar and a navigation tree, all laid out in nested
 * Avalonia grids. HookWindowEvents must run once RootControl sits in a top level. It forwards
 * window events to this class's own closing, closed, activated and deactivated events, and adds
 * shortcuts that GuardedCommand blocks while ContentHost has an active control. Focus and state
 * changes on the page table choose an equation or plot editor. Editors open as separate windows on
 * the desktop or as a pane beside the pages in the browser. The Create and Close methods keep the
 * form, pane and editor fields, ContentHost and the open flag in step.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;

using RenreNex.UI.Documents;
using RenreNex.UI.Domains;
using RenreNex.UI.Utils;
using RenreNex.UI.Equations;
using RenreNex.UI.Graphs;

using App;
using App.Selection;
using App.Diagrams.Descriptors;
using Collections;
using Commands;
using Logging;
using Modifications;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// Represents a RenreNex project.
	/// </summary>
	public partial class ProjectForm : IDisposable
	{
		#region Constants

		/// <summary>
		/// Name text given to a new project's model; read once by the static constructor, and a
		/// missing resource entry leaves it null.
		/// </summary>
		private static readonly String projectNameText;
		/// <summary>
		/// Caption shown above the navigation tree in the left column.
		/// </summary>
		private static readonly String modelPaneText;
		private const String fileHistoryName = "FileHistory";

		#endregion Constants

		#region Resources

		/// <summary>
		/// Runs once before the first instance is made; ResourceManager(typeof(ProjectForm)) looks
		/// up the resources named after this type, so every window shares both texts.
		/// </summary>
		static ProjectForm()
		{
			ResourceManager resourceManager = new ResourceManager(typeof(ProjectForm));

			projectNameText = resourceManager.GetString("projectNameText");
			modelPaneText = resourceManager.GetString("modelPaneText");
		}

		#endregion Resources

		#region Represent UI Controls

		/// <summary>
		/// Holds the model; the constructor reaches its library objects, history and simulation
		/// through Model(), and the Model property hands this holder out.
		/// </summary>
		private ExportOptions exportOptions;
		/// <summary>
		/// A ProjectLogWriter around this form; it backs the undo and redo commands, becomes the
		/// model history's editor and is given to SimulationState.
		/// </summary>
		private ProjectLogBase simulation;
		private ProjectMenu projectMenu;
		private ProjectToolBar projectToolBar;
		private EditCommands editCommands;
		private ProjectFile projectFile;
		private ProjectSimulation projectSimulation;
		/// <summary>
		/// PageStateAdapter through which outside code opens, closes and queries this form's
		/// editors by kind.
		/// </summary>
		private PageStateBase pageState;
		private ProjectHelp projectHelp;
		/// <summary>
		/// Its ActiveControl gates every GuardedCommand: while the popup host or another control is
		/// active there, the keyboard shortcuts do nothing. Open editor controls and editor windows
		/// are also added to it.
		/// </summary>
		private ControlCollection contentHost;
		private ProjectPopup projectPopup;

		#endregion Represent UI Controls

		#region Represent Simulation Controls

		private DiagramTable diagramTable;
		/// <summary>
		/// Set to the same instance as diagramTable, so MainDiagram and SecondaryDiagram return one
		/// table.
		/// </summary>
		private DiagramTable secondaryDiagramTable;

		#endregion Represent Simulation Controls

		#region Represent Editors

		/// <summary>
		/// Set by the Create methods of the editors and cleared by their Close methods and Closed
		/// handlers; ShowPopup and ClosePopup do not change it.
		/// </summary>
		private bool popupOpen;

		/// <summary>
		/// Each editor kind has three fields: a Form used as a separate window on the desktop, a
		/// Tool used as a pane in the browser, and the editor control inside whichever is open. The
		/// editor field is shared by both and is null when neither is open.
		/// </summary>
		private EquationForm editEquationForm;
		private EquationEditorTool editEquationEditor;
		private EquationEditor editEquation;

		private SubdomainForm editSubdomainForm;
		private SubdomainEditorTool editSubdomainEditor;
		private SubdomainEditor editSubdomain;

		private PlotForm editPlotForm;
		private PlotEditorTool editPlotEditor;
		private PlotEditor editPlot;

		#endregion Represent Editors

		#region Represent Shared UI Controls

		private SimulationState simulationState;
		/// <summary>
		/// Stays null until HookWindowEvents runs.
		/// </summary>
		private TopLevel topLevel;
		private Grid mainGrid;
		private Grid contentGrid;
		/// <summary>
		/// Sits in contentGrid between the navigation panel and the pages.
		/// </summary>
		private GridSplitter mainSplitter;
		private Grid secondaryGrid;
		/// <summary>
		/// Given its grid cell by InitializeLayout but added to secondaryGrid only when the first
		/// editor pane is shown.
		/// </summary>
		private GridSplitter secondarySplitter;
		private ProjectNavigation projectNavigation;

		/// <summary>
		/// Undo command, bound to Ctrl+Z; wrapped in a GuardedCommand for the key binding unless it
		/// already is one.
		/// </summary>
		private ICommand firstCommand;
		/// <summary>
		/// Redo command, bound to Ctrl+Y, wrapped the same way.
		/// </summary>
		private ICommand secondCommand;

		/// <summary>
		/// Private events behind the Add and Remove methods; only the On methods raise them.
		/// </summary>
		private event EventHandler changed;
		private event CancelEventHandler closing;
		private event EventHandler closed;
		private event EventHandler activated;
		private event EventHandler deactivated;

		/// <summary>
		/// Close action registered by ShowPopupThen; ClosePopup runs it before another action takes
		/// its place.
		/// </summary>
		Action popupCloseAction;

		#endregion Represent Shared UI Controls

		#region Constructors

		/// <summary>
		/// Makes the project window's parts around a new model: the model and its history, the
		/// page tables, the menu, the toolbar and the navigation tree, and lays them out.
		/// </summary>
		public ProjectForm()
		{
			exportOptions = new ExportOptions();
			// The log gets this form first, so the commands, the history and the simulation state
			// can all be built on it.
			simulation = new ProjectLogWriter(this);
			// Both commands take the log, so undo and redo exist before the model history is
			// pointed at it.
			firstCommand = new PrimaryCommand(simulation);
			secondCommand = new SecondaryCommand(simulation);
			// The initial model is made before its history reports to the editor, so a new window
			// has nothing to save.
			CreateInitialModel();
			exportOptions.Model().History().SetEditor(simulation);
			// Built from the log and the model's library objects; OnClosed later stops its session
			// runner and Dispose releases it.
			simulationState = new SimulationState(simulation, exportOptions.Model().LibraryObjects());
			contentHost = new ControlCollection();
			// The adapter keeps this form to reach the diagram table and the editor fields.
			pageState = new PageStateAdapter(this);

			projectPopup = new ProjectPopup();
			// Closing the popup clears ContentHost.ActiveControl, which lets the guarded shortcuts
			// run again.
			projectPopup.AddClosed(projectPopup_Closed);

			diagramTable = CreateDiagramTable();
			// The table shows the same library objects that SimulationState was given.
			diagramTable.SetModel(exportOptions.Model().LibraryObjects());
			// Focus on the page decides which element editor is shown; see diagramTable_GotFocus.
			diagramTable.FocusGained += diagramTable_GotFocus;
			diagramTable.FocusLost += diagramTable_LostFocus;
			// Another element selected on the page is shown in the editor window that is open.
			diagramTable.StateChanged += diagramTable_LostFocus;
			diagramTable.ContentChanged += diagramTable_Changed;
			// A page's popup request goes to ShowPopup with the page's own action.
			diagramTable.PopupRequested += OnPopupAction;
			// The menu object is attached to the table; no reference to it is kept here.
			new DiagramTableMenu().SetTable(diagramTable);
			// The secondary table is the one shown: the tree selects a page in the main table and
			// deletes or moves the page selected in the secondary one.
			secondaryDiagramTable = diagramTable;

			projectSimulation = new ProjectSimulation();
			// The log's runner is the simulation panel made just above.
			simulation.Runner = projectSimulation;
			projectFile = new ProjectFile();
			projectHelp = new ProjectHelp();
			editCommands = new EditCommands();
			projectMenu = new ProjectMenu();
			projectToolBar = new ProjectToolBar();
			projectNavigation = new ProjectNavigation();

			// Every part is linked back to this form before the layout step asks the menu, the
			// toolbar and the tree for their controls.
			projectSimulation.Form = this;
			projectFile.SetForm(this);
			projectHelp.SetForm(this);
			editCommands.SetForm(this);
			projectMenu.SetOwnerForm(this);
			projectToolBar.SetForm(this);
			projectNavigation.SetForm(this);

			InitializeLayout();
		}

		/// <summary>
		/// The menu and the toolbar above; below them the navigation tree, a splitter, and the
		/// grid of the page tabs with the column of the editor panes at its right.
		/// </summary>
		private void InitializeLayout()
		{
			// Row 0 is left empty here; row 1 holds the page table in column 0. Columns 1 and 2
			// start at zero width and get 5 and 550 pixels when the first editor pane opens, for
			// the splitter and the pane.
			secondaryGrid = new Grid();
			secondaryGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
			secondaryGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
			secondaryGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
			secondaryGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(0)));
			secondaryGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(0)));
			Control diagramControl = diagramTable.GetControl();
			Grid.SetRow(diagramControl, 1);
			Grid.SetColumn(diagramControl, 0);
			secondaryGrid.Children.Add(diagramControl);
			// Placed in column 1 of row 1 so it resizes the page column against the editor pane.
			secondarySplitter = new GridSplitter();
			secondarySplitter.ResizeDirection = GridResizeDirection.Columns;
			Grid.SetRow(secondarySplitter, 1);
			Grid.SetColumn(secondarySplitter, 1);

			TextBlock modelPane = new TextBlock();
			modelPane.Text = modelPaneText;
			modelPane.Margin = new Thickness(4);
			// The caption is docked to the top, and the tree, added last, fills the rest of the
			// panel.
			DockPanel navigationPanel = new DockPanel();
			DockPanel.SetDock(modelPane, Dock.Top);
			navigationPanel.Children.Add(modelPane);
			navigationPanel.Children.Add(projectNavigation.GetTree());

			// Columns: 220 pixels for the navigation panel, 5 for the splitter, and the rest for
			// the page grid.
			contentGrid = new Grid();
			contentGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(220)));
			contentGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(5)));
			contentGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
			Grid.SetColumn(navigationPanel, 0);
			contentGrid.Children.Add(navigationPanel);
			mainSplitter = new GridSplitter();
			mainSplitter.ResizeDirection = GridResizeDirection.Columns;
			Grid.SetColumn(mainSplitter, 1);
			contentGrid.Children.Add(mainSplitter);
			Grid.SetColumn(secondaryGrid, 2);
			contentGrid.Children.Add(secondaryGrid);

			// Rows: the menu and the toolbar take their own height, and the content grid fills
			// what is left.
			mainGrid = new Grid();
			mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
			mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
			mainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
			Control menu = projectMenu.GetMainMenu();
			Grid.SetRow(menu, 0);
			mainGrid.Children.Add(menu);
			Grid.SetRow(projectToolBar, 1);
			mainGrid.Children.Add(projectToolBar);
			Grid.SetRow(contentGrid, 2);
			mainGrid.Children.Add(contentGrid);
		}

		/// <summary>
		/// Gives the model the name of a new project; its pages are added by the caller.
		/// </summary>
		internal void CreateInitialModel()
		{
			// Runs in the constructor before the history is given its editor; the name comes from
			// projectNameText.
			exportOptions.Model().LibraryObjects().GetName().SetText(projectNameText);
			exportOptions.Model().ResetSimulation();
		}

		#endregion Constructors

		#region Properties

		public ICommand FirstCommand
		{
			get { return firstCommand; }
		}

		public ICommand SecondCommand
		{
			get { return secondCommand; }
		}

		/// <summary>
		/// Returns the ExportOptions holder, not the model itself; callers reach the model through
		/// Model().
		/// </summary>
		public ExportOptions Model
		{
			get { return exportOptions; }
		}

		public SimulationState SimulationState
		{
			get { return simulationState; }
		}

		public ProjectLogBase Simulation
		{
			get { return simulation; }
		}

		/// <summary>
		/// The table the editors follow; SecondaryDiagram returns this same instance.
		/// </summary>
		public DiagramTable MainDiagram
		{
			get { return diagramTable; }
		}

		public ProjectFile FileManager
		{
			get { return projectFile; }
		}

		public ProjectSimulation SimulationPanel
		{
			get { return projectSimulation; }
		}

		public PageStateBase PageState
		{
			get { return pageState; }
		}

		public ProjectHelp HelpPanel
		{
			get { return projectHelp; }
		}

		public ControlCollection ContentHost
		{
			get { return contentHost; }
		}

		public DiagramTable SecondaryDiagram
		{
			get { return secondaryDiagramTable; }
		}

		/// <summary>
		/// The outer grid; HookWindowEvents needs it attached to a top level.
		/// </summary>
		public Control RootControl
		{
			get { return mainGrid; }
		}

		public ProjectPopup Popup
		{
			get { return projectPopup; }
		}

		/// <summary>
		/// Null until HookWindowEvents has run.
		/// </summary>
		public TopLevel TopLevelWindow
		{
			get { return topLevel; }
		}

		/// <summary>
		/// True while an equation, subdomain or plot editor is open, as tracked by SetPopupOpen.
		/// </summary>
		public bool IsPopupOpen
		{
			get { return popupOpen; }
		}

		#endregion Properties

		#region Events

		public void AddChanged(EventHandler handler)
		{
			changed += handler;
		}

		public void RemoveChanged(EventHandler handler)
		{
			changed -= handler;
		}

		public void AddClosing(CancelEventHandler handler)
		{
			closing += handler;
		}

		public void RemoveClosing(CancelEventHandler handler)
		{
			closing -= handler;
		}

		public void AddClosed(EventHandler handler)
		{
			closed += handler;
		}

		public void RemoveClosed(EventHandler handler)
		{
			closed -= handler;
		}

		public void AddActivated(EventHandler handler)
		{
			activated += handler;
		}

		public void RemoveActivated(EventHandler handler)
		{
			activated -= handler;
		}

		public void AddDeactivated(EventHandler handler)
		{
			deactivated += handler;
		}

		public void RemoveDeactivated(EventHandler handler)
		{
			deactivated -= handler;
		}

		/// <summary>
		/// The changed event fires only when the flag flips. Switching from a plot editor to an
		/// equation editor raises it twice: false when the plot editor closes, then true when the
		/// equation editor opens.
		/// </summary>
		private void SetPopupOpen(bool value)
		{
			if (popupOpen != value)
			{
				popupOpen = value;
				OnChanged(EventArgs.Empty);
			}
		}

		protected virtual void OnChanged(EventArgs e)
		{
			if (changed != null)
			{
				changed(this, e);
			}
		}

		protected virtual void OnClosing(CancelEventArgs e)
		{
			if (closing != null)
			{
				closing(this, e);
			}
		}

		/// <summary>
		/// Editor windows close before subscribers hear of the close, and the session runner stops
		/// last, after every closed handler has run. Only the desktop windows are closed here; when
		/// only panes were used these fields are null and the calls do nothing.
		/// </summary>
		protected virtual void OnClosed(EventArgs e)
		{
			CloseEquationForm();
			CloseSubdomainForm();
			ClosePlotForm();
			if (closed != null)
			{
				closed(this, e);
			}
			simulationState.GetSession().GetRunner().Stop();
		}

		/// <summary>
		/// Subscribers run first; then the table refreshes its commands and is activated.
		/// </summary>
		protected virtual void OnActivated(EventArgs e)
		{
			if (activated != null)
			{
				activated(this, e);
			}
			diagramTable.UpdateCommands();
			diagramTable.Activate();
		}

		/// <summary>
		/// Subscribers run before the table is deactivated.
		/// </summary>
		protected virtual void OnDeactivated(EventArgs e)
		{
			if (deactivated != null)
			{
				deactivated(this, e);
			}
			diagramTable.Deactivate();
		}

		#endregion Events

		/// <summary>
		/// Releases the table, the log, the file manager and the simulation state, in that order.
		/// </summary>
		public void Dispose()
		{
			diagramTable.Dispose();
			simulation.Dispose();
			projectFile.Dispose();
			simulationState.Dispose();
		}

		/// <summary>
		/// Subscribes to the events of the hosting window and adds the key bindings.
		/// </summary>
		public void HookWindowEvents()
		{
			// Needs RootControl to be attached already: the top level is found from mainGrid, and
			// InitializeWindow adds the key bindings to it.
			TopLevel window = TopLevel.GetTopLevel(mainGrid);
			// Only a Window raises Closing, Closed, Activated and Deactivated; with another kind
			// of top level only the key bindings are added and the On methods are not reached
			// through it.
			if (window is Window)
			{
				Window mainWindow = (Window)window;
				mainWindow.Closing += ProjectForm_Closing;
				mainWindow.Closed += ProjectForm_Closed;
				mainWindow.Activated += ProjectForm_Activated;
				mainWindow.Deactivated += ProjectForm_Deactivated;
			}
			InitializeWindow(window);
			// Each call subscribes again and adds another nine key bindings.
			topLevel = window;
		}

		private void InitializeWindow(TopLevel window)
		{
			// Create the commands

			ICommand editCutCommand = new GuardedCommand(this, diagramTable.CutCommand);
			// Every shortcut command is wrapped, so it runs only while ContentHost has no active
			// control, for example while no popup is shown.
			ICommand editCopyCommand = new GuardedCommand(this, diagramTable.CopyCommand);
			ICommand editPasteCommand = new GuardedCommand(this, diagramTable.PasteCommand);
			ICommand editDeleteCommand = new GuardedCommand(this, diagramTable.DeleteCommand);
			ICommand editSelectAllCommand = new GuardedCommand(this, diagramTable.SelectAllCommand);

			ICommand editUndoCommand = firstCommand;
			// The check keeps an undo command that is already guarded from being wrapped twice.
			if (!(editUndoCommand is GuardedCommand))
			{
				editUndoCommand = new GuardedCommand(this, editUndoCommand);
			}

			ICommand editRedoCommand = secondCommand;
			if (!(editRedoCommand is GuardedCommand))
			{
				editRedoCommand = new GuardedCommand(this, editRedoCommand);
			}

			// The file commands come from the project file manager and are bound to Ctrl+S and
			// Ctrl+O below.
			ICommand saveProjectCommand = new GuardedCommand(this, projectFile.SaveCommand());
			ICommand openProjectCommand = new GuardedCommand(this, projectFile.OpenCommand());

			// Add key bindings

			KeyBinding editUndoKeyBinding = new KeyBinding();
			editUndoKeyBinding.Command = editUndoCommand;
			editUndoKeyBinding.Gesture = new KeyGesture(Key.Z, KeyModifiers.Control);

			KeyBinding editRedoKeyBinding = new KeyBinding();
			editRedoKeyBinding.Command = editRedoCommand;
			editRedoKeyBinding.Gesture = new KeyGesture(Key.Y, KeyModifiers.Control);

			KeyBinding editCutKeyBinding = new KeyBinding();
			editCutKeyBinding.Command = editCutCommand;
			editCutKeyBinding.Gesture = new KeyGesture(Key.X, KeyModifiers.Control);

			KeyBinding editCopyKeyBinding = new KeyBinding();
			editCopyKeyBinding.Command = editCopyCommand;
			editCopyKeyBinding.Gesture = new KeyGesture(Key.C, KeyModifiers.Control);

			KeyBinding editPasteKeyBinding = new KeyBinding();
			editPasteKeyBinding.Command = editPasteCommand;
			editPasteKeyBinding.Gesture = new KeyGesture(Key.V, KeyModifiers.Control);

			KeyBinding editDeleteKeyBinding = new KeyBinding();
			editDeleteKeyBinding.Command = editDeleteCommand;
			// Delete needs no modifier, so the plain key fires it, still subject to the guard.
			editDeleteKeyBinding.Gesture = new KeyGesture(Key.Delete, KeyModifiers.None);

			KeyBinding editSelectAllKeyBinding = new KeyBinding();
			editSelectAllKeyBinding.Command = editSelectAllCommand;
			editSelectAllKeyBinding.Gesture = new KeyGesture(Key.A, KeyModifiers.Control);

			KeyBinding fileSaveProjectKeyBinding = new KeyBinding();
			fileSaveProjectKeyBinding.Command = saveProjectCommand;
			fileSaveProjectKeyBinding.Gesture = new KeyGesture(Key.S, KeyModifiers.Control);

			KeyBinding fileOpenProjectKeyBinding = new KeyBinding();
			fileOpenProjectKeyBinding.Command = openProjectCommand;
			fileOpenProjectKeyBinding.Gesture = new KeyGesture(Key.O, KeyModifiers.Control);

			// Add the key bindings

			window.KeyBindings.Add(editUndoKeyBinding);
			window.KeyBindings.Add(editRedoKeyBinding);
			window.KeyBindings.Add(editCutKeyBinding);
			window.KeyBindings.Add(editCopyKeyBinding);
			window.KeyBindings.Add(editPasteKeyBinding);
			window.KeyBindings.Add(editDeleteKeyBinding);
			window.KeyBindings.Add(editSelectAllKeyBinding);
			window.KeyBindings.Add(fileSaveProjectKeyBinding);
			window.KeyBindings.Add(fileOpenProjectKeyBinding);
		}

		private DiagramTable CreateDiagramTable()
		{
			return new DiagramTable();
		}

		/// <summary>
		/// Show the specified popup window.
		/// </summary>
		public void ShowPopup(Action<ProjectPopup> action)
		{
			// Hiding first lets the action fill and configure the popup, and ApplyPlacement
			// position it, before it is shown again.
			projectPopup.SetShown(false);
			action(projectPopup);
			projectPopup.ApplyPlacement();
			projectPopup.SetShown(true);
			// Making the popup host the active control blocks every guarded shortcut until
			// projectPopup_Closed clears it.
			contentHost.ActiveControl = projectPopup.GetHost();
		}

		/// <summary>
		/// Show the specified popup window.
		/// </summary>
		public void ShowPopupThen(Action<ProjectPopup> action, Action closeAction)
		{
			// Pending close actions run first unless closeAction is the one already registered;
			// see ClosePopup.
			ClosePopup(closeAction);
			projectPopup.SetShown(false);
			action(projectPopup);
			projectPopup.ApplyPlacement();
			projectPopup.SetShown(true);
			contentHost.ActiveControl = projectPopup.GetHost();
		}

		/// <summary>
		/// Runs the pending close actions and registers the specified one.
		/// </summary>
		private void ClosePopup(Action action)
		{
			// Passing the registered action again does nothing. Otherwise pending actions run
			// until none is left, then the new one is registered; passing null only runs them.
			if (popupCloseAction != action)
			{
				// The field is cleared before each call, so an action that registers another runs
				// that one too. Example: A is registered and B is passed; A runs and calls
				// ShowPopupThen with C, so C is registered; the loop then runs C, and B is
				// registered last.
				while (popupCloseAction != null)
				{
					Action closeAction = popupCloseAction;
					popupCloseAction = null;
					closeAction();
				}
				popupCloseAction = action;
			}
		}

		/// <summary>
		/// Runs every pending close action without registering a new one.
		/// </summary>
		private void diagramMinimized(object sender, EventArgs e)
		{
			ClosePopup(null);
		}

		/// <summary>
		/// A page asks for a popup: the popup is shown with the page's action applied to it.
		/// </summary>
		private void OnPopupAction(object sender, ProjectPopupEventArgs args)
		{
			ShowPopup(args.PopupAction);
		}

		private void diagramTable_Changed(object sender, EventArgs e)
		{
		}

		#region Interface for Editing Diagram Elements

		/// <summary>
		/// Element kinds are tested in order: an EquationModel itself, the Model of an
		/// EquationContainer, an IGraphicStyle itself, and the style of an IStyleProvider. Any
		/// other element, or a container whose Model is null, falls to the last two branches. These
		/// check only the desktop windows and keep an open one on the newly active element.
		/// </summary>
		private void diagramTable_GotFocus(object sender, EventArgs e)
		{
			object diagram = diagramTable.ActiveDiagram;
			EquationModel equationModel = null;
			IGraphicStyle graphicStyle = null;
			if (diagram is EquationModel)
			{
				equationModel = diagram as EquationModel;
			}
			else if (diagram is EquationContainer)
			{
				equationModel = (diagram as EquationContainer).Model;
			}
			else if (diagram is IGraphicStyle)
			{
				graphicStyle = diagram as IGraphicStyle;
			}
			else if (diagram is IStyleProvider)
			{
				graphicStyle = (diagram as IStyleProvider).GetStyle();
			}

			// An equation takes precedence over a style; the subdomain editor is never chosen
			// here.
			if (equationModel != null)
			{
				// show the equation editor
				ShowEquationEditor();
			}
			else if (graphicStyle != null)
			{
				// show the plot editor
				ShowPlotEditor();
			}
			else if (editEquationForm != null)
			{
				// show the equation editor
				ShowEquationEditor();
			}
			else if (editPlotForm != null)
			{
				// show the plot editor
				ShowPlotEditor();
			}
		}

		/// <summary>
		/// Also handles StateChanged. It runs the selection again only while an equation or plot
		/// window is open, so losing focus never opens a new editor.
		/// </summary>
		private void diagramTable_LostFocus(object sender, EventArgs e)
		{
			if (editEquationForm != null || editPlotForm != null)
			{
				diagramTable_GotFocus(sender, e);
			}
		}

		/// <summary>
		/// hasEditors is taken before the other panes close, so the column widths are set only when
		/// no pane was open. Example: with a plot pane open and its splitter dragged, switching to
		/// equations keeps the dragged widths; with nothing open, the splitter column becomes 5
		/// pixels and the pane column 550.
		/// </summary>
		private EquationEditorTool CreateEquationEditorPane()
		{
			bool hasEditors = editEquationEditor != null || editPlotEditor != null || editSubdomainEditor != null;

			if (editPlotEditor != null)
			{
				ClosePlotEditor();
			}

			if (editSubdomainEditor != null)
			{
				CloseSubdomainEditor();
			}

			if (editEquationEditor == null)
			{
				editEquationEditor = new EquationEditorTool();
				editEquationEditor.VerticalAlignment = VerticalAlignment.Stretch;
				editEquationEditor.HorizontalAlignment = global::Avalonia.Layout.HorizontalAlignment.Stretch;
				editEquation = editEquationEditor.DiagramEditor;
				editEquation.ReadOnly = true;
				editEquation.CloseRequested += new EventHandler(editEquation_CloseRequested);
				// A detached editor is handled the same way as a close request.
				editEquation.Detached += new EventHandler(editEquation_CloseRequested);
				Grid.SetRow(editEquationEditor, 1);
				Grid.SetColumn(editEquationEditor, 2);
				if (!hasEditors)
				{
					secondaryGrid.ColumnDefinitions[1].Width = new GridLength(5);
					secondaryGrid.ColumnDefinitions[2].Width = new GridLength(550);
				}
				editEquation.SetForm(this);
				contentHost.Add(editEquation);
			}

			// Always true at this point, since the pane was either just made or already open.
			SetPopupOpen(editEquationEditor != null);

			return editEquationEditor;
		}

		/// <summary>
		/// Only windows of the other kinds are closed; an existing equation window is brought to
		/// the front instead of being rebuilt, so it keeps its editor.
		/// </summary>
		private EquationForm CreateEquationForm()
		{
			if (editPlotForm != null)
			{
				ClosePlotEditor();
			}

			if (editSubdomainForm != null)
			{
				CloseSubdomainEditor();
			}

			if (editEquationForm == null)
			{
				editEquationForm = new EquationForm();
				editEquationForm.Closed += EquationForm_Closed;
				editEquationForm.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				editEquationForm.SizeToContent = SizeToContent.WidthAndHeight;
				editEquation = editEquationForm.DiagramEditor;
				editEquation.ReadOnly = true;
				editEquation.CloseRequested += new EventHandler(editEquation_CloseRequested);
				editEquation.Detached += new EventHandler(editEquation_CloseRequested);
				// The window is shown before its editor is linked to this form.
				editEquationForm.Show();
				editEquation.SetForm(this);
				// The window itself goes into ContentHost, while the pane version adds the editor
				// control; each close path removes the same object its create path added.
				contentHost.Add(editEquationForm);
			}
			else
			{
				editEquationForm.Activate();
			}

			SetPopupOpen(editEquationForm != null);

			return editEquationForm;
		}

		/// <summary>
		/// Same steps as the equation pane, with the equation and plot panes closed instead.
		/// </summary>
		private SubdomainEditorTool CreateSubdomainEditorPane()
		{
			bool hasEditors = editEquationEditor != null || editPlotEditor != null || editSubdomainEditor != null;

			if (editEquationEditor != null)
			{
				CloseEquationEditor();
			}

			if (editPlotEditor != null)
			{
				ClosePlotEditor();
			}

			if (editSubdomainEditor == null)
			{
				editSubdomainEditor = new SubdomainEditorTool();
				editSubdomainEditor.VerticalAlignment = VerticalAlignment.Stretch;
				editSubdomainEditor.HorizontalAlignment = global::Avalonia.Layout.HorizontalAlignment.Stretch;
				editSubdomain = editSubdomainEditor.DiagramEditor;
				editSubdomain.ReadOnly = true;
				editSubdomain.CloseRequested += new EventHandler(editSubdomain_CloseRequested);
				editSubdomain.Detached += new EventHandler(editSubdomain_CloseRequested);
				Grid.SetRow(editSubdomainEditor, 1);
				Grid.SetColumn(editSubdomainEditor, 2);
				if (!hasEditors)
				{
					secondaryGrid.ColumnDefinitions[1].Width = new GridLength(5);
					secondaryGrid.ColumnDefinitions[2].Width = new GridLength(550);
				}
				editSubdomain.SetForm(this);
				contentHost.Add(editSubdomain);
			}

			SetPopupOpen(editSubdomainEditor != null);

			return editSubdomainEditor;
		}

		/// <summary>
		/// Same steps as CreateEquationForm, for the subdomain window.
		/// </summary>
		private SubdomainForm CreateSubdomainForm()
		{
			if (editEquationForm != null)
			{
				CloseEquationEditor();
			}

			if (editPlotForm != null)
			{
				ClosePlotEditor();
			}

			if (editSubdomainForm == null)
			{
				editSubdomainForm = new SubdomainForm();
				editSubdomainForm.Closed += SubdomainForm_Closed;
				editSubdomainForm.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				editSubdomainForm.SizeToContent = SizeToContent.WidthAndHeight;
				editSubdomain = editSubdomainForm.DiagramEditor;
				editSubdomain.ReadOnly = true;
				editSubdomain.CloseRequested += new EventHandler(editSubdomain_CloseRequested);
				editSubdomain.Detached += new EventHandler(editSubdomain_CloseRequested);
				editSubdomainForm.Show();
				editSubdomain.SetForm(this);
				contentHost.Add(editSubdomainForm);
			}
			else
			{
				editSubdomainForm.Activate();
			}

			SetPopupOpen(editSubdomainForm != null);

			return editSubdomainForm;
		}

		/// <summary>
		/// Same steps as the equation pane, with the equation and subdomain panes closed instead.
		/// </summary>
		private PlotEditorTool CreatePlotEditorPane()
		{
			bool hasEditors = editEquationEditor != null || editPlotEditor != null || editSubdomainEditor != null;

			if (editEquationEditor != null)
			{
				CloseEquationEditor();
			}

			if (editSubdomainEditor != null)
			{
				CloseSubdomainEditor();
			}

			if (editPlotEditor == null)
			{
				editPlotEditor = new PlotEditorTool();
				editPlotEditor.VerticalAlignment = VerticalAlignment.Stretch;
				editPlotEditor.HorizontalAlignment = global::Avalonia.Layout.HorizontalAlignment.Stretch;
				editPlot = editPlotEditor.DiagramEditor;
				editPlot.ReadOnly = true;
				editPlot.CloseRequested += new EventHandler(editPlot_CloseRequested);
				editPlot.Detached += new EventHandler(editPlot_CloseRequested);
				Grid.SetRow(editPlotEditor, 1);
				Grid.SetColumn(editPlotEditor, 2);
				if (!hasEditors)
				{
					secondaryGrid.ColumnDefinitions[1].Width = new GridLength(5);
					secondaryGrid.ColumnDefinitions[2].Width = new GridLength(550);
				}
				editPlot.SetForm(this);
				contentHost.Add(editPlot);
			}

			SetPopupOpen(editPlotEditor != null);

			return editPlotEditor;
		}

		/// <summary>
		/// Same steps as CreateEquationForm, for the plot window.
		/// </summary>
		private PlotForm CreatePlotForm()
		{
			if (editEquationForm != null)
			{
				CloseEquationEditor();
			}

			if (editSubdomainForm != null)
			{
				CloseSubdomainEditor();
			}

			if (editPlotForm == null)
			{
				editPlotForm = new PlotForm();
				editPlotForm.Closed += PlotForm_Closed;
				editPlotForm.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				editPlotForm.SizeToContent = SizeToContent.WidthAndHeight;
				editPlot = editPlotForm.DiagramEditor;
				editPlot.ReadOnly = true;
				editPlot.CloseRequested += new EventHandler(editPlot_CloseRequested);
				editPlot.Detached += new EventHandler(editPlot_CloseRequested);
				editPlotForm.Show();
				editPlot.SetForm(this);
				contentHost.Add(editPlotForm);
			}
			else
			{
				editPlotForm.Activate();
			}

			SetPopupOpen(editPlotForm != null);

			return editPlotForm;
		}

		/// <summary>
		/// The null check covers a request that arrives after another path has already released the
		/// editor.
		/// </summary>
		private void editEquation_CloseRequested(object sender, EventArgs args)
		{
			if (editEquation != null)
			{
				// close the equation editor
				CloseEquationEditor();
			}
		}

		private void editSubdomain_CloseRequested(object sender, EventArgs args)
		{
			if (editSubdomain != null)
			{
				// close the subdomain editor
				CloseSubdomainEditor();
			}
		}

		private void editPlot_CloseRequested(object sender, EventArgs args)
		{
			if (editPlot != null)
			{
				// close the plot editor
				ClosePlotEditor();
			}
		}

		/// <summary>
		/// The browser gets an editor pane in the page grid; other platforms get a separate window.
		/// </summary>
		private void ShowEquationEditor()
		{
			if (OperatingSystem.IsBrowser())
			{
				ShowEquationEditorPane();
			}
			else
			{
				ShowEquationEditorWindow();
			}
		}

		/// <summary>
		/// The editor is built again only for another element, so a press into its window, which
		/// takes the focus from the page, reaches the control pressed.
		/// </summary>
		private void ShowEquationEditorWindow()
		{
			CreateEquationForm();
			if (editEquation.Element != diagramTable.ActiveDiagram)
			{
				editEquation.RefreshDiagram();
			}
		}

		/// <summary>
		/// Unlike the window, the pane always refreshes its editor, even for the element it already
		/// shows.
		/// </summary>
		private void ShowEquationEditorPane()
		{
			CreateEquationEditorPane();
			// Parent is null only when the pane is not yet in the grid, so it is added once.
			if (editEquationEditor.Parent == null)
			{
				secondaryGrid.Children.Add(editEquationEditor);
			}
			editEquation.RefreshDiagram();
			// The splitter is added with the first pane and stays in the grid afterwards.
			if (secondarySplitter.Parent == null)
			{
				secondaryGrid.Children.Add(secondarySplitter);
			}
		}

		private void CloseEquationEditor()
		{
			if (OperatingSystem.IsBrowser())
			{
				CloseEquationEditorTool();
			}
			else
			{
				CloseEquationForm();
			}
		}

		/// <summary>
		/// Does nothing when no window is open. In order: the window leaves ContentHost, the active
		/// control is cleared so guarded shortcuts can run, the editor is unlinked, and its field
		/// is cleared. Only then is the window closed and its field cleared.
		/// </summary>
		private void CloseEquationForm()
		{
			if (editEquationForm != null)
			{
				contentHost.Remove(editEquationForm);
				contentHost.ActiveControl = null;
				editEquation.SetForm(null);
				editEquation = null;
				editEquationForm.Close();
				editEquationForm = null;
				SetPopupOpen(false);
			}
		}

		/// <summary>
		/// Requires an open pane, since it reads editEquationEditor.Parent directly. The pane
		/// leaves the grid only when secondaryGrid is its parent, and the column widths keep their
		/// last values.
		/// </summary>
		private void CloseEquationEditorTool()
		{
			if (editEquationEditor.Parent == secondaryGrid)
			{
				secondaryGrid.Children.Remove(editEquationEditor);
			}
			contentHost.Remove(editEquation);
			contentHost.ActiveControl = null;
			editEquation.SetForm(null);
			editEquation = null;
			editEquationEditor = null;
			SetPopupOpen(false);
		}

		private void ShowSubdomainEditor()
		{
			if (OperatingSystem.IsBrowser())
			{
				ShowSubdomainEditorTool();
			}
			else
			{
				ShowSubdomainForm();
			}
		}

		/// <summary>
		/// No refresh here, unlike the equation and plot windows.
		/// </summary>
		private void ShowSubdomainForm()
		{
			CreateSubdomainForm();
		}

		private void ShowSubdomainEditorTool()
		{
			CreateSubdomainEditorPane();
			if (editSubdomainEditor.Parent == null)
			{
				secondaryGrid.Children.Add(editSubdomainEditor);
			}
			if (secondarySplitter.Parent == null)
			{
				secondaryGrid.Children.Add(secondarySplitter);
			}
		}

		private void CloseSubdomainEditor()
		{
			if (OperatingSystem.IsBrowser())
			{
				CloseSubdomainEditorTool();
			}
			else
			{
				CloseSubdomainForm();
			}
		}

		private void CloseSubdomainForm()
		{
			if (editSubdomainForm != null)
			{
				contentHost.Remove(editSubdomainForm);
				contentHost.ActiveControl = null;
				editSubdomain.SetForm(null);
				editSubdomain = null;
				editSubdomainForm.Close();
				editSubdomainForm = null;
				SetPopupOpen(false);
			}
		}

		private void CloseSubdomainEditorTool()
		{
			if (editSubdomainEditor.Parent == secondaryGrid)
			{
				secondaryGrid.Children.Remove(editSubdomainEditor);
			}
			contentHost.Remove(editSubdomain);
			contentHost.ActiveControl = null;
			editSubdomain.SetForm(null);
			editSubdomain = null;
			editSubdomainEditor = null;
			SetPopupOpen(false);
		}

		private void ShowPlotEditor()
		{
			if (OperatingSystem.IsBrowser())
			{
				ShowPlotEditorTool();
			}
			else
			{
				ShowPlotForm();
			}
		}

		/// <summary>
		/// Refreshes only when the window shows an element other than the active one.
		/// </summary>
		private void ShowPlotForm()
		{
			CreatePlotForm();
			if (editPlot.Element != diagramTable.ActiveDiagram)
			{
				editPlot.RefreshDiagram();
			}
		}

		private void ShowPlotEditorTool()
		{
			CreatePlotEditorPane();
			if (editPlotEditor.Parent == null)
			{
				secondaryGrid.Children.Add(editPlotEditor);
			}
			if (secondarySplitter.Parent == null)
			{
				secondaryGrid.Children.Add(secondarySplitter);
			}
		}

		private void ClosePlotEditor()
		{
			if (OperatingSystem.IsBrowser())
			{
				ClosePlotEditorTool();
			}
			else
			{
				ClosePlotForm();
			}
		}

		private void ClosePlotForm()
		{
			if (editPlotForm != null)
			{
				contentHost.Remove(editPlotForm);
				contentHost.ActiveControl = null;
				editPlot.SetForm(null);
				editPlot = null;
				editPlotForm.Close();
				editPlotForm = null;
				SetPopupOpen(false);
			}
		}

		private void ClosePlotEditorTool()
		{
			if (editPlotEditor.Parent == secondaryGrid)
			{
				secondaryGrid.Children.Remove(editPlotEditor);
			}
			contentHost.Remove(editPlot);
			contentHost.ActiveControl = null;
			editPlot.SetForm(null);
			editPlot = null;
			editPlotEditor = null;
			SetPopupOpen(false);
		}

		/// <summary>
		/// False when no equation editor is open.
		/// </summary>
		private bool equationEditorFocused
		{
			get
			{
				return editEquation != null && editEquation.IsKeyboardFocusWithin;
			}
		}

		private bool plotFocused
		{
			get
			{
				return editPlot != null && editPlot.IsKeyboardFocusWithin;
			}
		}

		private bool subdomainFocused
		{
			get
			{
				return editSubdomain != null && editSubdomain.IsKeyboardFocusWithin;
			}
		}

		/// <summary>
		/// Runs whenever the equation window closes: removes it from ContentHost, unsubscribes
		/// itself and unlinks the editor if CloseEquationForm has not already done so.
		/// </summary>
		private void EquationForm_Closed(object sender, EventArgs e)
		{
			contentHost.Remove(editEquationForm);
			editEquationForm.Closed -= EquationForm_Closed;
			editEquationForm = null;
			if (editEquation != null)
			{
				editEquation.SetForm(null);
				editEquation = null;
			}
			SetPopupOpen(false);
		}

		private void SubdomainForm_Closed(object sender, EventArgs e)
		{
			contentHost.Remove(editSubdomainForm);
			editSubdomainForm.Closed -= SubdomainForm_Closed;
			editSubdomainForm = null;
			if (editSubdomain != null)
			{
				editSubdomain.SetForm(null);
				editSubdomain = null;
			}
			SetPopupOpen(false);
		}

		private void PlotForm_Closed(object sender, EventArgs e)
		{
			contentHost.Remove(editPlotForm);
			editPlotForm.Closed -= PlotForm_Closed;
			editPlotForm = null;
			if (editPlot != null)
			{
				editPlot.SetForm(null);
				editPlot = null;
			}
			SetPopupOpen(false);
		}

		#endregion Manipulate Interface for Editing Diagram Elements

		#region Event Handlers

		/// <summary>
		/// Clearing the active control re-enables the guarded shortcuts.
		/// </summary>
		private void projectPopup_Closed(object sender, EventArgs e)
		{
			contentHost.ActiveControl = null;
		}

		/// <summary>
		/// WindowClosingEventArgs is a CancelEventArgs, so a closing subscriber can set Cancel to
		/// keep the window open.
		/// </summary>
		private void ProjectForm_Closing(object sender, WindowClosingEventArgs e)
		{
			OnClosing(e);
		}

		private void ProjectForm_Closed(object sender, EventArgs e)
		{
			OnClosed(e);
		}

		private void ProjectForm_Activated(object sender, EventArgs e)
		{
			OnActivated(e);
		}

		private void ProjectForm_Deactivated(object sender, EventArgs e)
		{
			OnDeactivated(e);
		}

		#endregion Event Handlers

		#region Inner Classes

		/// <summary>
		/// Lets outside code open, close and query the editors by kind; the three flags are plain
		/// stored values.
		/// </summary>
		private class PageStateAdapter : PageStateBase
		{
			protected readonly ProjectForm owner;

			public PageStateAdapter(ProjectForm projectForm)
			{
				this.owner = projectForm;
			}

			public override bool IsModified { get; set; }

			public override bool IsActive { get; set; }

			public override bool IsVisible { get; set; }

			/// <summary>
			/// The pages are refreshed, and with them the editors that show their elements.
			/// </summary>
			public override void Refresh()
			{
				owner.MainDiagram.Update();
			}

			/// <summary>
			/// The edit in progress on the page is finished.
			/// </summary>
			public override void Commit()
			{
				owner.MainDiagram.CommitChanges();
			}

			public override bool HasEquationEditor()
			{
				// True for an open equation window or pane, since both set editEquation.
				return owner.editEquation != null;
			}

			public override void SetEquationEditorOpen(bool value)
			{
				if (value)
				{
					owner.ShowEquationEditor();
				}
				else
				{
					owner.CloseEquationEditor();
				}
			}

			public override bool HasSubdomainEditor()
			{
				// Checks the window field only, so an open subdomain pane in the browser reports
				// false.
				return owner.editSubdomainForm != null;
			}

			public override void SetSubdomainEditorOpen(bool value)
			{
				if (value)
				{
					owner.ShowSubdomainEditor();
				}
				else
				{
					owner.CloseSubdomainEditor();
				}
			}

			public override bool HasPlotEditor()
			{
				// Like HasEquationEditor, true for a plot window or pane.
				return owner.editPlot != null;
			}

			public override void SetPlotEditorOpen(bool value)
			{
				if (value)
				{
					owner.ShowPlotEditor();
				}
				else
				{
					owner.ClosePlotEditor();
				}
			}

			public override void ResetEditors()
			{
			}

			public override void ReleaseEditors()
			{
			}
		}

		/// <summary>
		/// Keeps its form; info and error messages are dropped.
		/// </summary>
		private class ProjectLogWriter : ProjectLogBase
		{
			private ProjectForm projectForm;

			public ProjectLogWriter(ProjectForm projectForm)
			{
				this.projectForm = projectForm;
			}

			protected override void WriteInfo(string message)
			{
			}

			protected override void WriteError(string message)
			{
			}
		}

		/// <summary>
		/// Enabled only when the editor can start and the page is not being edited.
		/// </summary>
		private class StartCommand : ICommand
		{
			private ProjectEditor editor;
			private ControlAdapter diagram;
			private EventHandler canExecuteChangedHandlers;

			public StartCommand(ProjectForm projectForm)
			{
				this.editor = projectForm.Simulation.Parent;
				this.diagram = projectForm.MainDiagram;
				// Either change re-raises CanExecuteChanged, so bound controls query CanExecute
				// again.
				editor.CanStartChanged += editor_CanStartChanged;
				diagram.EditingChanged += diagram_EditingChanged;
			}

			public event EventHandler CanExecuteChanged
			{
				add
				{
					// Handlers are kept in a field so the private change handlers can invoke them
					// directly.
					this.canExecuteChangedHandlers = (EventHandler)Delegate.Combine(this.canExecuteChangedHandlers, value);
				}
				remove
				{
					this.canExecuteChangedHandlers = (EventHandler)Delegate.Remove(this.canExecuteChangedHandlers, value);
				}
			}

			public bool CanExecute(object parameter)
			{
				return editor.CanStart && !diagram.IsEditing;
			}

			public void Execute(object parameter)
			{
				editor.Start();
			}

			private void editor_CanStartChanged(object sender, EventArgs e)
			{
				if (canExecuteChangedHandlers != null)
				{
					canExecuteChangedHandlers(this, e);
				}
			}

			private void diagram_EditingChanged(object sender, EventArgs e)
			{
				if (canExecuteChangedHandlers != null)
				{
					canExecuteChangedHandlers(this, e);
				}
			}
		}

		/// <summary>
		/// Enabled only when the editor can stop and the page is not processing.
		/// </summary>
		private class StopCommand : ICommand
		{
			private ProjectEditor editor;
			private ControlAdapter diagram;
			private EventHandler canExecuteChangedHandlers;

			public StopCommand(ProjectForm projectForm)
			{
				this.editor = projectForm.Simulation.Parent;
				this.diagram = projectForm.MainDiagram;
				editor.CanStopChanged += editor_CanStopChanged;
				diagram.ProcessingChanged += diagram_ProcessingChanged;
			}

			public event EventHandler CanExecuteChanged
			{
				add
				{
					this.canExecuteChangedHandlers = (EventHandler)Delegate.Combine(this.canExecuteChangedHandlers, value);
				}
				remove
				{
					this.canExecuteChangedHandlers = (EventHandler)Delegate.Remove(this.canExecuteChangedHandlers, value);
				}
			}

			public bool CanExecute(object parameter)
			{
				return editor.CanStop && !diagram.IsProcessing;
			}

			public void Execute(object parameter)
			{
				editor.Stop();
			}

			private void editor_CanStopChanged(object sender, EventArgs e)
			{
				if (canExecuteChangedHandlers != null)
				{
					canExecuteChangedHandlers(this, e);
				}
			}

			private void diagram_ProcessingChanged(object sender, EventArgs e)
			{
				if (canExecuteChangedHandlers != null)
				{
					canExecuteChangedHandlers(this, e);
				}
			}
		}

		/// <summary>
		/// Wraps another command and blocks it while ContentHost has an active control. Example:
		/// ShowPopup makes the popup host active, so Ctrl+C is disabled and copies nothing; once
		/// the popup closes the active control is null and copying works again.
		/// </summary>
		private class GuardedCommand : ICommand
		{
			private ProjectForm projectForm;
			private ControlCollection controls;
			private ICommand wrappedCommand;
			private EventHandler canExecuteChangedHandlers;

			public GuardedCommand(ProjectForm projectForm, ICommand command)
			{
				this.projectForm = projectForm;
				this.controls = projectForm.ContentHost;
				this.wrappedCommand = command;
				// Refreshed from the collection and changes of the wrapped command both re-raise
				// CanExecuteChanged, so bindings check the guard again.
				controls.Refreshed += controls_Refreshed;
				command.CanExecuteChanged += command_CanExecuteChanged;
			}

			public event EventHandler CanExecuteChanged
			{
				add
				{
					this.canExecuteChangedHandlers = (EventHandler)Delegate.Combine(this.canExecuteChangedHandlers, value);
				}
				remove
				{
					this.canExecuteChangedHandlers = (EventHandler)Delegate.Remove(this.canExecuteChangedHandlers, value);
				}
			}

			public bool CanExecute(object parameter)
			{
				return controls.ActiveControl == null && wrappedCommand.CanExecute(parameter);
			}

			public void Execute(object parameter)
			{
				// The guard is checked again here, so a caller that skips CanExecute still cannot
				// run the command while a control is active.
				if (controls.ActiveControl == null)
				{
					wrappedCommand.Execute(parameter);
				}
			}

			private void controls_Refreshed(object sender, EventArgs e)
			{
				if (canExecuteChangedHandlers != null)
				{
					canExecuteChangedHandlers(this, e);
				}
			}

			private void command_CanExecuteChanged(object sender, EventArgs e)
			{
				if (canExecuteChangedHandlers != null)
				{
					canExecuteChangedHandlers(this, e);
				}
			}
		}

		#endregion Inner Classes
	}
}
