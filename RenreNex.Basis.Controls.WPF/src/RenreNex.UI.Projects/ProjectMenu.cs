/*
 * Builds a WPF main menu bar (File, Edit, View, Simulation, Window, Help) whose item captions come
 * from localized resources, and keeps those items in step with whichever project form is attached.
 * The static constructor loads every caption once, the instance constructor builds the item tree,
 * and SetForm then moves the menu from one form to another. On attach, the menu caches the form's
 * service objects, subscribes to their change events, binds the Edit commands and recomputes each
 * item's enabled state. On detach, it undoes all of that in reverse. Click handlers forward to the
 * cached services and do nothing while no form is attached.
 */
using App.Layout;
using Model;
using App.Tree;
using System;
using System.Collections.Generic;

namespace RenreNex.UI.Projects {
    using System.Windows;

    #region Project Main Menu
    
    /// <summary>
    /// Represents the main menu for an IDE project.
    /// </summary>
    public class ProjectMenu
    {
        #region Fields
        
        /// <summary>
        /// Captions and tooltips shared by every instance; each field is filled by the static
        /// constructor from the resource entry whose key equals the field name, so renaming a field
        /// without renaming its resource key leaves that value null.
        /// </summary>
        static string fileText;
        static string fileToolTipText;
        
        static string editText;
        static string editToolTipText;
        
        static string viewText;
        static string viewToolTipText;
        
        static string windowText;
        static string windowToolTipText;
        
        static string helpText;
        static string helpToolTipText;
        
        static string newText;
        static string newToolTipText;
        
        static string newModelText;
        static string newModelToolTipText;
        
        static string newDiagramText;
        static string newDiagramToolTipText;
        
        static string openText;
        static string openToolTipText;
        
        static string saveAllText;
        static string saveAllToolTipText;
        
        static string saveAsText;
        static string saveAsToolTipText;
        
        static string exportText;
        static string exportToolTipText;
        
        static string undoText;
        static string undoToolTipText;
        
        static string redoText;
        static string redoToolTipText;
        
        static string cutText;
        static string cutToolTipText;
        
        static string copyText;
        static string copyToolTipText;
        
        static string pasteText;
        static string pasteToolTipText;
        
        static string deleteText;
        static string deleteToolTipText;

        static string selectAllText;
        static string selectAllToolTipText;

        static string zoomOutText;
        static string zoomOutToolTipText;

        static string zoomInText;
        static string zoomInToolTipText;
		
		static string equationEditorText;
		static string equationEditorToolTipText;
		
		static string plotEditorText;
		static string plotEditorToolTipText;
		
		static string subdomainEditorText;
		static string subdomainEditorToolTipText;
		
		static string topicText;
		static string topicToolTipText;

		static string feedbackText;
		static string feedbackToolTipText;
		
		static string registerText;
		static string registerToolTipText;
		
		static string unregisterText;
		static string unregisterToolTipText;
		
		static string aboutText;
		static string aboutToolTipText;

        static string simulationText;
        static string simulationToolTipText;

        static string startText;
        static string startToolTipText;
		
		static string stopText;
		static string stopToolTipText;
		
		static string publishText;
		static string publishToolTipText;
		
		static string generateText;
		static string generateToolTipText;

		static string describeText;
		static string describeToolTipText;
		
		static string exportDataText;
		static string exportDataToolTipText;
		
		static string copyDataText;
		static string copyDataToolTipText;
		
		static string resetSimulationText;
		static string resetSimulationToolTipText;
		
		static string parameterText;
		static string parameterToolTipText;
        
        static string exportApplicationText;
        static string exportApplicationToolTipText;

		static string subdomainSpecsText;
		static string subdomainSpecsToolTipText;

