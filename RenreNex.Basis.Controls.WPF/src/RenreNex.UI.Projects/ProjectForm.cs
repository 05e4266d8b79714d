/*
 * Connects a project window to its model document table, file and simulation menus, a popup, and
 * three kinds of editor (equation, subdomain, plot). AttachWindow subscribes to the window's
 * Closing, Closed, Activated and Deactivated events, which reach the protected On* raisers and
 * then the handler lists kept by the Add/Remove pairs, and it installs keyboard shortcuts. An
 * editor opens either as a docked tool in editorGrid or as a floating window owned by the project
 * window, and opening one kind first tries to close the others. Opening or closing an editor goes
 * through SetTextEditorActive, which notifies state-changed handlers only when the flag really
 * changes. While panelManager.ExclusiveElement is non-null, as it is once a popup is shown, every
 * GuardedCommand reports disabled and ignores Execute.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;

using RenreNex.UI.Documents;
using RenreNex.UI.Equations;
using RenreNex.UI.Graphs;
using RenreNex.UI.Domains;

using App.Tree;
using App.Layout;
using Arcs;
using SfmElements;
using Bindings;
using Factories;
using Model;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// Represents the standard form of the project window.
	/// </summary>
	public partial class ProjectForm : IDisposable
	{
		/// <summary>
		/// Loaded once by the static constructor, before any instance exists.
		/// </summary>
		private static readonly string projectNameText;
		private static readonly string modelPaneText;

		private const string fileHistoryName = "FileHistory";	// do not localize
		static ProjectForm()
		{
			// The manager looks up resources by the full name of ProjectForm in its own assembly;
			// GetString gives null for a key absent from a found resource set, so these fields may
			// be null.
			System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager(typeof(ProjectForm));
			projectNameText = resourceManager.GetString("projectNameText");
			modelPaneText = resourceManager.GetString("modelPaneText");
		}

		private IModelHost modelHost;
		private ProjectContent content;
		/// <summary>
		/// Supplies the clipboard, delete and select-all commands bound in SetWindowKeyBindings; it
		/// is suspended while the window is active, resumed on deactivation, and disposed first in
		/// Dispose.
		/// </summary>
		private DiagramTable modelDocuments;
		private DiagramTable selectedModelDocuments;
		private ProjectNavigation projectNavigation;
		private ProjectMenu projectMenu;
		private ProjectToolBar projectToolBar;
		private App.Tree.Container container;
		private ProjectFile projectFile;
		private ProjectSimulation projectSimulation;
		/// <summary>
		/// Exposed through EditorPanel; EditorStateBinding is the implementation that reads this
		/// form's editor fields.
		/// </summary>
		private EditorPanelBase editorPanel;
		private ProjectHelp projectHelp;
		/// <summary>
		/// Registry of open editors and forms; a non-null ExclusiveElement blocks all guarded
		/// shortcut commands, ShowPopup sets it to the popup host, and OnPopup or any editor close
		/// resets it to null.
		/// </summary>
		private ElementCollection panelManager;
		/// <summary>
		/// Changed only through SetTextEditorActive so that state-changed handlers are told of each
		/// real change.
		/// </summary>
		private bool isTextEditorActive;
		/// <summary>
		/// Each editor kind has a docked tool field and a floating form field, while its mini*
		/// field holds the inner editor of whichever of the two was created last, so the docked and
		/// floating variants share that one field.
		/// </summary>
		private EquationForm equationForm;
		private EquationEditorTool equationEditor;
		private EquationEditor miniEquationEditor;
		private SubdomainForm subdomainForm;
		private SubdomainEditorTool subdomainEditor;
		private SubdomainEditor miniSubdomainEditor;
		private PlotForm plotForm;
		private PlotEditorTool plotEditor;
		private PlotEditor miniPlotEditor;
		private ProjectPopup projectPopup;
		private Grid workspaceGrid;
		private Grid documentsGrid;
		private GridSplitter documentsSplitter;
		private Grid editorGrid;
		private GridSplitter editorSplitter;
		private Window window;
		/// <summary>
		/// Undo and redo commands for Ctrl+Z and Ctrl+Y; they must be non-null before AttachWindow,
		/// because wrapping them in GuardedCommand subscribes to their CanExecuteChanged.
		/// </summary>
		private ICommand prevCommand;
		private ICommand nextCommand;
		/// <summary>
		/// Multicast handler lists filled by the Add/Remove methods and raised by the matching
		/// protected On* methods.
		/// </summary>
		private EventHandler stateChanged;
		private CancelEventHandler closing;
		private EventHandler closed;
		private EventHandler activated;
		private EventHandler deactivated;
		/// <summary>
		/// Completion callback left pending by ShowPopupThen; BindCompletion runs it before a
		/// different one takes its place.
		/// </summary>
		private Action completeAction;

		/// <summary>
		/// Gets the command bound to Ctrl+Z.
		/// </summary>
		public ICommand PrimaryCommand()
		{
			return prevCommand;
		}

		/// <summary>
		/// Gets the command bound to Ctrl+Y.
		/// </summary>
		public ICommand SecondaryCommand()
		{
			return nextCommand;
		}

		/// <summary>
		/// Gets the object that represents the current model.
		/// </summary>
		public IModelHost Model
		{
			get { return modelHost; }
		}

		/// <summary>
		/// Gets the runtime of the project.
		/// </summary>
		public ProjectRuntime Runtime
		{
			get { return runtime; }
		}

		/// <summary>
		/// Gets the content of the project.
		/// </summary>
		public ProjectContent Content
		{
			get { return content; }
		}

		/// <summary>
		/// Gets the object that represents the documents of the model.
		/// </summary>
		public DiagramTable Diagram()
		{
			return modelDocuments;
		}

		/// <summary>
		/// Gets the object that represents the menu on the file tasks.
		/// </summary>
		public ProjectFile File()
		{
			return projectFile;
		}

		/// <summary>
		/// Gets the object that represents the menu on the simulation tasks.
		/// </summary>
		public ProjectSimulation Simulation()
		{
			return projectSimulation;
		}

		/// <summary>
		/// Gets the object that controls the editor panels.
		/// </summary>
		public EditorPanelBase EditorPanel
		{
			get { return editorPanel; }
		}

		/// <summary>
		/// Gets the object that represents the menu on the help tasks.
		/// </summary>
		public ProjectHelp Help()
		{
			return projectHelp;
		}

		/// <summary>
		/// Gets the collection of the opened panels.
		/// </summary>
		public ElementCollection PanelManager()
		{
			return panelManager;
		}

		/// <summary>
		/// Gets the object that represents the selected model documents.
		/// </summary>
		public DiagramTable SecondaryDiagram
		{
			get { return selectedModelDocuments; }
		}

		/// <summary>
		/// Gets the visual element that represents the project.
		/// </summary>
		public UIElement RootLayout
		{
			get { return workspaceGrid; }
		}
		
		/// <summary>
		/// Gets the object that represents the project popup element.
		/// </summary>
		public ProjectPopup Popup
		{
			get { return projectPopup; }
		}

		/// <summary>
		/// Gets the window that represents the standard form of the project window.
		/// </summary>
		public Window Window()
		{
			return window;
		}
		
		/// <summary>
		/// Sets the standard form of the project window.
		/// </summary>
		/// <param name="window">the standard form of the project window</param>
		public void AttachWindow(Window window)
		{
			// modelDocuments, projectFile and panelManager must already be assigned, because
			// SetWindowKeyBindings reads them; calling this twice subscribes the handlers and adds
			// the key bindings a second time.
			window.Closing += new CancelEventHandler(OnClosing);
			window.Closed += new EventHandler(OnClosed);
			window.Activated += new EventHandler(OnWindowActivated);
			window.Deactivated += new EventHandler(OnWindowDeactivated);
			// set the key bindings
			SetWindowKeyBindings(window);
			// Assigned last; the floating editor forms created later use it as their Owner.
			this.window = window;
		}

		/// <summary>
		/// Adds a handler invoked when the window of the text editor is activated or deactivated.
		/// </summary>
		public void AddStateChanged(EventHandler handler)
		{
			// Delegate combination, so adding the same handler twice makes it run twice, and each
			// removal takes out one occurrence.
			stateChanged += handler;
		}

		/// <summary>
		/// Removes a handler invoked when the window of the text editor is activated or deactivated.
		/// </summary>
		public void RemoveStateChanged(EventHandler handler)
		{
			stateChanged -= handler;
		}

		/// <summary>
		/// Gets a value indicating whether text editor is active.
		/// </summary>
		public bool IsActive
		{
			get { return isTextEditorActive; }
		}
		
		/// <summary>
		/// Notifies only on an actual change; for example, closing a form while the flag is already
		/// false raises nothing.
		/// </summary>
		private void SetTextEditorActive(bool value)
		{
			if (isTextEditorActive != value)
			{
				isTextEditorActive = value;
				OnStateChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises the state changed event.
		/// </summary>
		protected virtual void OnStateChanged(EventArgs e)
		{
			// The delegate is null when no handler has been added.
			if (stateChanged != null)
			{
				stateChanged(this, e);
			}
		}

		/// <summary>
		/// Adds a handler invoked when the project is closing.
		/// </summary>
		public void AddClosing(CancelEventHandler handler)
		{
			closing += handler;
		}

		/// <summary>
		/// Removes a handler invoked when the project is closing.
		/// </summary>
		public void RemoveClosing(CancelEventHandler handler)
		{
			closing -= handler;
		}

		/// <summary>
		/// Adds a handler invoked when the project is closed.
		/// </summary>
		public void AddClosed(EventHandler handler)
		{
			closed += handler;
		}

		/// <summary>
		/// Removes a handler invoked when the project is closed.
		/// </summary>
		public void RemoveClosed(EventHandler handler)
		{
			closed -= handler;
		}

		/// <summary>
		/// Adds a handler invoked when the project window is activated.
		/// </summary>
		public void AddActivated(EventHandler handler)
		{
			activated += handler;
		}

		/// <summary>
		/// Removes a handler invoked when the project window is activated.
		/// </summary>
		public void RemoveActivated(EventHandler handler)
		{
			activated -= handler;
		}

		/// <summary>
		/// Adds a handler invoked when the project window is deactivated.
		/// </summary>
		public void AddDeactivated(EventHandler handler)
		{
			deactivated += handler;
		}

		/// <summary>
		/// Removes a handler invoked when the project window is deactivated.
		/// </summary>
		public void RemoveDeactivated(EventHandler handler)
		{
			deactivated -= handler;
		}

		/// <summary>
		/// Raises the closing event.
		/// </summary>
		protected virtual void OnClosing(CancelEventArgs e)
		{
			if (closing != null)
			{
				closing(this, e);
			}
		}

		/// <summary>
		/// Raises the closed event.
		/// </summary>
		protected virtual void OnClosed(EventArgs e)
		{
			// The floating equation and plot forms are closed before handlers are notified; the
			// history editor is refreshed only after all closed handlers have run.
			CloseEquationForm();
			ClosePlotForm();
			if (closed != null)
			{
				closed(this, e);
			}
			runtime.GetHistory().GetEditor().Refresh();
		}

		/// <summary>
		/// Raises the activated event.
		/// </summary>
		protected virtual void OnActivated(EventArgs e)
		{
			if (activated != null)
			{
				activated(this, e);
			}
            // Commands are re-evaluated on activation before the table is suspended; OnDeactivated
            // resumes it.
            modelDocuments.RefreshCommands();
            modelDocuments.Suspend();
		}

		/// <summary>
		/// Raises the deactivated event.
		/// </summary>
		protected virtual void OnDeactivated(EventArgs e)
		{
			if (deactivated != null)
			{
				deactivated(this, e);
			}
            modelDocuments.Resume();
		}

		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		public void Dispose()
		{
			// content must implement IProjectSession, or the cast below throws
			// InvalidCastException and projectFile and runtime are not disposed.
			modelDocuments.Dispose();
			((IProjectSession)content).Dispose();
			projectFile.Dispose();
			runtime.Dispose();
		}		
		
		#region Key Binding

		/// <summary>
		/// Sets the key bindings for the specified window.
		/// </summary>
		private void SetWindowKeyBindings(Window window)
		{
			// Each shortcut is wrapped so that it is disabled while a popup or other exclusive
			// element is set; every wrapper subscribes to panelManager.ExclusiveChanged and to the
			// inner command's CanExecuteChanged.
			ICommand cutCommand = new GuardedCommand(this, modelDocuments.CutCommand);
			ICommand copyCommand = new GuardedCommand(this, modelDocuments.CopyCommand);
			ICommand pasteCommand = new GuardedCommand(this, modelDocuments.PasteCommand);
			ICommand deleteCommand = new GuardedCommand(this, modelDocuments.DeleteCommand);
			ICommand selectAllCommand = new GuardedCommand(this, modelDocuments.SelectAllCommand);
			// A command that is already a GuardedCommand is used as is, so the exclusive check is
			// not nested around itself.
			ICommand prevKeyCommand =
				this.prevCommand is GuardedCommand ?
					this.prevCommand : new GuardedCommand(this, this.prevCommand);
			ICommand nextKeyCommand =
				this.nextCommand is GuardedCommand ?
					this.nextCommand : new GuardedCommand(this, this.nextCommand);
			ICommand saveCommand = new GuardedCommand(this, projectFile.SaveCommand);
			ICommand openCommand = new GuardedCommand(this, projectFile.OpenCommand);
			// A KeyBinding asks CanExecute before Execute, so a wrapper that reports false turns
			// the key into a no-op.
			KeyBinding keyPrev = new KeyBinding(prevKeyCommand, Key.Z, ModifierKeys.Control);
			KeyBinding keyNext = new KeyBinding(nextKeyCommand, Key.Y, ModifierKeys.Control);
			KeyBinding keyCut = new KeyBinding(cutCommand, Key.X, ModifierKeys.Control);
			KeyBinding keyCopy = new KeyBinding(copyCommand, Key.C, ModifierKeys.Control);
			KeyBinding keyPaste = new KeyBinding(pasteCommand, Key.V, ModifierKeys.Control);
			// Bound with no modifier, so the plain Delete key deletes in the document table.
			KeyBinding keyDelete = new KeyBinding(deleteCommand, Key.Delete, ModifierKeys.None);
			KeyBinding keySelectAll = new KeyBinding(selectAllCommand, Key.A, ModifierKeys.Control);
			KeyBinding keySave = new KeyBinding(saveCommand, Key.S, ModifierKeys.Control);
			KeyBinding keyOpen = new KeyBinding(openCommand, Key.O, ModifierKeys.Control);
			// Window-level bindings apply only if no focused element inside the window handles the
			// key first as the event bubbles up.
			window.InputBindings.Add(keyPrev);
			window.InputBindings.Add(keyNext);
			window.InputBindings.Add(keyCut);
			window.InputBindings.Add(keyCopy);
			window.InputBindings.Add(keyPaste);
			window.InputBindings.Add(keyDelete);
			window.InputBindings.Add(keySelectAll);
			window.InputBindings.Add(keySave);
			window.InputBindings.Add(keyOpen);
		}

		#endregion
		
		#region Document Handling
		
		/// <summary>
		/// Returns a new, empty table with no further setup.
		/// </summary>
		private DiagramTable CreateDiagramTable()
		{
			DiagramTable table = new DiagramTable();
			return table;
		}

		/// <summary>
		/// Shows the popup element filled by the specified action.
		/// </summary>
		public void ShowPopup(Action<ProjectPopup> action)
		{
			// The popup is hidden first so that new content and a new placement take effect when
			// it is shown again; action must be non-null, and afterwards all guarded commands stay
			// disabled until ExclusiveElement is cleared.
			projectPopup.IsShown = false;
			action(projectPopup);
			projectPopup.ConfigurePlacement();
			projectPopup.IsShown = true;
			panelManager.ExclusiveElement = projectPopup.Host;
		}

		/// <summary>
		/// Shows the popup element filled by the specified action and invokes the completion later.
		/// </summary>
		public void ShowPopupThen(Action<ProjectPopup> action, Action complete)
		{
			// Binding first means any earlier pending completion runs before the new popup content
			// is built.
			BindCompletion(complete);
			projectPopup.IsShown = false;
			action(projectPopup);
			projectPopup.ConfigurePlacement();
			projectPopup.IsShown = true;
			panelManager.ExclusiveElement = projectPopup.Host;
		}

		// Adds a new completion function, invoking the previous.
		private void BindCompletion(Action complete)
		{
			// Passing the delegate that is already pending does nothing; null runs the pending
			// callback and leaves none, and when none is pending, null is a no-op.
			if (completeAction != complete)
			{
				// The field is cleared before each call so that a callback may bind another; for
				// example, with A pending and B bound, A runs and binds C, then the loop runs C,
				// and finally B is stored.
				while (completeAction != null)
				{
					Action a = completeAction;
					completeAction = null;
					a();
				}
				completeAction = complete;
			}
		}

		private void OnCloseSelectedDocument(object sender, System.EventArgs e)
		{
			// Runs any pending popup completion and leaves none behind.
			BindCompletion(null);
		}

		private void OnPopupRequested(object sender, ProjectPopupEventArgs e)
		{
			ShowPopup(e.ProjectAction);
		}

		private void OnDocumentChanging(object sender, EventArgs e)
		{
		}

		private void OnSelectedDocument(object sender, EventArgs e)
		{
			// Equation and EquationWrapper are tested before the display types, so an item
			// matching both goes to the equation editor; a wrapper whose GetEquation returns null
			// falls through to the open-form fallbacks.
			object current = modelDocuments.GetSelectedItem();
			Equation equation = null;
			IDisplayProvider provider = null;
			if (current is Equation)
			{
				equation = current as Equation;
			}
			else if (current is EquationWrapper)
			{
				equation = (current as EquationWrapper).GetEquation();
			}
			else if (current is IDisplayProvider)
			{
				provider = current as IDisplayProvider;
			}
			else if (current is IDisplayHost)
			{
				provider = (current as IDisplayHost).GetProvider();
			}
			// With no recognised selection, an open equation form is refreshed ahead of an open
			// plot form; if neither is open, nothing happens.
			if (equation != null)
			{
				EquationEditorOnSelectedDocument();
			}
			else if (provider != null)
			{
				PlotEditorOnSelectedDocument();
			}
			else if (equationForm != null)
			{
				EquationEditorOnSelectedDocument();
			}
			else if (plotForm != null)
			{
				PlotEditorOnSelectedDocument();
			}
		}

		private void OnSelectedDocumentChanged(object sender, EventArgs e)
		{
			// A selection change acts only when a floating equation or plot form is already open,
			// so plain selection never opens an editor.
			if (equationForm != null || plotForm != null)
			{
				OnSelectedDocument(sender, e);
			}
		}

		private EquationEditorTool NewEquationEditorTool()
		{
			// The flag is captured before other editors are closed, so the column width is set
			// only when no docked editor existed. ClosePlotEditor and CloseSubdomainEditor act
			// only on the floating form fields.
			bool isEditorActive = (equationEditor != null || plotEditor != null || subdomainEditor != null);
			// Close the other editors
			if (plotEditor != null) ClosePlotEditor();
			if (subdomainEditor != null) CloseSubdomainEditor();
			if (equationEditor == null)
			{
				equationEditor = new EquationEditorTool();
				equationEditor.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
				equationEditor.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
				miniEquationEditor = equationEditor.Editor;
				// Stopping and pausing the inner editor both go to OnCloseMiniEquationEditor.
				miniEquationEditor.SetModelDirty(true);
				miniEquationEditor.AddStopped(new EventHandler(OnCloseMiniEquationEditor));
				miniEquationEditor.AddPaused(new EventHandler(OnCloseMiniEquationEditor));
				// Placed in row 1, column 1 of editorGrid; CreateEquationEditor adds it to the
				// grid's children.
				Grid.SetRow(equationEditor, 1);
				Grid.SetColumn(equationEditor, 1);
				// reduce width of the document area if not this editor is active
				if (!isEditorActive)
				{
					// 450 device-independent pixels; when another docked editor was present, the
					// current width is kept.
					editorGrid.ColumnDefinitions[1].Width = new GridLength(450);
				}
				// bind to this project form
				miniEquationEditor.SetProject(this);
				// The docked variant registers its inner editor, whereas the floating variant
				// registers the form itself; each close path removes the same object it
				// registered.
				panelManager.AddElement(miniEquationEditor);
			}
			// Always true at this point, since equationEditor has just been ensured.
			SetTextEditorActive(equationEditor != null);
			return equationEditor;
		}

		private EquationForm NewEquationForm()
		{
			// Close the other editors
			if (plotForm != null) ClosePlotEditor();
			if (subdomainForm != null) CloseSubdomainEditor();
			if (equationForm == null)
			{
				// create window
				equationForm = new EquationForm();
				// An owned window stays in front of the project window and is minimized and closed
				// with it; AttachWindow must have run for Owner to be set.
				equationForm.Owner = window;
				// Ensures fields are cleared however the window closes, including from its title
				// bar.
				equationForm.Closed += new EventHandler(OnCloseEquationForm);
				equationForm.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				equationForm.SizeToContent = SizeToContent.WidthAndHeight;
				miniEquationEditor = equationForm.Editor;
				miniEquationEditor.SetModelDirty(true);
				miniEquationEditor.AddStopped(new EventHandler(OnCloseMiniEquationEditor));
				miniEquationEditor.AddPaused(new EventHandler(OnCloseMiniEquationEditor));
				// Modeless: Show returns at once and the form stays open alongside the project
				// window.
				equationForm.Show();
				// bind to this project form
				miniEquationEditor.SetProject(this);
				// An existing form is reused and brought to the front rather than duplicated.
				panelManager.AddElement(equationForm);
			}
			else
			{
				// activate the window
				equationForm.Activate();
			}
			SetTextEditorActive(equationForm != null);
			return equationForm;
		}

		private SubdomainEditorTool NewSubdomainEditorTool()
		{
			bool isEditorActive = (equationEditor != null || plotEditor != null || subdomainEditor != null);
			// Close the other editors
			if (equationEditor != null) CloseEquationEditor();
			if (plotEditor != null) ClosePlotEditor();
			if (subdomainEditor == null)
			{
				subdomainEditor = new SubdomainEditorTool();
				subdomainEditor.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
				subdomainEditor.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
				miniSubdomainEditor = subdomainEditor.GetEditor();
				// The subdomain editor closes on accept or cancel instead of stop or pause.
				miniSubdomainEditor.SetIsActive(true);
				miniSubdomainEditor.AddAcceptRequested(new EventHandler(OnCloseMiniSubdomainEditor));
				miniSubdomainEditor.AddCancelRequested(new EventHandler(OnCloseMiniSubdomainEditor));
				Grid.SetRow(subdomainEditor, 1);
				Grid.SetColumn(subdomainEditor, 1);
				// reduce width of the document area if not this editor is active
				if (!isEditorActive)
				{
					editorGrid.ColumnDefinitions[1].Width = new GridLength(450);
				}
				// bind to this project form
				miniSubdomainEditor.SetProject(this);
				panelManager.AddElement(miniSubdomainEditor);
			}
			SetTextEditorActive(subdomainEditor != null);
			return subdomainEditor;
		}

		private SubdomainForm NewSubdomainForm()
		{
			// Close the other editors
			if (equationForm != null) CloseEquationEditor();
			if (plotForm != null) ClosePlotEditor();
			if (subdomainForm == null)
			{
				// create window
				subdomainForm = new SubdomainForm();
				// Set up in the same way as the equation form: owned, centred, sized to content
				// and cleared on Closed.
				subdomainForm.Owner = window;
				subdomainForm.Closed += new EventHandler(OnCloseSubdomainForm);
				subdomainForm.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				subdomainForm.SizeToContent = SizeToContent.WidthAndHeight;
				miniSubdomainEditor = subdomainForm.Editor;
				miniSubdomainEditor.SetIsActive(true);
				miniSubdomainEditor.AddAcceptRequested(new EventHandler(OnCloseMiniSubdomainEditor));
				miniSubdomainEditor.AddCancelRequested(new EventHandler(OnCloseMiniSubdomainEditor));
				subdomainForm.Show();
				// bind to this project form
				miniSubdomainEditor.SetProject(this);
				panelManager.AddElement(subdomainForm);
			}
			else
			{
				// activate the window
				subdomainForm.Activate();
			}
			SetTextEditorActive(subdomainForm != null);
			return subdomainForm;
		}

		private PlotEditorTool NewPlotEditorTool()
		{
			// Same pattern as the equation tool; the width of 450 applies only when no docked
			// editor was open.
			bool isEditorActive = (equationEditor != null || plotEditor != null || subdomainEditor != null);
			// Close the other editors
			if (equationEditor != null) CloseEquationEditor();
			if (subdomainEditor != null) CloseSubdomainEditor();
			if (plotEditor == null)
			{
				plotEditor = new PlotEditorTool();
				plotEditor.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
				plotEditor.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
				miniPlotEditor = plotEditor.Editor;
				miniPlotEditor.SetModelDirty(true);
				miniPlotEditor.AddStopped(new EventHandler(OnCloseMiniPlotEditor));
				miniPlotEditor.AddPaused(new EventHandler(OnCloseMiniPlotEditor));
				Grid.SetRow(plotEditor, 1);
				Grid.SetColumn(plotEditor, 1);
				// reduce width of the document area if not this editor is active
				if (!isEditorActive)
				{
					editorGrid.ColumnDefinitions[1].Width = new GridLength(450);
				}
				// bind to this project form
				miniPlotEditor.SetProject(this);
				panelManager.AddElement(miniPlotEditor);
			}
			SetTextEditorActive(plotEditor != null);
			return plotEditor;
		}

		private PlotForm NewPlotForm()
		{
			// Close the other editors
			if (equationForm != null) CloseEquationEditor();
			if (subdomainForm != null) CloseSubdomainEditor();
			if (plotForm == null)
			{
				// create window
				plotForm = new PlotForm();
				// Set up like the other floating editors; a repeat call only activates the
				// existing plotForm.
				plotForm.Owner = window;
				plotForm.Closed += new EventHandler(OnClosePlotForm);
				plotForm.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				plotForm.SizeToContent = SizeToContent.WidthAndHeight;
				miniPlotEditor = plotForm.Editor;
				miniPlotEditor.SetModelDirty(true);
				miniPlotEditor.AddStopped(new EventHandler(OnCloseMiniPlotEditor));
				miniPlotEditor.AddPaused(new EventHandler(OnCloseMiniPlotEditor));
				plotForm.Show();
				// bind to this project form
				miniPlotEditor.SetProject(this);
				panelManager.AddElement(plotForm);
			}
			else
			{
				// activate the window
				plotForm.Activate();
			}
			SetTextEditorActive(plotForm != null);
			return plotForm;
		}

		private void OnCloseMiniEquationEditor(object sender, EventArgs e)
		{
			// Acts only when the floating form is open; a docked tool stays in place.
			if (equationForm != null) CloseEquationEditor();
		}

		private void OnCloseMiniSubdomainEditor(object sender, EventArgs e)
		{
			if (subdomainForm != null) CloseSubdomainEditor();
		}

		private void OnCloseMiniPlotEditor(object sender, EventArgs e)
		{
			// Tests miniPlotEditor rather than plotForm; ClosePlotEditor itself does nothing
			// unless plotForm is set.
			if (miniPlotEditor != null) ClosePlotEditor();
		}

		private void EquationEditorOnSelectedDocument()
		{
			ShowEquationEditor();
		}

		private void ShowEquationEditor()
		{
			NewEquationForm();
			// Runs after NewEquationForm, which has just assigned miniEquationEditor, so the call
			// reaches the current editor.
			miniEquationEditor.UpdateTabSelection();
		}

		private void CreateEquationEditor()
		{
			NewEquationEditorTool();
			// The Parent checks stop an element from being added twice, which WPF rejects; the one
			// shared splitter is added only on first use.
			if (equationEditor.Parent == null)
			{
				editorGrid.Children.Add(equationEditor);
			}
			miniEquationEditor.UpdateTabSelection();
			if (editorSplitter.Parent == null)
			{
				editorGrid.Children.Add(editorSplitter);
			}
		}

		private void CloseEquationEditor()
		{
			// Closes only the floating form; the docked tool has its own CloseEquationEditorTool.
			CloseEquationForm();
		}

		private void CloseEquationForm()
		{
			if (equationForm != null)
			{
				// ExclusiveElement is cleared so that guarded shortcuts work again once the editor
				// is gone.
				panelManager.RemoveElement(equationForm);
				panelManager.ExclusiveElement = null;
				miniEquationEditor.SetProject(null);
				miniEquationEditor = null;
				// Close raises Closed synchronously, so OnCloseEquationForm runs here while
				// equationForm is still set, removing and unsubscribing it and clearing the active
				// flag; the next two lines then find nothing left to change.
				equationForm.Close();
				equationForm = null;
				SetTextEditorActive(false);
			}
		}

		private void CloseEquationEditorTool()
		{
			// equationEditor must be non-null; the splitter and the column width are left as they
			// are.
			if (equationEditor.Parent == editorGrid)
			{
				editorGrid.Children.Remove(equationEditor);
			}
			// Removes the inner editor, matching what NewEquationEditorTool registered.
			panelManager.RemoveElement(miniEquationEditor);
			panelManager.ExclusiveElement = null;
			miniEquationEditor.SetProject(null);
			miniEquationEditor = null;
			equationEditor = null;
			SetTextEditorActive(false);
		}

		private void SubdomainEditorOnSelectedDocument()
		{
			ShowSubdomainEditor();
		}

		private void ShowSubdomainEditor()
		{
			NewSubdomainForm();
		}

		private void CreateSubdomainEditor()
		{
			NewSubdomainEditorTool();
			// The subdomain tool is added like the equation tool, but no tab selection is updated.
			if (subdomainEditor.Parent == null)
			{
				editorGrid.Children.Add(subdomainEditor);
			}
			if (editorSplitter.Parent == null)
			{
				editorGrid.Children.Add(editorSplitter);
			}
		}

		private void CloseSubdomainEditor()
		{
			CloseSubdomainForm();
		}

		private void CloseSubdomainForm()
		{
			if (subdomainForm != null)
			{
				panelManager.RemoveElement(subdomainForm);
				panelManager.ExclusiveElement = null;
				miniSubdomainEditor.SetProject(null);
				miniSubdomainEditor = null;
				subdomainForm.Close();
				subdomainForm = null;
				SetTextEditorActive(false);
			}
		}

		private void CloseSubdomainEditorTool()
		{
			if (subdomainEditor.Parent == editorGrid)
			{
				editorGrid.Children.Remove(subdomainEditor);
			}
			panelManager.RemoveElement(miniSubdomainEditor);
			panelManager.ExclusiveElement = null;
			miniSubdomainEditor.SetProject(null);
			miniSubdomainEditor = null;
			subdomainEditor = null;
			SetTextEditorActive(false);
		}

		private void PlotEditorOnSelectedDocument()
		{
			ShowPlotEditor();
		}

		private void ShowPlotEditor()
		{
			NewPlotForm();
		}

		private void CreatePlotEditor()
		{
			NewPlotEditorTool();
			if (plotEditor.Parent == null)
			{
				editorGrid.Children.Add(plotEditor);
			}
			if (editorSplitter.Parent == null)
			{
				editorGrid.Children.Add(editorSplitter);
			}
		}

		private void ClosePlotEditor()
		{
			ClosePlotForm();
		}

		private void ClosePlotForm()
		{
			if (plotForm != null)
			{
				panelManager.RemoveElement(plotForm);
				panelManager.ExclusiveElement = null;
				miniPlotEditor.SetProject(null);
				miniPlotEditor = null;
				plotForm.Close();
				plotForm = null;
				SetTextEditorActive(false);
			}
		}

		private void ClosePlotEditorTool()
		{
			// plotEditor must be non-null; it is removed from the grid only if editorGrid is its
			// parent.
			if (plotEditor.Parent == editorGrid)
			{
				editorGrid.Children.Remove(plotEditor);
			}
			panelManager.RemoveElement(miniPlotEditor);
			panelManager.ExclusiveElement = null;
			miniPlotEditor.SetProject(null);
			miniPlotEditor = null;
			plotEditor = null;
			SetTextEditorActive(false);
		}

		private bool IsEquationEditorMiniActive()
		{
			// True only while keyboard focus is inside the inner editor, not merely while it is
			// open.
			return miniEquationEditor != null && miniEquationEditor.IsKeyboardFocusWithin;
		}

		private bool IsPlotEditorMiniActive()
		{
			return miniPlotEditor != null && miniPlotEditor.IsKeyboardFocusWithin;
		}

		private bool IsSubdomainEditorMiniActive()
		{
			return miniSubdomainEditor != null && miniSubdomainEditor.IsKeyboardFocusWithin;
		}

		private void OnCloseEquationForm(object sender, EventArgs e)
		{
			// Runs on every close of the form, including one started by CloseEquationForm.
			panelManager.RemoveElement(equationForm);
			// A new delegate for the same target and method compares equal, so this removes the
			// original subscription.
			equationForm.Closed -= new EventHandler(OnCloseEquationForm);
			equationForm = null;
			// Already null when CloseEquationForm started the close, so the detach happens only
			// once.
			if (miniEquationEditor != null)
			{
				miniEquationEditor.SetProject(null);
				miniEquationEditor = null;
			}
			SetTextEditorActive(false);
		}

		private void OnCloseSubdomainForm(object sender, EventArgs e)
		{
			panelManager.RemoveElement(subdomainForm);
			subdomainForm.Closed -= new EventHandler(OnCloseSubdomainForm);
			subdomainForm = null;
			if (miniSubdomainEditor != null)
			{
				miniSubdomainEditor.SetProject(null);
				miniSubdomainEditor = null;
			}
			SetTextEditorActive(false);
		}

		private void OnClosePlotForm(object sender, EventArgs e)
		{
			panelManager.RemoveElement(plotForm);
			plotForm.Closed -= new EventHandler(OnClosePlotForm);
			plotForm = null;
			if (miniPlotEditor != null)
			{
				miniPlotEditor.SetProject(null);
				miniPlotEditor = null;
			}
			SetTextEditorActive(false);
		}

		#endregion

		// Clear a pending popup window.
		private void OnPopup(object sender, EventArgs w)
		{
			// Re-enables the guarded shortcuts, whose wrappers listen to ExclusiveChanged.
			panelManager.ExclusiveElement = null;
		}

		private void OnClosing(object sender, CancelEventArgs w)
		{
			// These private overloads match the window event signatures and pass the event
			// arguments to the protected virtual raisers, so a cancel set by a closing handler
			// reaches the window.
			this.OnClosing(w);
		}

		private void OnClosed(object sender, EventArgs w)
		{
			this.OnClosed(w);
		}

		private void OnWindowActivated(object sender, EventArgs w)
		{
			this.OnActivated(w);
		}

		private void OnWindowDeactivated(object sender, EventArgs w)
		{
			this.OnDeactivated(w);
		}

		/// <summary>
		/// Reports editor state from the owner's private fields: equation and plot count as open
		/// whenever their mini editor field is set (docked or floating), subdomain only while its
		/// form exists. Opening always uses the floating form; Reset and Release do nothing.
		/// </summary>
		private class EditorStateBinding : EditorPanelBase
		{
			protected readonly ProjectForm owner;

			public EditorStateBinding(ProjectForm owner)
			{
				this.owner = owner;
			}

			public override bool IsEquationEditorOpen()
			{
				// Set by both the docked tool and the floating form, so either one counts as open.
				return owner.miniEquationEditor != null;
			}

			public override void SetEquationEditorOpen(bool value)
			{
				if (value)
				{
					owner.EquationEditorOnSelectedDocument();
					return;
				}
				owner.CloseEquationEditor();
			}

			public override bool IsSubdomainEditorOpen()
			{
				return owner.subdomainForm != null;
			}

			public override void SetSubdomainEditorOpen(bool value)
			{
				if (value)
				{
					owner.SubdomainEditorOnSelectedDocument();
					return;
				}
				owner.CloseSubdomainEditor();
			}

			public override bool IsPlotEditorOpen()
			{
				return owner.miniPlotEditor != null;
			}

			public override void SetPlotEditorOpen(bool value)
			{
				if (value)
				{
					owner.PlotEditorOnSelectedDocument();
					return;
				}
				owner.ClosePlotEditor();
			}

			/// <summary>
			/// Nothing to reset or release, because all editor state lives in the owner's fields.
			/// </summary>
			public override void Reset()
			{
			}

			public override void Release()
			{
			}
		}

		private class ProjectTextBinding : ProjectContent
		{
			/// <summary>
			/// Stored but not read; name and description changes are ignored.
			/// </summary>
			private ProjectForm owner;

			public ProjectTextBinding(ProjectForm owner)
			{
				this.owner = owner;
			}

			protected override void OnNameChanged(string value)
			{
			}

			protected override void OnDescriptionChanged(string value)
			{
			}
		}

		/// <summary>
		/// Enabled only when the session can start and the diagram is not being edited; a change in
		/// either source raises CanExecuteChanged so that bound controls re-query.
		/// </summary>
		private class StartSimulationCommand : ICommand
		{
			private IProjectSession session;
			private DiagramCommandSet commands;

			public event EventHandler CanExecuteChanged;

			public StartSimulationCommand(ProjectForm form)
			{
				// Content is cast to IProjectSession to reach GetSimulation, and the result is
				// cast again; either cast throws if the object does not implement the interface.
				session = (IProjectSession)((IProjectSession)form.Content).GetSimulation();
				commands = form.Diagram();
				session.AddCanStartChanged(new EventHandler(OnSessionChanged));
				commands.AddEditingChanged(new EventHandler(OnCommandsChanged));
			}

			public bool CanExecute(object parameter)
			{
				// CanExecute is false when either condition fails; for example, a session able to
				// start still cannot while a diagram edit is in progress.
				return session.CanStart() && !commands.IsEditing();
			}

			public void Execute(object parameter)
			{
				session.Start();
			}

			private void OnSessionChanged(object sender, EventArgs e)
			{
				if (CanExecuteChanged != null)
				{
					CanExecuteChanged(this, e);
				}
			}

			private void OnCommandsChanged(object sender, EventArgs e)
			{
				if (CanExecuteChanged != null)
				{
					CanExecuteChanged(this, e);
				}
			}
		}

		private class StopSimulationCommand : ICommand
		{
			private IProjectSession session;
			private DiagramCommandSet commands;

			public event EventHandler CanExecuteChanged;

			public StopSimulationCommand(ProjectForm form)
			{
				session = (IProjectSession)((IProjectSession)form.Content).GetSimulation();
				commands = form.Diagram();
				// Mirrors the start command but listens for stop availability and diagram
				// modification instead.
				session.AddCanStopChanged(new EventHandler(OnSessionChanged));
				commands.AddModifyingChanged(new EventHandler(OnCommandsChanged));
			}

			public bool CanExecute(object parameter)
			{
				// True only when the session can stop and the diagram is not being modified.
				return session.CanStop() && !commands.IsModifying();
			}

			public void Execute(object parameter)
			{
				session.Stop();
			}

			private void OnSessionChanged(object sender, EventArgs e)
			{
				if (CanExecuteChanged != null)
				{
					CanExecuteChanged(this, e);
				}
			}

			private void OnCommandsChanged(object sender, EventArgs e)
			{
				if (CanExecuteChanged != null)
				{
					CanExecuteChanged(this, e);
				}
			}
		}

		/// <summary>
		/// Wraps a command so that it is disabled and inert while panelManager has an exclusive
		/// element, and forwards both its own and the wrapped command's change notifications.
		/// </summary>
		private class GuardedCommand : ICommand
		{
			private ProjectForm form;
			private ElementCollection elements;
			private ICommand command;

			public event EventHandler CanExecuteChanged;

			public GuardedCommand(ProjectForm form, ICommand command)
			{
				this.form = form;
				// panelManager must already be assigned; otherwise subscribing to ExclusiveChanged
				// throws NullReferenceException.
				elements = form.PanelManager();
				this.command = command;
				elements.ExclusiveChanged += new EventHandler(OnExclusiveChanged);
				command.CanExecuteChanged += new EventHandler(OnCommandChanged);
			}

			public bool CanExecute(object parameter)
			{
				// For example, once ShowPopup sets ExclusiveElement to the popup host, Ctrl+C
				// reports false even if copying is otherwise possible.
				return elements.ExclusiveElement == null && command.CanExecute(parameter);
			}

			public void Execute(object parameter)
			{
				// Checked again because a caller may call Execute without asking CanExecute first.
				if (elements.ExclusiveElement == null)
				{
					command.Execute(parameter);
				}
			}

			/// <summary>
			/// Raised when the exclusive element changes, so that key bindings and controls
			/// re-query CanExecute.
			/// </summary>
			private void OnExclusiveChanged(object sender, EventArgs e)
			{
				if (CanExecuteChanged != null)
				{
					CanExecuteChanged(this, e);
				}
			}

			private void OnCommandChanged(object sender, EventArgs e)
			{
				if (CanExecuteChanged != null)
				{
					CanExecuteChanged(this, e);
				}
			}
		}
	}
}
