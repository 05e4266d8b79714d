/*
 * Builds an Avalonia menu bar for a project window and keeps its items in step with whichever
 * ProjectForm is attached. The constructor creates six top-level menus and stores each item in a
 * field. SetOwnerForm then swaps forms by detaching the old one: this clears the edit commands,
 * unsubscribes from the form's parts and nulls them. It then attaches the new one, which takes the
 * parts from the form, subscribes to their change events, binds the edit commands and recomputes
 * item states. After that, part events call small Update methods that each recompute one item's
 * IsEnabled, while click handlers forward to the matching part and do nothing when no form is
 * attached. The File and Window menus also recheck some items each time they open.
 */
namespace RenreNex.UI.Projects
{
	/// <summary>
	/// Represents the menu displayed when the project is opened.
	/// </summary>
	public partial class ProjectMenu
	{
		/// <summary>
		/// The attached form; null until SetOwnerForm receives a non-null value. All the part
		/// fields below are read from it.
		/// </summary>
		private ProjectForm form;

		/// <summary>
		/// Raised at the end of OnDetached, after the old form's parts are released, and also when
		/// no form was attached.
		/// </summary>
		private global::System.EventHandler detached;

		/// <summary>
		/// Raised at the end of OnAttached, after item states are recomputed, including when the
		/// new form is null.
		/// </summary>
		private global::System.EventHandler attached;

		/// <summary>
		/// The part fields are set together from the form in OnAttached and reset to null together
		/// in OnDetached, so they are null while no form is attached. The Update methods and click
		/// handlers test these fields rather than form. Here editor is read from form.Simulation
		/// and exportOptions from form.Model.
		/// </summary>
		private global::Modifications.ProjectEditor editor;

		private global::App.Selection.ControlAdapter adapter;

		private ProjectFile file;

		private ProjectHelp help;

		private global::App.PageStateBase pageState;

		private ProjectSimulation simulation;

		private global::App.ExportOptions exportOptions;

		private global::App.ControlCollection controls;

		/// <summary>
		/// Item references are kept so the Update methods, SetCommands and OnControlsRefreshed can
		/// change items after the menu is built. The Create methods in the constructor assign them,
		/// so no Update method may run before construction ends.
		/// </summary>
		private Avalonia.Controls.MenuItem fileMenuItem;
		private Avalonia.Controls.MenuItem editMenuItem;
		private Avalonia.Controls.MenuItem viewMenuItem;
		private Avalonia.Controls.MenuItem simulationMenuItem;
		private Avalonia.Controls.MenuItem windowMenuItem;
		private Avalonia.Controls.MenuItem helpMenuItem;
		private Avalonia.Controls.MenuItem newMenuItem;
		private Avalonia.Controls.MenuItem newModelMenuItem;
		private Avalonia.Controls.MenuItem newDiagramMenuItem;
		private Avalonia.Controls.MenuItem openMenuItem;
		private Avalonia.Controls.MenuItem saveAllMenuItem;
		private Avalonia.Controls.MenuItem saveAsMenuItem;
		private Avalonia.Controls.MenuItem exportMenuItem;
		private Avalonia.Controls.MenuItem undoMenuItem;
		private Avalonia.Controls.MenuItem redoMenuItem;
		private Avalonia.Controls.MenuItem cutMenuItem;
		private Avalonia.Controls.MenuItem copyMenuItem;
		private Avalonia.Controls.MenuItem pasteMenuItem;
		private Avalonia.Controls.MenuItem deleteMenuItem;
		private Avalonia.Controls.MenuItem selectAllMenuItem;
		private Avalonia.Controls.MenuItem zoomOutMenuItem;
		private Avalonia.Controls.MenuItem zoomInMenuItem;
		private Avalonia.Controls.MenuItem equationEditorMenuItem;
		private Avalonia.Controls.MenuItem plotEditorMenuItem;
		private Avalonia.Controls.MenuItem subdomainEditorMenuItem;
		private Avalonia.Controls.MenuItem topicMenuItem;
		private Avalonia.Controls.MenuItem feedbackMenuItem;
		private Avalonia.Controls.MenuItem registerMenuItem;
		private Avalonia.Controls.MenuItem aboutMenuItem;
		private Avalonia.Controls.MenuItem startMenuItem;
		private Avalonia.Controls.MenuItem stopMenuItem;
		private Avalonia.Controls.MenuItem generateMenuItem;
		private Avalonia.Controls.MenuItem describeMenuItem;
		private Avalonia.Controls.MenuItem parameterMenuItem;
		/// <summary>
		/// A wrapper whose GetMenuItem returns the Avalonia item placed in the Simulation menu; it
		/// receives the current form through SetForm.
		/// </summary>
		private global::RenreNex.UI.Domains.SubdomainMenuItem subdomainSpecsMenuItem;
		private Avalonia.Controls.MenuItem exportApplicationMenuItem;