        /// <summary>
        /// Runs once, before the first instance is built or any static member is touched, so every
        /// caption is already loaded when the Create* methods read it.
        /// </summary>
        static ProjectMenu() 
        {
            // The manager looks up resources named after this type's full name in its own
            // assembly; lookups use the current UI culture at the time of each call, so captions
            // reflect the culture active when this constructor runs and are not refreshed if the
            // culture changes later.
            System.Resources.ResourceManager resources =
                new System.Resources.ResourceManager(typeof(RenreNex.UI.Projects.ProjectMenu));
            // ResourceManager.GetString returns null for a missing key rather than throwing, so a
            // missing entry only shows up as an empty menu header.
            fileText = resources.GetString("fileText");
            fileToolTipText = resources.GetString("fileToolTipText");
            editText = resources.GetString("editText");
            editToolTipText = resources.GetString("editToolTipText");
            viewText = resources.GetString("viewText");
            viewToolTipText = resources.GetString("viewToolTipText");
            windowText = resources.GetString("windowText");
            windowToolTipText = resources.GetString("windowToolTipText");
            helpText = resources.GetString("helpText");
            helpToolTipText = resources.GetString("helpToolTipText");
            newText = resources.GetString("newText");
            newToolTipText = resources.GetString("newToolTipText");
            newModelText = resources.GetString("newModelText");
            newModelToolTipText = resources.GetString("newModelToolTipText");
            newDiagramText = resources.GetString("newDiagramText");
            newDiagramToolTipText = resources.GetString("newDiagramToolTipText");
            openText = resources.GetString("openText");
            openToolTipText = resources.GetString("openToolTipText");
            saveAllText = resources.GetString("saveAllText");
            saveAllToolTipText = resources.GetString("saveAllToolTipText");
            saveAsText = resources.GetString("saveAsText");
            saveAsToolTipText = resources.GetString("saveAsToolTipText");
            exportText = resources.GetString("exportText");
            exportToolTipText = resources.GetString("exportToolTipText");
            undoText = resources.GetString("undoText");
            undoToolTipText = resources.GetString("undoToolTipText");
            redoText = resources.GetString("redoText");
            redoToolTipText = resources.GetString("redoToolTipText");
            cutText = resources.GetString("cutText");
            cutToolTipText = resources.GetString("cutToolTipText");
            copyText = resources.GetString("copyText");
            copyToolTipText = resources.GetString("copyToolTipText");
            pasteText = resources.GetString("pasteText");
            pasteToolTipText = resources.GetString("pasteToolTipText");
            deleteText = resources.GetString("deleteText");
            deleteToolTipText = resources.GetString("deleteToolTipText");
            selectAllText = resources.GetString("selectAllText");
            selectAllToolTipText = resources.GetString("selectAllToolTipText");
            zoomOutText = resources.GetString("zoomOutText");
            zoomOutToolTipText = resources.GetString("zoomOutToolTipText");
            zoomInText = resources.GetString("zoomInText");
            zoomInToolTipText = resources.GetString("zoomInToolTipText");
            topicText = resources.GetString("topicText");
            topicToolTipText = resources.GetString("topicToolTipText");
            feedbackText = resources.GetString("feedbackText");
            feedbackToolTipText = resources.GetString("feedbackToolTipText");
            equationEditorText = resources.GetString("equationEditorText");
            equationEditorToolTipText = resources.GetString("equationEditorToolTipText");
            plotEditorText = resources.GetString("plotEditorText");
            plotEditorToolTipText = resources.GetString("plotEditorToolTipText");
            subdomainEditorText = resources.GetString("subdomainEditorText");
            subdomainEditorToolTipText = resources.GetString("subdomainEditorToolTipText");
            registerText = resources.GetString("registerText");
            registerToolTipText = resources.GetString("registerToolTipText");
            unregisterText = resources.GetString("unregisterText");
            unregisterToolTipText = resources.GetString("unregisterToolTipText");
            aboutText = resources.GetString("aboutText");
            aboutToolTipText = resources.GetString("aboutToolTipText");
            simulationText = resources.GetString("simulationText");
            simulationToolTipText = resources.GetString("simulationToolTipText");
            startText = resources.GetString("startText");
            startToolTipText = resources.GetString("startToolTipText");
            stopText = resources.GetString("stopText");
            stopToolTipText = resources.GetString("stopToolTipText");
            publishText = resources.GetString("publishText");
            publishToolTipText = resources.GetString("publishToolTipText");
            generateText = resources.GetString("generateText");
            generateToolTipText = resources.GetString("generateToolTipText");
            describeText = resources.GetString("describeText");
            describeToolTipText = resources.GetString("describeToolTipText");
            exportDataText = resources.GetString("exportDataText");
            exportDataToolTipText = resources.GetString("exportDataToolTipText");
            copyDataText = resources.GetString("copyDataText");
            copyDataToolTipText = resources.GetString("copyDataToolTipText");
            resetSimulationText = resources.GetString("resetSimulationText");
            resetSimulationToolTipText = resources.GetString("resetSimulationToolTipText");
            parameterText = resources.GetString("parameterText");
            parameterToolTipText = resources.GetString("parameterToolTipText");
            exportApplicationText = resources.GetString("exportApplicationText");
            exportApplicationToolTipText = resources.GetString("exportApplicationToolTipText");
            subdomainSpecsText = resources.GetString("subdomainSpecsText");
            subdomainSpecsToolTipText = resources.GetString("subdomainSpecsToolTipText");
        }

        #endregion Fields

        #region Fields

        /// <summary>
        /// Menu items created by the Create* methods during construction; they stay the same
        /// objects for the life of the menu, and the Update* and click methods read and mutate them
        /// in place.
        /// </summary>
        internal System.Windows.Controls.MenuItem FileMenu;
        internal System.Windows.Controls.MenuItem NewMenuItem;
        internal System.Windows.Controls.MenuItem CommandNewModel;
        internal System.Windows.Controls.MenuItem CommandNewDiagram;
        internal System.Windows.Controls.MenuItem open;
        internal System.Windows.Controls.MenuItem save;
        internal System.Windows.Controls.MenuItem saveAs;
        internal System.Windows.Controls.MenuItem export;

        internal System.Windows.Controls.MenuItem EditMenu;
        internal System.Windows.Controls.MenuItem undo;
        internal System.Windows.Controls.MenuItem redo;
        internal System.Windows.Controls.MenuItem cut;
        internal System.Windows.Controls.MenuItem copy;
        internal System.Windows.Controls.MenuItem paste;
        internal System.Windows.Controls.MenuItem delete;
        internal System.Windows.Controls.MenuItem selectAll;

        internal System.Windows.Controls.MenuItem ViewMenu;
        internal System.Windows.Controls.MenuItem zoomOut;
        internal System.Windows.Controls.MenuItem zoomIn;

        internal System.Windows.Controls.MenuItem SimulationMenu;
        internal System.Windows.Controls.MenuItem ParametersCommand;
        internal System.Windows.Controls.MenuItem GenerateReportCommand;
        internal System.Windows.Controls.MenuItem DescribeCommand;
        internal System.Windows.Controls.MenuItem StartSimulationCommand;
        internal System.Windows.Controls.MenuItem StopSimulationCommand;
        internal System.Windows.Controls.MenuItem ExportApplicationCommand;
        /// <summary>
        /// A composite item whose Menu property is the control actually placed in the Simulation
        /// menu; its Project is pushed from _ParentForm whenever the Simulation menu is refreshed.
        /// </summary>
        internal RenreNex.UI.Domains.SubdomainMenuItem SubdomainMenuItem;

        internal System.Windows.Controls.MenuItem WindowMenu;
        internal System.Windows.Controls.MenuItem EquationEditorCommand;
        internal System.Windows.Controls.MenuItem PlotEditorCommand;
        internal System.Windows.Controls.MenuItem SubdomainEditorCommand;

        internal System.Windows.Controls.MenuItem HelpMenu;
        internal System.Windows.Controls.MenuItem HelpTopicCommand;
        internal System.Windows.Controls.MenuItem SendFeedbackCommand;
        internal System.Windows.Controls.MenuItem LicenseServerCommand;
        internal System.Windows.Controls.MenuItem AboutCommand;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ProjectMenu()
        {
            // The array order fixes the left-to-right order of the top-level menus. Every Create*
            // call also assigns the item fields, so AssignCommands and the Update* methods can
            // rely on them being non-null once construction has finished.
            foreach (System.Windows.Controls.Control menu in new System.Windows.Controls.Control[] {this.CreateFileMenu(), this.CreateEditMenu(), this.CreateViewMenu(), this.CreateSimulationMenu(), this.CreateWindowMenu(), this.CreateHelpMenu()}) {
                this._MainMenu.Items.Add(menu);
            }
        }

        #endregion Constructors

        #region Methods

		/// <summary>
		/// A field initializer runs before the constructor body, so the menu bar already exists
		/// when the constructor adds the top-level items to it.
		/// </summary>
		private System.Windows.Controls.Menu _MainMenu = new System.Windows.Controls.Menu();
		
        /// <summary>
        /// Gets the main menu that represents a part of the user interface.
        /// </summary>
		public global::System.Windows.Controls.Menu GetMenuBar() {
			// Always returns the same Menu instance, so a caller that places it in a window keeps
			// a live view of every later enable and caption change.
			return _MainMenu;
		}

		/// <summary>
		/// The currently attached form; null before the first SetForm call and after SetForm(null).
		/// Every service field below is non-null exactly while this is non-null.
		/// </summary>
		private ProjectForm _ParentForm;

		/// <summary>
		/// Services taken from the attached form in OnFormAttached and cleared in OnFormDetached;
		/// handlers check the specific field they use for null so that clicks made with no form
		/// attached do nothing.
		/// </summary>
		private IProjectSession _Content;
		private DiagramCommandSet _Diagram;
		private ProjectFile _File;
		private ProjectHelp _Help;
		private EditorPanelBase _EditorPanel;
		private ProjectSimulation _Simulation;
		private IModelHost _Model;
		private ElementCollection _PanelManager;

        /// <summary>
        /// Gets the parent project form.
        /// </summary>
		public ProjectForm GetForm() {
			return _ParentForm;
		}

        /// <summary>
        /// Sets the parent project form.
        /// </summary>
        public void SetForm(ProjectForm form) {
			// Passing the form that is already attached does nothing and raises no events.
			// Otherwise the detach runs while _ParentForm still points at the old form, so the old
			// services can be unsubscribed before the field is overwritten and the new form is
			// wired up.
			if ((_ParentForm != form)) {
				// Also runs on the very first attach, when _ParentForm is still null;
				// OnFormDetached then skips cleanup and only raises FormDetached.
				this.OnFormDetached(EventArgs.Empty);
				_ParentForm = form;
				this.OnFormAttached(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Backing delegate for the FormDetached notification; subscribers are managed through
		/// AddFormDetached and RemoveFormDetached instead of an event keyword.
		/// </summary>
		private EventHandler _FormDetached;

        /// <summary>
        /// Adds a handler without a lock: it reads the current delegate, builds the combined
        /// delegate and publishes it only if the field still holds the value that was read. If
        /// another thread changed the field in the meantime, the loop retries with the newer value.
        /// </summary>
        public void AddFormDetached(EventHandler value) {
            EventHandler tmp = this._FormDetached;
            EventHandler tmp2;
            do {
                tmp2 = tmp;
                // Delegate.Combine with a null first argument returns the value itself, so the
                // first subscriber needs no special case.
                EventHandler tmp3 = (EventHandler)System.Delegate.Combine(tmp2, value);
                // CompareExchange returns the value the field held before the call; if that equals
                // tmp2, the swap happened and the loop ends.
                tmp = System.Threading.Interlocked.CompareExchange(ref this._FormDetached, tmp3, tmp2);
            } while ((tmp != tmp2));
        }

        /// <summary>
        /// Same retry loop as AddFormDetached; Delegate.Remove returns null when the last handler
        /// is removed and returns the list unchanged if the handler was never added.
        /// </summary>
        public void RemoveFormDetached(EventHandler value) {
            EventHandler tmp = this._FormDetached;
            EventHandler tmp2;
            do {
                tmp2 = tmp;
                EventHandler tmp3 = (EventHandler)System.Delegate.Remove(tmp2, value);
                tmp = System.Threading.Interlocked.CompareExchange(ref this._FormDetached, tmp3, tmp2);
            } while ((tmp != tmp2));
        }
		
		/// <summary>
		/// Backing delegate for the FormAttached notification, raised at the end of every
		/// OnFormAttached call, including an attach of null.
		/// </summary>
		private EventHandler _FormAttached;

        /// <summary>
        /// Lock-free add with the same compare-and-swap retry as AddFormDetached.
        /// </summary>
        public void AddFormAttached(EventHandler value) {
            EventHandler tmp = this._FormAttached;
            EventHandler tmp2;
            do {
                tmp2 = tmp;
                EventHandler tmp3 = (EventHandler)System.Delegate.Combine(tmp2, value);
                tmp = System.Threading.Interlocked.CompareExchange(ref this._FormAttached, tmp3, tmp2);
            } while ((tmp != tmp2));
        }

        /// <summary>
        /// Lock-free remove with the same compare-and-swap retry as RemoveFormDetached.
        /// </summary>
        public void RemoveFormAttached(EventHandler value) {
            EventHandler tmp = this._FormAttached;
            EventHandler tmp2;
            do {
                tmp2 = tmp;
                EventHandler tmp3 = (EventHandler)System.Delegate.Remove(tmp2, value);
                tmp = System.Threading.Interlocked.CompareExchange(ref this._FormAttached, tmp3, tmp2);
            } while ((tmp != tmp2));
        }
        
		/// <summary>
		/// Raises the FormDetached event.
		/// </summary>
		/// <param name="e"> The event arguments.</param>
        protected virtual void OnFormDetached(EventArgs e) {
			// Cleanup only applies when a form was attached. The services were all set together in
			// OnFormAttached, so they can be dereferenced here without further checks.
			if ((_ParentForm != null)) {
				// Commands are unbound first, so no Edit item keeps routing to the old diagram
				// once the references below are dropped.
				this.ClearCommands();
				// A freshly built EventHandler can remove the earlier subscription because
				// delegate equality compares target and method, not the delegate instance.
				this._Content.RemoveModifiedChanged(new EventHandler(this.OnContentModifiedChanged));
				this._Diagram.RemoveExportChanged(new EventHandler(this.OnDiagramExportChanged));
				this._Diagram.RemoveStateChanged(new EventHandler(this.OnDiagramStateChanged));
				this._Diagram.RemoveZoomOutChanged(new EventHandler(this.OnZoomOutChanged));
				this._Diagram.RemoveZoomInChanged(new EventHandler(this.OnZoomInChanged));
				this._Simulation.RemoveRunChanged(new EventHandler(this.OnRunChanged));
				this._Simulation.RemoveExportChanged(new EventHandler(this.OnSimulationExportChanged));
				this._Simulation.RemoveExportApplicationChanged(new EventHandler(this.OnExportApplicationChanged));
				this._Simulation.RemoveSimulatingChanged(new EventHandler(this.OnSimulatingChanged));
				this._Model.RemoveRegistrationChanged(new EventHandler(this.OnRegistrationChanged));
				this._PanelManager.ExclusiveChanged -= new EventHandler(this.OnExclusiveChanged);
				// Nulling every service after unsubscribing keeps the invariant that the services
				// are non-null only while a form is attached, and lets the Update* methods disable
				// items afterwards.
				this._Content = null;
				this._Diagram = null;
				this._File = null;
				this._Help = null;
				this._EditorPanel = null;
				this._Simulation = null;
				this._Model = null;
				this._PanelManager = null;
			}
			// Subscribers are notified only after the menu has fully released the old form.
			if ((_FormDetached != null)) {
				_FormDetached(this, e);
			}
		}
		
        /// <summary>
        /// Raises the FormAttached event.
        /// </summary>
        /// <param name="e"> The event arguments.</param>
        protected virtual void OnFormAttached(EventArgs e) {
			// Runs after _ParentForm has been replaced; with null, subscription is skipped and the
			// Update* calls below disable most items.
			if ((_ParentForm != null)) {
				// Content and EditorPanel are read as properties, while the other services come
				// from method calls on the form; each is cached once here, so later calls on the
				// form do not change what this menu uses until the next attach.
				_Content = _ParentForm.Content;
				_Diagram = _ParentForm.Diagram();
				_File = _ParentForm.File();
				_Help = _ParentForm.Help();
				_EditorPanel = _ParentForm.EditorPanel;
				_Simulation = _ParentForm.Simulation();
				_Model = _ParentForm.Model;
				_PanelManager = _ParentForm.PanelManager();
				// Each subscription here is mirrored by a removal in OnFormDetached; adding one
				// without the other either leaves the old form calling into this menu or leaves
				// items stale.
				_Content.AddModifiedChanged(new EventHandler(this.OnContentModifiedChanged));
				_Diagram.AddExportChanged(new EventHandler(this.OnDiagramExportChanged));
				_Diagram.AddStateChanged(new EventHandler(this.OnDiagramStateChanged));
				_Diagram.AddZoomOutChanged(new EventHandler(this.OnZoomOutChanged));
				_Diagram.AddZoomInChanged(new EventHandler(this.OnZoomInChanged));
				_Simulation.AddRunChanged(new EventHandler(this.OnRunChanged));
				_Simulation.AddExportChanged(new EventHandler(this.OnSimulationExportChanged));
				_Simulation.AddExportApplicationChanged(new EventHandler(this.OnExportApplicationChanged));
				_Simulation.AddSimulatingChanged(new EventHandler(this.OnSimulatingChanged));
				_Model.AddRegistrationChanged(new EventHandler(this.OnRegistrationChanged));
				_PanelManager.ExclusiveChanged += new EventHandler(this.OnExclusiveChanged);
                // Needs _Diagram and _ParentForm set, so it must follow the caching above.
                this.AssignCommands();
			}
			// These refreshes run whether or not a form was attached, so a null attach leaves the
			// dependent items disabled. The Edit menu has no refresh because its items take their
			// state from the bound commands.
			this.UpdateFileMenu(this, e);
			this.UpdateViewMenu(this, e);
			this.UpdateSimulationMenu(this, e);
			this.UpdateWindowMenu(this, e);
			this.UpdateHelpMenu(this, e);
			// Raised last, after all item states reflect the new form.
			if ((_FormAttached != null)) {
				_FormAttached(this, e);
			}
		}
        
        /// <summary>
        /// Assigns the commands.
        /// </summary>
		private void AssignCommands() {
			// Undo and redo come from the form itself, while the clipboard and selection commands
			// come from the diagram command set; with a Command set, WPF drives the item's enabled
			// state and invokes the command on click.
			this.undo.Command = _ParentForm.PrimaryCommand();
			this.redo.Command = _ParentForm.SecondaryCommand();
			this.cut.Command = _Diagram.CutCommand;
			this.copy.Command = _Diagram.CopyCommand;
			this.paste.Command = _Diagram.PasteCommand;
			this.delete.Command = _Diagram.DeleteCommand;
			this.selectAll.Command = _Diagram.SelectAllCommand;
        }

        /// <summary>
        /// Clears the commands.
        /// </summary>
        private void ClearCommands()
        {
            // Mirrors AssignCommands item for item; any item bound there must be cleared here as
            // well.
            this.undo.Command = null;
			this.redo.Command = null;
			this.cut.Command = null;
			this.copy.Command = null;
			this.paste.Command = null;
			this.delete.Command = null;
			this.selectAll.Command = null;
        }

		/// <summary>
		/// Builds File with a New submenu (model, separator, diagram), Open, a separator, then
		/// Save, Save As and Export. It also hooks submenu opening so the Export caption is
		/// recomputed each time the menu drops down.
		/// </summary>
		private System.Windows.Controls.MenuItem CreateFileMenu() {
            // 
            // CommandNewModel
            // 
            this.CommandNewModel = new System.Windows.Controls.MenuItem();
            this.CommandNewModel.Header = newModelText;
            this.CommandNewModel.Click += new System.Windows.RoutedEventHandler(this.NewModel_Click);
            // 
            // CommandNewDiagram
            // 
            this.CommandNewDiagram = new System.Windows.Controls.MenuItem();
            this.CommandNewDiagram.Header = newDiagramText;
            this.CommandNewDiagram.Click += new System.Windows.RoutedEventHandler(this.NewDiagram_Click);
            // 
            // NewMenuItem
            // 
            this.NewMenuItem = new System.Windows.Controls.MenuItem();
            this.NewMenuItem.Header = newText;
            this.NewMenuItem.Items.Add(this.CommandNewModel);
            this.NewMenuItem.Items.Add(new System.Windows.Controls.Separator());
            this.NewMenuItem.Items.Add(this.CommandNewDiagram);
            // 
            // open
            // 
            this.open = new System.Windows.Controls.MenuItem();
            this.open.Header = openText;
            this.open.Click += new System.Windows.RoutedEventHandler(this.Open_Click);
            // 
            // save
            // 
            this.save = new System.Windows.Controls.MenuItem();
            // The Save item uses the saveAll caption resource.
            this.save.Header = saveAllText;
            this.save.Click += new System.Windows.RoutedEventHandler(this.Save_Click);
            // 
            // saveAs
            // 
            this.saveAs = new System.Windows.Controls.MenuItem();
            this.saveAs.Header = saveAsText;
            this.saveAs.Click += new System.Windows.RoutedEventHandler(this.SaveAs_Click);
            // 
            // export
            // 
            this.export = new System.Windows.Controls.MenuItem();
            this.export.Header = exportText;
            this.export.Click += new System.Windows.RoutedEventHandler(this.Export_Click);
            // 
            // FileMenu
            // 
            this.FileMenu = new System.Windows.Controls.MenuItem();
            this.FileMenu.Header = fileText;
			// The Export caption is refreshed on open rather than through an event, because the
			// code has no change notification for the export text.
			this.FileMenu.SubmenuOpened += new System.Windows.RoutedEventHandler(this.FileMenu_SubmenuOpened);
            this.FileMenu.Items.Add(this.NewMenuItem);
            this.FileMenu.Items.Add(this.open);
            this.FileMenu.Items.Add(new System.Windows.Controls.Separator());
            this.FileMenu.Items.Add(this.save);
            this.FileMenu.Items.Add(this.saveAs);
            this.FileMenu.Items.Add(this.export);
            return this.FileMenu;
        }

		/// <summary>
		/// Edit items get captions only and no Click handlers; they act solely through the commands
		/// bound in AssignCommands.
		/// </summary>
		private System.Windows.Controls.MenuItem CreateEditMenu() {
            // 
            // undo
            // 
            this.undo = new System.Windows.Controls.MenuItem();
            this.undo.Header = undoText;
            // 
            // redo
            // 
            this.redo = new System.Windows.Controls.MenuItem();
            this.redo.Header = redoText;
            // 
            // cut
            // 
            this.cut = new System.Windows.Controls.MenuItem();
            this.cut.Header = cutText;
            // 
            // copy
            // 
            this.copy = new System.Windows.Controls.MenuItem();
            this.copy.Header = copyText;
            // 
            // paste
            // 
            this.paste = new System.Windows.Controls.MenuItem();
            this.paste.Header = pasteText;
            // 
            // delete
            // 
            this.delete = new System.Windows.Controls.MenuItem();
            this.delete.Header = deleteText;
            // 
            // selectAll
            // 
            this.selectAll = new System.Windows.Controls.MenuItem();
            this.selectAll.Header = selectAllText;
            // 
            // EditMenu
            // 
            this.EditMenu = new System.Windows.Controls.MenuItem();
            this.EditMenu.Header = editText;
            this.EditMenu.Items.Add(this.undo);
            this.EditMenu.Items.Add(this.redo);
            this.EditMenu.Items.Add(new System.Windows.Controls.Separator());
            this.EditMenu.Items.Add(this.cut);
            this.EditMenu.Items.Add(this.copy);
            this.EditMenu.Items.Add(this.paste);
            this.EditMenu.Items.Add(this.delete);
            this.EditMenu.Items.Add(new System.Windows.Controls.Separator());
            this.EditMenu.Items.Add(this.selectAll);
            return this.EditMenu;
        }

		/// <summary>
		/// View holds only the two zoom items; their enabled state follows the diagram's zoom
		/// events.
		/// </summary>
		private System.Windows.Controls.MenuItem CreateViewMenu() {
            // 
            // zoomOut
            // 
            this.zoomOut = new System.Windows.Controls.MenuItem();
            this.zoomOut.Header = zoomOutText;
            this.zoomOut.Click += new System.Windows.RoutedEventHandler(this.ZoomOut_Click);
            // 
            // zoomIn
            // 
            this.zoomIn = new System.Windows.Controls.MenuItem();
            this.zoomIn.Header = zoomInText;
            this.zoomIn.Click += new System.Windows.RoutedEventHandler(this.ZoomIn_Click);
            // 
            // ViewMenu
            // 
            this.ViewMenu = new System.Windows.Controls.MenuItem();
            this.ViewMenu.Header = viewText;
            this.ViewMenu.Items.Add(this.zoomOut);
            this.ViewMenu.Items.Add(this.zoomIn);
            return this.ViewMenu;
        }

		/// <summary>
		/// Builds the Simulation menu from the subdomain submenu, Parameters, Start, Stop and
		/// Export Application, split by separators. Generate and Describe are created and wired
		/// here as well.
		/// </summary>
		private System.Windows.Controls.MenuItem CreateSimulationMenu() {
            // 
            // ParametersCommand
            // 
            this.ParametersCommand = new System.Windows.Controls.MenuItem();
            this.ParametersCommand.Header = parameterText;
            this.ParametersCommand.Click += new System.Windows.RoutedEventHandler(this.Parameters_Click);
            // 
            // GenerateReportCommand
            // 
            this.GenerateReportCommand = new System.Windows.Controls.MenuItem();
            this.GenerateReportCommand.Header = generateText;
            this.GenerateReportCommand.Click += new System.Windows.RoutedEventHandler(this.Generate_Click);
            // 
            // DescribeCommand
            // 
            this.DescribeCommand = new System.Windows.Controls.MenuItem();
            this.DescribeCommand.Header = describeText;
            this.DescribeCommand.Click += new System.Windows.RoutedEventHandler(this.Describe_Click);
            // 
            // StartSimulationCommand
            // 
            this.StartSimulationCommand = new System.Windows.Controls.MenuItem();
            this.StartSimulationCommand.Header = startText;
            this.StartSimulationCommand.Click += new System.Windows.RoutedEventHandler(this.Start_Click);
            // 
            // StopSimulationCommand
            // 
            this.StopSimulationCommand = new System.Windows.Controls.MenuItem();
            this.StopSimulationCommand.Header = stopText;
            this.StopSimulationCommand.Click += new System.Windows.RoutedEventHandler(this.Stop_Click);
            // 
            // ExportApplicationCommand
            // 
            this.ExportApplicationCommand = new System.Windows.Controls.MenuItem();
            this.ExportApplicationCommand.Header = exportApplicationText;
            this.ExportApplicationCommand.Click += new System.Windows.RoutedEventHandler(this.ExportApplication_Click);
            // 
            // SubdomainMenuItem
            // 
            this.SubdomainMenuItem = new RenreNex.UI.Domains.SubdomainMenuItem();
            // Only the caption of the composite item's inner Menu is set here; its Project is
            // assigned later by UpdateSubdomainMenu.
            this.SubdomainMenuItem.Menu.Header = subdomainSpecsText;
            // 
            // SimulationMenu
            // 
            this.SimulationMenu = new System.Windows.Controls.MenuItem();
            this.SimulationMenu.Header = simulationText;
            // Iteration order is the on-screen order; separators are new instances each time
            // because a WPF element can have only one parent.
            foreach (System.Windows.Controls.Control item in new System.Windows.Controls.Control[] {this.SubdomainMenuItem.Menu, this.ParametersCommand, new System.Windows.Controls.Separator(), this.StartSimulationCommand, this.StopSimulationCommand, new System.Windows.Controls.Separator(), this.ExportApplicationCommand}) {
                this.SimulationMenu.Items.Add(item);
            }
            return this.SimulationMenu;
        }

		/// <summary>
		/// Window holds the equation and plot editor toggles. Its SubmenuOpened hook re-reads the
		/// editor panel state because the code has no event for editors opening or closing.
		/// </summary>
		private System.Windows.Controls.MenuItem CreateWindowMenu() {
            // 
            // EquationEditorCommand
            // 
            this.EquationEditorCommand = new System.Windows.Controls.MenuItem();
            this.EquationEditorCommand.Header = equationEditorText;
            this.EquationEditorCommand.Click += new System.Windows.RoutedEventHandler(this.EquationEditor_Click);
            // 
            // PlotEditorCommand
            // 
            this.PlotEditorCommand = new System.Windows.Controls.MenuItem();
            this.PlotEditorCommand.Header = plotEditorText;
            this.PlotEditorCommand.Click += new System.Windows.RoutedEventHandler(this.PlotEditor_Click);
            // 
            // SubdomainEditorCommand
            // 
            this.SubdomainEditorCommand = new System.Windows.Controls.MenuItem();
            this.SubdomainEditorCommand.Header = subdomainEditorText;
            this.SubdomainEditorCommand.Click += new System.Windows.RoutedEventHandler(this.SubdomainEditor_Click);
            // 
            // WindowMenu
            // 
            this.WindowMenu = new System.Windows.Controls.MenuItem();
            this.WindowMenu.Header = windowText;
            this.WindowMenu.SubmenuOpened += new System.Windows.RoutedEventHandler(this.WindowMenu_SubmenuOpened);
            this.WindowMenu.Items.Add(this.EquationEditorCommand);
            this.WindowMenu.Items.Add(this.PlotEditorCommand);
            return this.WindowMenu;
        }

		/// <summary>
		/// Help contains the topic item, a separator, feedback and the register toggle, another
		/// separator, then About.
		/// </summary>
		private System.Windows.Controls.MenuItem CreateHelpMenu() {
            // 
            // HelpTopicCommand
            // 
            this.HelpTopicCommand = new System.Windows.Controls.MenuItem();
            this.HelpTopicCommand.Header = topicText;
            this.HelpTopicCommand.Click += new System.Windows.RoutedEventHandler(this.HelpTopic_Click);
            // 
            // SendFeedbackCommand
            // 
            this.SendFeedbackCommand = new System.Windows.Controls.MenuItem();
            this.SendFeedbackCommand.Header = feedbackText;
            this.SendFeedbackCommand.Click += new System.Windows.RoutedEventHandler(this.SendFeedback_Click);
            // 
            // LicenseServerCommand
            // 
            this.LicenseServerCommand = new System.Windows.Controls.MenuItem();
            // Starts with the register caption; UpdateRegister swaps it for the unregister caption
            // while the model reports a registration.
            this.LicenseServerCommand.Header = registerText;
            this.LicenseServerCommand.Click += new System.Windows.RoutedEventHandler(this.Register_Click);
            // 
            // AboutCommand
            // 
            this.AboutCommand = new System.Windows.Controls.MenuItem();
            this.AboutCommand.Header = aboutText;
            this.AboutCommand.Click += new System.Windows.RoutedEventHandler(this.About_Click);
            // 
            // HelpMenu
            // 
            this.HelpMenu = new System.Windows.Controls.MenuItem();
            this.HelpMenu.Header = helpText;
            foreach (System.Windows.Controls.Control item in new System.Windows.Controls.Control[] {this.HelpTopicCommand, new System.Windows.Controls.Separator(), this.SendFeedbackCommand, this.LicenseServerCommand, new System.Windows.Controls.Separator(), this.AboutCommand}) {
                this.HelpMenu.Items.Add(item);
            }
            return this.HelpMenu;
        }

		/// <summary>
		/// The On*Changed methods are the targets subscribed to service events in OnFormAttached;
		/// each one maps a single service notification to the item refreshes it affects.
		/// </summary>
		private void OnContentModifiedChanged(object sender, EventArgs e) {
			this.UpdateSave(sender, e);
		}

		private void OnDiagramExportChanged(object sender, EventArgs e) {
			this.UpdateExport(sender, e);
		}

		private void OnDiagramStateChanged(object sender, EventArgs e) {
			this.UpdateDiagramState(sender, e);
		}

		private void OnZoomOutChanged(object sender, EventArgs e) {
			this.UpdateZoomOut(sender, e);
		}

		private void OnZoomInChanged(object sender, EventArgs e) {
			this.UpdateZoomIn(sender, e);
		}

		/// <summary>
		/// The run state drives both Start and Stop, so both are refreshed together to keep them
		/// consistent.
		/// </summary>
		private void OnRunChanged(object sender, EventArgs e) {
			this.UpdateStart(sender, e);
			this.UpdateStop(sender, e);
		}

		private void OnSimulationExportChanged(object sender, EventArgs e) {
			this.UpdateGenerate(sender, e);
		}

		private void OnExportApplicationChanged(object sender, EventArgs e) {
			this.UpdateDescribe(sender, e);
		}

		/// <summary>
		/// A change in the simulating state re-evaluates Export Application, whose enabled state
		/// depends on IsSimulating.
		/// </summary>
		private void OnSimulatingChanged(object sender, EventArgs e) {
			this.UpdateExportApplication(sender, e);
		}

		private void OnRegistrationChanged(object sender, EventArgs e) {
			this.UpdateRegister(sender, e);
		}

		/// <summary>
		/// Full File refresh used on attach; later changes arrive piecemeal through
		/// OnContentModifiedChanged and OnDiagramExportChanged.
		/// </summary>
		private void UpdateFileMenu(object sender, EventArgs e) {
			this.UpdateOpen(sender, e);
			this.UpdateSave(sender, e);
			this.UpdateSaveAs(sender, e);
			this.UpdateExport(sender, e);
		}

		/// <summary>
		/// Runs each time the File dropdown opens, just before its items are shown.
		/// </summary>
		private void FileMenu_SubmenuOpened(object sender, RoutedEventArgs e) {
			this.UpdateExportHeader(sender, e);
		}

		private void UpdateViewMenu(object sender, EventArgs e) {
			this.UpdateDiagramState(sender, e);
			this.UpdateZoomOut(sender, e);
			this.UpdateZoomIn(sender, e);
		}

		/// <summary>
		/// Also pushes the current form into the subdomain item, so attaching or detaching a form
		/// updates that submenu too.
		/// </summary>
		private void UpdateSimulationMenu(object sender, EventArgs e) {
			this.UpdateSubdomainMenu(sender, e);
			this.UpdateStart(sender, e);
			this.UpdateStop(sender, e);
			this.UpdateExportApplication(sender, e);
		}

		private void UpdateWindowMenu(object sender, EventArgs e) {
			this.UpdateEquationEditor(sender, e);
			this.UpdatePlotEditor(sender, e);
			this.UpdateSubdomainEditor(sender, e);
		}

		/// <summary>
		/// Re-reads the editor panel each time Window opens, since the items cannot otherwise learn
		/// that an editor was opened or closed elsewhere.
		/// </summary>
		private void WindowMenu_SubmenuOpened(object sender, RoutedEventArgs e) {
			this.RefreshEquationEditor(sender, e);
			this.RefreshPlotEditor(sender, e);
			this.RefreshSubdomainEditor(sender, e);
		}

		private void UpdateHelpMenu(object sender, EventArgs e) {
			this.UpdateRegister(sender, e);
		}

		/// <summary>
		/// Open, Save As and the New items are also set by OnExclusiveChanged; whichever of the two
		/// runs last decides the state.
		/// </summary>
		private void UpdateOpen(object sender, EventArgs e) {
			this.open.IsEnabled = (this._File != null);
		}

		/// <summary>
		/// Save needs both a file service and a session; it is re-evaluated whenever the session
		/// reports a modification change.
		/// </summary>
		private void UpdateSave(object sender, EventArgs e) {
			this.save.IsEnabled = ((this._File != null) && (this._Content != null));
        }
        
		private void UpdateSaveAs(object sender, EventArgs e) {
			this.saveAs.IsEnabled = (this._File != null);
        }
        
		/// <summary>
		/// The null check comes first, so CanExport is only called on an attached diagram.
		/// </summary>
		private void UpdateExport(object sender, EventArgs e) {
			this.export.IsEnabled = ((this._Diagram != null) && this._Diagram.CanExport());
		}

		private void UpdateExportHeader(object sender, RoutedEventArgs e) {
			// Falls back to the resource caption when no diagram is attached or the diagram
			// returns null or an empty string. Example: with a diagram whose GetExportText returns
			// "", the header becomes exportText; with any non-empty value, that value becomes the
			// header.
			this.export.Header = ((this._Diagram != null) ? (string.IsNullOrEmpty(this._Diagram.GetExportText()) ? exportText : this._Diagram.GetExportText()) : exportText);
		}

		private void UpdateDiagramState(object sender, EventArgs e) {
		}

		private void UpdateZoomOut(object sender, EventArgs e) {
			// Each zoom item is enabled only while a diagram is attached and reports that zooming
			// in that direction is possible; the diagram's zoom events re-run these checks.
			this.zoomOut.IsEnabled = ((this._Diagram != null) && this._Diagram.CanZoomOut());
        }
        
		private void UpdateZoomIn(object sender, EventArgs e) {
			this.zoomIn.IsEnabled = ((this._Diagram != null) && this._Diagram.CanZoomIn());
        }
        
		private void UpdateEquationEditor(object sender, EventArgs e) {
			// The item is offered only while the equation editor is closed; an open editor or a
			// missing panel disables it.
			this.EquationEditorCommand.IsEnabled = ((this._EditorPanel != null) && !this._EditorPanel.IsEquationEditorOpen());
		}

		private void RefreshEquationEditor(object sender, RoutedEventArgs e) {
			this.UpdateEquationEditor(sender, e);
		}

		private void UpdatePlotEditor(object sender, EventArgs e) {
			// Same rule as the equation editor: enabled only while a panel exists and the plot
			// editor is closed.
			this.PlotEditorCommand.IsEnabled = ((this._EditorPanel != null) && !this._EditorPanel.IsPlotEditorOpen());
		}

		private void RefreshPlotEditor(object sender, RoutedEventArgs e) {
			this.UpdatePlotEditor(sender, e);
		}

		private void UpdateSubdomainEditor(object sender, EventArgs e) {
			// The subdomain editor item is enabled whenever a panel exists, and its open state is
			// shown as a check mark instead of by disabling it.
			this.SubdomainEditorCommand.IsEnabled = (this._EditorPanel != null);
		}

		private void RefreshSubdomainEditor(object sender, RoutedEventArgs e) {
			// Sets IsChecked rather than IsEnabled, so the check mark tracks whether the subdomain
			// editor is currently open.
			this.SubdomainEditorCommand.IsChecked = ((this._EditorPanel != null) && this._EditorPanel.IsSubdomainEditorOpen());
		}

		/// <summary>
		/// Enabled whenever a model is attached. The caption switches to the unregister text when
		/// GetRegistration returns non-null and otherwise shows the register text, so the same item
		/// both registers and unregisters.
		/// </summary>
		private void UpdateRegister(object sender, EventArgs e) {
			this.LicenseServerCommand.IsEnabled = (this._Model != null);
			this.LicenseServerCommand.Header = (((this._Model != null) && (this._Model.GetRegistration() != null)) ? unregisterText : registerText);
		}

		private void UpdateStart(object sender, EventArgs e) {
			// Start and Stop read the same CanRun value with opposite signs, so while a simulation
			// is attached exactly one of them is enabled; with none attached, both are disabled.
			this.StartSimulationCommand.IsEnabled = ((this._Simulation != null) && !this._Simulation.CanRun());
		}

		private void UpdateStop(object sender, EventArgs e) {
			this.StopSimulationCommand.IsEnabled = ((this._Simulation != null) && this._Simulation.CanRun());
		}

		private void UpdateGenerate(object sender, EventArgs e) {
			// Generate follows the simulation's export ability and is refreshed by its export
			// event.
			this.GenerateReportCommand.IsEnabled = ((this._Simulation != null) && this._Simulation.CanExport());
		}

		private void UpdateDescribe(object sender, EventArgs e) {
			// Describe follows CanExportApplication and is refreshed by the export-application
			// event.
			this.DescribeCommand.IsEnabled = ((this._Simulation != null) && this._Simulation.CanExportApplication());
		}

		private void UpdateExportApplication(object sender, EventArgs e) {
			// Export Application is enabled only while the simulation reports that it is
			// simulating.
			this.ExportApplicationCommand.IsEnabled = ((this._Simulation != null) && this._Simulation.IsSimulating());
		}

		private void UpdateSubdomainMenu(object sender, EventArgs e) {
			// Assigns null on detach, so the subdomain submenu never keeps a form the main menu
			// has released.
			this.SubdomainMenuItem.Project = this._ParentForm;
		}

		/// <summary>
		/// Every click handler checks the one service it calls and does nothing when it is null, so
		/// a click that arrives after detach is ignored.
		/// </summary>
		private void NewModel_Click(object sender, RoutedEventArgs e) {
			if ((_File != null)) {
				_File.RequestNew();
			}
		}

		private void NewDiagram_Click(object sender, RoutedEventArgs e) {
			if ((_ParentForm != null)) {
				// Checks only the form; the new page is added through the form's SecondaryDiagram
				// rather than through the cached diagram command set.
				_ParentForm.SecondaryDiagram.NewPage();
			}
		}

		private void Open_Click(object sender, RoutedEventArgs e) {
			if ((_File != null)) {
				_File.Open();
			}
		}

		private void Save_Click(object sender, RoutedEventArgs e) {
			if ((_File != null)) {
				_File.Save();
			}
		}

		private void SaveAs_Click(object sender, RoutedEventArgs e) {
			if ((_File != null)) {
				_File.SaveAs();
			}
		}

		private void Export_Click(object sender, RoutedEventArgs e) {
			if ((_Diagram != null)) {
				// The export receives the attached form, presumably as the owner for any UI it
				// shows.
				_Diagram.Export(_ParentForm);
			}
		}

		private void ZoomOut_Click(object sender, RoutedEventArgs e) {
			if ((_Diagram != null)) {
				_Diagram.NavigateLast();
			}
		}

		private void ZoomIn_Click(object sender, RoutedEventArgs e) {
			if ((_Diagram != null)) {
				_Diagram.NavigateFirst();
			}
		}

		private void EquationEditor_Click(object sender, RoutedEventArgs e) {
			if ((_EditorPanel != null)) {
				// Toggles the editor by reading its current open state and writing the opposite;
				// the item's enabled state is refreshed the next time Window opens.
				this._EditorPanel.SetEquationEditorOpen(!(this._EditorPanel.IsEquationEditorOpen()));
			}
		}

		private void PlotEditor_Click(object sender, RoutedEventArgs e) {
			if ((_EditorPanel != null)) {
				this._EditorPanel.SetPlotEditorOpen(!(this._EditorPanel.IsPlotEditorOpen()));
			}
		}

		private void SubdomainEditor_Click(object sender, RoutedEventArgs e) {
			if ((_EditorPanel != null)) {
				// The same read-and-invert toggle; the check mark is refreshed by
				// RefreshSubdomainEditor when the Window menu next opens.
				this._EditorPanel.SetSubdomainEditorOpen(!(this._EditorPanel.IsSubdomainEditorOpen()));
			}
		}

		private void HelpTopic_Click(object sender, RoutedEventArgs e) {
			if ((_Help != null)) {
				_Help.OpenDocumentation();
			}
		}

		private void SendFeedback_Click(object sender, RoutedEventArgs e) {
			if ((_Help != null)) {
				_Help.SendFeedbackEmail();
			}
		}

		private void Register_Click(object sender, RoutedEventArgs e) {
			if ((_Model != null)) {
				// The model flips its registration itself; the caption and enabled state follow
				// through the registration event, which calls UpdateRegister.
				_Model.ToggleRegistration();
			}
		}

		private void About_Click(object sender, RoutedEventArgs e) {
			if ((_Help != null)) {
				_Help.ShowHelp();
			}
		}

		private void Start_Click(object sender, RoutedEventArgs e) {
			if ((_Simulation != null)) {
				_Simulation.RequestClose();
			}
		}

		private void Stop_Click(object sender, RoutedEventArgs e) {
			if ((_Simulation != null)) {
				_Simulation.RequestRun();
			}
		}

		private void Generate_Click(object sender, RoutedEventArgs e) {
			if ((_Simulation != null)) {
				_Simulation.Generate();
			}
		}

		private void Describe_Click(object sender, RoutedEventArgs e) {
			if ((_Simulation != null)) {
				_Simulation.Describe();
			}
		}

		private void Parameters_Click(object sender, RoutedEventArgs e) {
			if ((_Simulation != null)) {
				// Parameters has no enabled-state logic; it is usable whenever it is clicked, and
				// it does nothing only if no simulation is attached.
				_Simulation.EditParameters();
			}
		}

		private void ExportApplication_Click(object sender, RoutedEventArgs e) {
			if ((_Simulation != null)) {
				// Starts the folder selection for the application export; the export itself is
				// left to the simulation service.
				_Simulation.BeginSelectFolder();
			}
		}

		/// <summary>
		/// Runs only while a form is attached, because the subscription exists only then. When the
		/// panel manager reports an exclusive element, New, its two subitems, Open and Start are
		/// disabled, and they are re-enabled once the exclusive element is null again.
		/// </summary>
		private void OnExclusiveChanged(object sender, EventArgs e) {
			// Example: with an exclusive element set, enable is false and all five items go
			// disabled; a later UpdateOpen or UpdateStart call can re-enable Open or Start because
			// it ignores this state.
			bool enable = (this._PanelManager.ExclusiveElement == null);
			this.NewMenuItem.IsEnabled = enable;
			this.CommandNewModel.IsEnabled = enable;
			this.CommandNewDiagram.IsEnabled = enable;
			this.open.IsEnabled = enable;
			this.StartSimulationCommand.IsEnabled = enable;
        }
        
        #endregion Methods
    }
    
    #endregion Project Main Menu
}