		/// <summary>
		/// The single menu bar returned by GetMainMenu. It keeps the same items for the object's
		/// whole life; only their state and commands change.
		/// </summary>
		private Avalonia.Controls.Menu menu
			= new Avalonia.Controls.Menu();

		/// <summary>
		/// The array order is the left-to-right order of the menu bar. No item state is computed
		/// here, so items keep Avalonia's default enabled state until SetOwnerForm is first called
		/// with a non-null form.
		/// </summary>
		public ProjectMenu()
		{
			var items
				= new global::Avalonia.Controls.Control[]{
					CreateFileMenu(),
					CreateEditMenu(),
					CreateViewMenu(),
					CreateSimulationMenu(),
					CreateWindowMenu(),
					CreateHelpMenu()
				};

			foreach (var item in items)
			{
				menu.Items.Add(item);
			}
		}

		public Avalonia.Controls.Menu GetMainMenu()
		{
			return menu;
		}

		public ProjectForm GetOwnerForm()
		{
			return form;
		}

		/// <summary>
		/// Does nothing when value is the form already attached, so no events are raised in that
		/// case. Otherwise the old form is detached while the field still holds it, since
		/// OnDetached reads the old parts, and attaching runs only once the field holds the new
		/// one. Example: switching from a form to null detaches it, disables the items that depend
		/// on parts, and raises Detached and then Attached.
		/// </summary>
		public void SetOwnerForm(ProjectForm value)
		{
			if (!object.ReferenceEquals(form, value))
			{
				OnDetached(global::System.EventArgs.Empty);

				form
					= value;

				OnAttached(global::System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Uses ordinary delegate combining: adding the same handler twice makes it run twice, and
		/// removing a handler that was never added does nothing.
		/// </summary>
		public void AddDetachedHandler(global::System.EventHandler handler)
		{
			detached += handler;
		}

		public void RemoveDetachedHandler(global::System.EventHandler handler)
		{
			detached -= handler;
		}

		public void AddAttachedHandler(global::System.EventHandler handler)
		{
			attached += handler;
		}

		public void RemoveAttachedHandler(global::System.EventHandler handler)
		{
			attached -= handler;
		}

		/// <summary>
		/// Releases the parts of the current project form before it is replaced.
		/// </summary>
		protected virtual void OnDetached(global::System.EventArgs e)
		{
			// Commands are cleared first so the edit items stop pointing at the old form's
			// commands. Then each subscription made in OnAttached is removed from the same part,
			// so the old parts no longer call into this menu. Any handler added in OnAttached
			// needs a matching removal here.
			if (form != null)
			{
				ClearCommands();

				editor
					.RemoveChanged(OnEditorChanged);

				adapter
					.RemoveExportableChanged(OnExportableChanged);

				adapter
					.RemoveSelectionChanged(OnSelectionChanged);

				adapter
					.RemoveZoomOutChanged(OnZoomOutChanged);

				adapter
					.RemoveZoomInChanged(OnZoomInChanged);

				simulation
					.UnsubscribeResetAllowedChanged(OnResetAllowedChanged);

				simulation
					.UnsubscribeRunningChanged(OnRunningChanged);

				simulation
					.UnsubscribeStopAllowedChanged(OnStopAllowedChanged);

				simulation
					.UnsubscribeCompleteChanged(OnCompleteChanged);

				exportOptions
					.RemoveRegistrationChanged(OnRegistrationChanged);

				controls.Refreshed
					-= OnControlsRefreshed;

				// With the parts nulled, every Update method and click handler treats the menu as
				// having no form until OnAttached runs.
				editor = null;

				adapter = null;

				file = null;

				help = null;

				pageState = null;

				simulation = null;

				exportOptions = null;

				controls = null;
			}

			// Raised even when no form was attached, so listeners see one Detached for each actual
			// form change.
			if (detached != null)
			{
				detached(this, e);
			}
		}

		/// <summary>
		/// Takes the parts of the new project form and updates the menu.
		/// </summary>
		protected virtual void OnAttached(global::System.EventArgs e)
		{
			// Parts are taken before the subscriptions and SetCommands because both read these
			// fields. The form is expected to supply every part, since the calls below dereference
			// each one.
			if (form != null)
			{
				editor
					= form.Simulation;

				adapter
					= form.MainDiagram;

				file
					= form.FileManager;

				help
					= form.HelpPanel;

				pageState
					= form.PageState;

				simulation
					= form.SimulationPanel;

				exportOptions
					= form.Model;

				controls
					= form.ContentHost;

				editor
					.AddChanged(OnEditorChanged);

				adapter
					.AddExportableChanged(OnExportableChanged);

				adapter
					.AddSelectionChanged(OnSelectionChanged);

				adapter
					.AddZoomOutChanged(OnZoomOutChanged);

				adapter
					.AddZoomInChanged(OnZoomInChanged);

				simulation
					.SubscribeResetAllowedChanged(OnResetAllowedChanged);

				simulation
					.SubscribeRunningChanged(OnRunningChanged);

				simulation
					.SubscribeStopAllowedChanged(OnStopAllowedChanged);

				simulation
					.SubscribeCompleteChanged(OnCompleteChanged);

				exportOptions
					.AddRegistrationChanged(OnRegistrationChanged);

				controls.Refreshed
					+= OnControlsRefreshed;

				SetCommands();
			}

			// These updates run whether or not a form is attached. With no form every part is
			// null, so Open, Save All, Save As, Export, both zoom items, Start, Stop, Export
			// Application, the Window items and Register all end up disabled.
			UpdateFileMenu(this, e);

			UpdateViewMenu(this, e);

			UpdateSimulationMenu(this, e);

			UpdateWindowMenu(this, e);

			UpdateHelpMenu(this, e);

			if (attached != null)
			{
				attached(this, e);
			}
		}

		/// <summary>
		/// The edit items have no Click handlers and act only through these commands. Undo and redo
		/// come from the form; the rest come from the main diagram adapter.
		/// </summary>
		private void SetCommands()
		{
			undoMenuItem.Command
				= form.FirstCommand;

			redoMenuItem.Command
				= form.SecondCommand;

			cutMenuItem.Command
				= adapter.CutCommand;

			copyMenuItem.Command
				= adapter.CopyCommand;

			pasteMenuItem.Command
				= adapter.PasteCommand;

			deleteMenuItem.Command
				= adapter.DeleteCommand;

			selectAllMenuItem.Command
				= adapter.SelectAllCommand;
		}

		/// <summary>
		/// Called before the parts are released, so no edit item keeps a command that belongs to a
		/// form being detached.
		/// </summary>
		private void ClearCommands()
		{
			undoMenuItem.Command
				= null;

			redoMenuItem.Command
				= null;

			cutMenuItem.Command
				= null;

			copyMenuItem.Command
				= null;

			pasteMenuItem.Command
				= null;

			deleteMenuItem.Command
				= null;

			selectAllMenuItem.Command
				= null;
		}

		/// <summary>
		/// Builds the File menu and its New submenu, storing each item in its field. Click handlers
		/// are wired once here and stay for the menu's life; each reads the current part only at
		/// click time.
		/// </summary>
		private Avalonia.Controls.MenuItem CreateFileMenu()
		{
			newModelMenuItem
				= new Avalonia.Controls.MenuItem();

			newModelMenuItem.Header
				= newModelText;

			newModelMenuItem.Click
				+= NewModel_Click;

			newDiagramMenuItem
				= new Avalonia.Controls.MenuItem();

			newDiagramMenuItem.Header
				= newDiagramText;

			newDiagramMenuItem.Click
				+= NewDiagram_Click;

			newMenuItem
				= new Avalonia.Controls.MenuItem();

			newMenuItem.Header
				= newText;

			var newItems
				= new global::Avalonia.Controls.Control[]{
					newModelMenuItem,
					new global::Avalonia.Controls.Separator(),
					newDiagramMenuItem,
				};

			foreach (var item in newItems)
			{
				newMenuItem.Items.Add(item);
			}

			openMenuItem
				= new Avalonia.Controls.MenuItem();

			openMenuItem.Header
				= openText;

			openMenuItem.Click
				+= Open_Click;

			saveAllMenuItem
				= new Avalonia.Controls.MenuItem();

			saveAllMenuItem.Header
				= saveAllText;

			saveAllMenuItem.Click
				+= SaveAll_Click;

			saveAsMenuItem
				= new Avalonia.Controls.MenuItem();

			saveAsMenuItem.Header
				= saveAsText;

			saveAsMenuItem.Click
				+= SaveAs_Click;

			exportMenuItem
				= new Avalonia.Controls.MenuItem();

			exportMenuItem.Header
				= exportText;

			exportMenuItem.Click
				+= Export_Click;

			fileMenuItem
				= new Avalonia.Controls.MenuItem();

			fileMenuItem.Header
				= fileText;

			// The export header is recomputed each time the File menu opens, because the title
			// comes from the adapter and no change event for it is subscribed.
			fileMenuItem.SubmenuOpened
				+= FileMenu_SubmenuOpened;

			var items
				= new global::Avalonia.Controls.Control[]{
					newMenuItem,
					openMenuItem,
					new global::Avalonia.Controls.Separator(),
					saveAllMenuItem,
					saveAsMenuItem,
					exportMenuItem,
				};

			foreach (var item in items)
			{
				fileMenuItem.Items.Add(item);
			}

			return fileMenuItem;
		}

		/// <summary>
		/// Items are created without handlers; SetCommands supplies their behavior when a form
		/// attaches.
		/// </summary>
		private Avalonia.Controls.MenuItem CreateEditMenu()
		{
			undoMenuItem
				= new Avalonia.Controls.MenuItem();

			undoMenuItem.Header
				= undoText;

			redoMenuItem
				= new Avalonia.Controls.MenuItem();

			redoMenuItem.Header
				= redoText;

			cutMenuItem
				= new Avalonia.Controls.MenuItem();

			cutMenuItem.Header
				= cutText;

			copyMenuItem
				= new Avalonia.Controls.MenuItem();

			copyMenuItem.Header
				= copyText;

			pasteMenuItem
				= new Avalonia.Controls.MenuItem();

			pasteMenuItem.Header
				= pasteText;

			deleteMenuItem
				= new Avalonia.Controls.MenuItem();

			deleteMenuItem.Header
				= deleteText;

			selectAllMenuItem
				= new Avalonia.Controls.MenuItem();

			selectAllMenuItem.Header
				= selectAllText;

			editMenuItem
				= new Avalonia.Controls.MenuItem();

			editMenuItem.Header
				= editText;

			var items
				= new global::Avalonia.Controls.Control[]{
					undoMenuItem,
					redoMenuItem,
					new global::Avalonia.Controls.Separator(),
					cutMenuItem,
					copyMenuItem,
					pasteMenuItem,
					deleteMenuItem,
					new global::Avalonia.Controls.Separator(),
					selectAllMenuItem,
				};

			foreach (var item in items)
			{
				editMenuItem.Items.Add(item);
			}

			return editMenuItem;
		}

		private Avalonia.Controls.MenuItem CreateViewMenu()
		{
			zoomOutMenuItem
				= new Avalonia.Controls.MenuItem();

			zoomOutMenuItem.Header
				= zoomOutText;

			zoomOutMenuItem.Click
				+= ZoomOut_Click;

			zoomInMenuItem
				= new Avalonia.Controls.MenuItem();

			zoomInMenuItem.Header
				= zoomInText;

			zoomInMenuItem.Click
				+= ZoomIn_Click;

			viewMenuItem
				= new Avalonia.Controls.MenuItem();

			viewMenuItem.Header
				= viewText;

			var items
				= new global::Avalonia.Controls.Control[]{
					zoomOutMenuItem,
					zoomInMenuItem,
				};

			foreach (var item in items)
			{
				viewMenuItem.Items.Add(item);
			}

			return viewMenuItem;
		}

		private Avalonia.Controls.MenuItem CreateSimulationMenu()
		{
			parameterMenuItem
				= new Avalonia.Controls.MenuItem();

			parameterMenuItem.Header
				= parameterText;

			parameterMenuItem.Click
				+= Parameter_Click;

			generateMenuItem
				= new Avalonia.Controls.MenuItem();

			generateMenuItem.Header
				= generateText;

			generateMenuItem.Click
				+= Generate_Click;

			describeMenuItem
				= new Avalonia.Controls.MenuItem();

			describeMenuItem.Header
				= describeText;

			describeMenuItem.Click
				+= Describe_Click;

			startMenuItem
				= new Avalonia.Controls.MenuItem();

			startMenuItem.Header
				= startText;

			startMenuItem.Click
				+= Start_Click;

			stopMenuItem
				= new Avalonia.Controls.MenuItem();

			stopMenuItem.Header
				= stopText;

			stopMenuItem.Click
				+= Stop_Click;

			exportApplicationMenuItem
				= new Avalonia.Controls.MenuItem();

			exportApplicationMenuItem.Header
				= exportApplicationText;

			exportApplicationMenuItem.Click
				+= ExportApplication_Click;

			// The subdomain specs entry is the wrapper's inner item, so its header is set through
			// GetMenuItem, and that same inner item is added below.
			subdomainSpecsMenuItem
				= new global::RenreNex.UI.Domains.SubdomainMenuItem();

			subdomainSpecsMenuItem.GetMenuItem().Header
				= subdomainSpecsText;

			simulationMenuItem
				= new Avalonia.Controls.MenuItem();

			simulationMenuItem.Header
				= simulationText;

			var items
				= new global::Avalonia.Controls.Control[]{
					subdomainSpecsMenuItem.GetMenuItem(),
					parameterMenuItem,
					new global::Avalonia.Controls.Separator(),
					startMenuItem,
					stopMenuItem,
					new global::Avalonia.Controls.Separator(),
					exportApplicationMenuItem,
				};

			foreach (var item in items)
			{
				simulationMenuItem.Items.Add(item);
			}

			return simulationMenuItem;
		}

		private Avalonia.Controls.MenuItem CreateWindowMenu()
		{
			equationEditorMenuItem
				= new Avalonia.Controls.MenuItem();

			equationEditorMenuItem.Header
				= equationEditorText;

			equationEditorMenuItem.Click
				+= EquationEditor_Click;

			plotEditorMenuItem
				= new Avalonia.Controls.MenuItem();

			plotEditorMenuItem.Header
				= plotEditorText;

			plotEditorMenuItem.Click
				+= PlotEditor_Click;

			subdomainEditorMenuItem
				= new Avalonia.Controls.MenuItem();

			subdomainEditorMenuItem.Header
				= subdomainEditorText;

			subdomainEditorMenuItem.Click
				+= SubdomainEditor_Click;

			windowMenuItem
				= new Avalonia.Controls.MenuItem();

			windowMenuItem.Header
				= windowText;

			// Opening the Window menu recomputes the editor items, because pageState has no change
			// subscription and its shown flags may have changed since the last update.
			windowMenuItem.SubmenuOpened
				+= WindowMenu_SubmenuOpened;

			var items
				= new global::Avalonia.Controls.Control[]{
					equationEditorMenuItem,
					plotEditorMenuItem,
				};

			foreach (var item in items)
			{
				windowMenuItem.Items.Add(item);
			}

			return windowMenuItem;
		}

		private Avalonia.Controls.MenuItem CreateHelpMenu()
		{
			topicMenuItem
				= new Avalonia.Controls.MenuItem();

			topicMenuItem.Header
				= topicText;

			topicMenuItem.Click
				+= Topic_Click;

			feedbackMenuItem
				= new Avalonia.Controls.MenuItem();

			feedbackMenuItem.Header
				= feedbackText;

			feedbackMenuItem.Click
				+= Feedback_Click;

			registerMenuItem
				= new Avalonia.Controls.MenuItem();

			registerMenuItem.Header
				= registerText;

			registerMenuItem.Click
				+= Register_Click;

			aboutMenuItem
				= new Avalonia.Controls.MenuItem();

			aboutMenuItem.Header
				= aboutText;

			aboutMenuItem.Click
				+= About_Click;

			helpMenuItem
				= new Avalonia.Controls.MenuItem();

			helpMenuItem.Header
				= helpText;

			global::Avalonia.Controls.Control[] items;

			// The check runs once, when the menu is built. In a browser the Help menu holds only
			// About; elsewhere it also holds topics, feedback and registration, separated into
			// groups.
			if (global::System.OperatingSystem.IsBrowser())
			{
				items
					= new global::Avalonia.Controls.Control[]{
						aboutMenuItem,
					};
			}
			else
			{
				items
					= new global::Avalonia.Controls.Control[]{
						topicMenuItem,
						new global::Avalonia.Controls.Separator(),
						feedbackMenuItem,
						registerMenuItem,
						new global::Avalonia.Controls.Separator(),
						aboutMenuItem,
					};
			}

			foreach (var item in items)
			{
				helpMenuItem.Items.Add(item);
			}

			return helpMenuItem;
		}

		/// <summary>
		/// Each change handler below maps one part event to the Update method for the items that
		/// depend on it, so those items follow the part without polling.
		/// </summary>
		private void OnEditorChanged(object sender, global::System.EventArgs e)
		{
			UpdateSaveAll(sender, e);
		}

		private void OnExportableChanged(object sender, global::System.EventArgs e)
		{
			UpdateExport(sender, e);
		}

		private void OnSelectionChanged(object sender, global::System.EventArgs e)
		{
			UpdateEditMenu(sender, e);
		}

		private void OnZoomOutChanged(object sender, global::System.EventArgs e)
		{
			UpdateZoomOut(sender, e);
		}

		private void OnZoomInChanged(object sender, global::System.EventArgs e)
		{
			UpdateZoomIn(sender, e);
		}

		/// <summary>
		/// Start and Stop both depend on IsResetAllowed, so both are refreshed here. When reset is
		/// allowed, Start is disabled and Stop enabled; when it is not, the reverse holds.
		/// </summary>
		private void OnResetAllowedChanged(object sender, global::System.EventArgs e)
		{
			UpdateStart(sender, e);
			UpdateStop(sender, e);
		}

		private void OnRunningChanged(object sender, global::System.EventArgs e)
		{
			UpdateGenerate(sender, e);
		}

		private void OnStopAllowedChanged(object sender, global::System.EventArgs e)
		{
			UpdateDescribe(sender, e);
		}

		private void OnCompleteChanged(object sender, global::System.EventArgs e)
		{
			UpdateExportApplication(sender, e);
		}

		private void OnRegistrationChanged(object sender, global::System.EventArgs e)
		{
			UpdateRegister(sender, e);
		}

		private void UpdateFileMenu(object sender, global::System.EventArgs e)
		{
			UpdateOpen(sender, e);
			UpdateSaveAll(sender, e);
			UpdateSaveAs(sender, e);
			UpdateExport(sender, e);
		}

		private void FileMenu_SubmenuOpened(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			UpdateExportHeader(sender, e);
		}

		private void UpdateViewMenu(object sender, global::System.EventArgs e)
		{
			UpdateEditMenu(sender, e);
			UpdateZoomOut(sender, e);
			UpdateZoomIn(sender, e);
		}

		private void UpdateSimulationMenu(object sender, global::System.EventArgs e)
		{
			UpdateSubdomainSpecs(sender, e);
			UpdateStart(sender, e);
			UpdateStop(sender, e);
			UpdateExportApplication(sender, e);
		}

		private void UpdateWindowMenu(object sender, global::System.EventArgs e)
		{
			UpdateEquationEditor(sender, e);
			UpdatePlotEditor(sender, e);
			UpdateSubdomainEditor(sender, e);
		}

		private void WindowMenu_SubmenuOpened(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			RefreshEquationEditor(sender, e);
			RefreshPlotEditor(sender, e);
			RefreshSubdomainEditorCheck(sender, e);
		}

		private void UpdateHelpMenu(object sender, global::System.EventArgs e)
		{
			UpdateRegister(sender, e);
		}

		private void UpdateOpen(object sender, global::System.EventArgs e)
		{
			openMenuItem.IsEnabled
				= file != null;
		}

		private void UpdateSaveAll(object sender, global::System.EventArgs e)
		{
			saveAllMenuItem.IsEnabled
				= file != null && editor != null;
		}

		private void UpdateSaveAs(object sender, global::System.EventArgs e)
		{
			saveAsMenuItem.IsEnabled
				= file != null;
		}

		private void UpdateExport(object sender, global::System.EventArgs e)
		{
			exportMenuItem.IsEnabled
				= adapter != null && adapter.CanExport;
		}

		/// <summary>
		/// Uses the adapter's title when it is non-empty, otherwise the localized export text. For
		/// example, a null or empty title, or no adapter at all, leaves the header as exportText.
		/// ExportTitle is called twice, and the header shows the second result.
		/// </summary>
		private void UpdateExportHeader(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			exportMenuItem.Header
				= adapter != null
					? (string.IsNullOrEmpty(adapter.ExportTitle()) ? exportText : adapter.ExportTitle())
					: exportText;
		}

		private void UpdateEditMenu(object sender, global::System.EventArgs e)
		{
		}

		private void UpdateZoomOut(object sender, global::System.EventArgs e)
		{
			zoomOutMenuItem.IsEnabled
				= adapter != null && adapter.CanZoomOut;
		}

		private void UpdateZoomIn(object sender, global::System.EventArgs e)
		{
			zoomInMenuItem.IsEnabled
				= adapter != null && adapter.CanZoomIn;
		}

		/// <summary>
		/// Enabled only while the equation editor is hidden, so the menu offers only to show it;
		/// each opening of the Window menu re-evaluates this.
		/// </summary>
		private void UpdateEquationEditor(object sender, global::System.EventArgs e)
		{
			equationEditorMenuItem.IsEnabled
				= pageState != null && !pageState.IsEquationEditorShown();
		}

		private void RefreshEquationEditor(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			UpdateEquationEditor(sender, e);
		}

		private void UpdatePlotEditor(object sender, global::System.EventArgs e)
		{
			plotEditorMenuItem.IsEnabled
				= pageState != null && !pageState.IsPlotEditorShown();
		}

		private void RefreshPlotEditor(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			UpdatePlotEditor(sender, e);
		}

		private void UpdateSubdomainEditor(object sender, global::System.EventArgs e)
		{
			subdomainEditorMenuItem.IsEnabled
				= pageState != null;
		}

		/// <summary>
		/// Unlike the other two editors, this item stays enabled while a form is attached. It shows
		/// a check mark for the editor's shown state, refreshed each time the Window menu opens.
		/// </summary>
		private void RefreshSubdomainEditorCheck(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			subdomainEditorMenuItem.IsChecked
				= pageState != null && pageState.IsSubdomainEditorShown();
		}

		/// <summary>
		/// Enabled while registration is missing or not valid. Example: Registration() returns
		/// null, so the item is enabled; it returns an object whose IsValid() is true, so the item
		/// is disabled; with no form it is disabled.
		/// </summary>
		private void UpdateRegister(object sender, global::System.EventArgs e)
		{
			registerMenuItem.IsEnabled
				= exportOptions != null
					&& (exportOptions.Registration() == null || !exportOptions.Registration().IsValid());
		}

		private void UpdateStart(object sender, global::System.EventArgs e)
		{
			startMenuItem.IsEnabled
				= simulation != null && !simulation.IsResetAllowed;
		}

		private void UpdateStop(object sender, global::System.EventArgs e)
		{
			stopMenuItem.IsEnabled
				= simulation != null && simulation.IsResetAllowed;
		}

		private void UpdateGenerate(object sender, global::System.EventArgs e)
		{
			generateMenuItem.IsEnabled
				= simulation != null && simulation.IsRunning;
		}

		private void UpdateDescribe(object sender, global::System.EventArgs e)
		{
			describeMenuItem.IsEnabled
				= simulation != null && simulation.IsStopAllowed;
		}

		private void UpdateExportApplication(object sender, global::System.EventArgs e)
		{
			exportApplicationMenuItem.IsEnabled
				= simulation != null && simulation.IsComplete;
		}

		private void UpdateSubdomainSpecs(object sender, global::System.EventArgs e)
		{
			// The form is passed even when it is null, so the wrapper is also told when a form is
			// detached.
			subdomainSpecsMenuItem.SetForm(form);
		}

		private void NewModel_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (file != null)
			{
				file.CloseProject();
			}
		}

		private void NewDiagram_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (form != null)
			{
				form.SecondaryDiagram.CreateNewDiagram();
			}
		}

		private void Open_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (file != null)
			{
				file.Open();
			}
		}

		private void SaveAll_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (file != null)
			{
				file.Save();
			}
		}

		private void SaveAs_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (file != null)
			{
				file.SaveAs();
			}
		}

		private void Export_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			// The adapter receives the form, which is non-null whenever adapter is, since both
			// change together in SetOwnerForm.
			if (adapter != null)
			{
				adapter.Export(form);
			}
		}

		private void ZoomOut_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (adapter != null)
			{
				adapter.ZoomOut();
			}
		}

		private void ZoomIn_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (adapter != null)
			{
				adapter.ZoomIn();
			}
		}

		/// <summary>
		/// Toggles the shown flag. Because the item is disabled while the editor is shown, a click
		/// from the menu normally shows the editor.
		/// </summary>
		private void EquationEditor_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (pageState != null)
			{
				var state = pageState;
				state.SetEquationEditorShown(!state.IsEquationEditorShown());
			}
		}

		private void PlotEditor_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (pageState != null)
			{
				var state = pageState;
				state.SetPlotEditorShown(!state.IsPlotEditorShown());
			}
		}

		private void SubdomainEditor_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (pageState != null)
			{
				var state = pageState;
				state.SetSubdomainEditorShown(!state.IsSubdomainEditorShown());
			}
		}

		private void Topic_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (help != null)
			{
				help.ShowTopics();
			}
		}

		private void Feedback_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (help != null)
			{
				help.SendFeedback();
			}
		}

		private void Register_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			// form.RootControl is read without a null test on form, relying on exportOptions being
			// null whenever form is. GetTopLevel returns the window or top level that hosts the
			// control, or null when it is not attached to one.
			if (exportOptions != null)
			{
				exportOptions.Register(Avalonia.Controls.TopLevel.GetTopLevel(form.RootControl));
			}
		}

		private void About_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (help != null)
			{
				help.ShowAbout();
			}
		}

		private void Start_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (simulation != null)
			{
				simulation.TryStartSimulation();
			}
		}

		/// <summary>
		/// The Stop item calls ResetModel, consistent with its enabled state, which follows
		/// IsResetAllowed.
		/// </summary>
		private void Stop_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (simulation != null)
			{
				simulation.ResetModel();
			}
		}

		private void Generate_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (simulation != null)
			{
				simulation.Generate();
			}
		}

		private void Describe_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (simulation != null)
			{
				simulation.Describe();
			}
		}

		private void Parameter_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (simulation != null)
			{
				simulation.RequestParameters();
			}
		}

		private void ExportApplication_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (simulation != null)
			{
				simulation.StartRunAsync();
			}
		}

		/// <summary>
		/// Runs on each Refreshed event of the content host. While the host has an active control,
		/// New, its two children, Open and Start are disabled; otherwise all five are enabled. This
		/// overwrites what UpdateOpen and UpdateStart set, so whichever of them runs last decides.
		/// Example: a non-null ActiveControl gives enabled false for all five items.
		/// </summary>
		private void OnControlsRefreshed(object sender, global::System.EventArgs e)
		{
			bool enabled
				= controls.ActiveControl == null;

			newMenuItem.IsEnabled = enabled;

			newModelMenuItem.IsEnabled = enabled;

			newDiagramMenuItem.IsEnabled = enabled;

			openMenuItem.IsEnabled = enabled;

			startMenuItem.IsEnabled = enabled;
		}
	}
}
