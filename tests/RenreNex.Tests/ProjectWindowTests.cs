/*
 * Drives the project window headlessly under Avalonia: opening, closing, saving, exporting and
 * reopening projects, renaming, moving and deleting pages, the parameters popup, undo and redo,
 * the Help menu and stopping a run. Most tests build a window through OpenWindow and answer the
 * popups the ProjectForm shows by raising click events on their buttons. File pickers are replaced
 * through reflection, either by the Picker proxy, which answers with a fixed path, or by
 * Avalonia's own managed dialog; both answer on a later dispatcher turn, so the tests run pending
 * jobs before checking. Tests that write files use fresh temp paths and delete them in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Collections;
using RenreNex.UI.Documents;
using RenreNex.UI.Projects;
using RenreNex.UI.Utils;
using Xunit;

namespace RenreNex.Tests
{
    public class ProjectWindowTests
    {
        /// <summary>
        /// Window events are hooked only after Show, and OpenFromArgs with no arguments leaves the
        /// start project, which the tests below find with three pages, Diagram_1 to Diagram_3.
        /// </summary>
        private static (ProjectForm, Window) OpenWindow()
        {
            var form = new ProjectForm();
            var window = new Window { Content = form.RootControl };
            window.Show();
            form.HookWindowEvents();
            form.FileManager.OpenFromArgs(new string[0]);
            return (form, window);
        }

        /// <summary>
        /// The file pickers of a window: each picks the given path once the window's thread has
        /// gone on, as a picker that the user answers does.
        /// </summary>
        public class Picker : DispatchProxy
        {
            /// <summary>
            /// Static, so every proxy answers with the path of the latest Use call; only one path
            /// can be in force at a time.
            /// </summary>
            public static string Path;

            public static void Use(Window window, string path)
            {
                Path = path;
                // Sets the window's private storage provider field directly, so the window's
                // pickers go to this proxy.
                typeof(TopLevel).GetField("_storageProvider", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(window, Create<IStorageProvider, Picker>());
            }

            /// <summary>
            /// One proxy class answers both as IStorageProvider and as IStorageFile, dispatching on
            /// the called member's name: both pickers give back a file proxy for Path, that file
            /// reads and writes Path on disk, and any other member throws NotSupportedException
            /// naming it.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                switch (method.Name)
                {
                    case "SaveFilePickerAsync": return Later(Create<IStorageFile, Picker>());
                    case "OpenFilePickerAsync": return Later<IReadOnlyList<IStorageFile>>(new[] { Create<IStorageFile, Picker>() });
                    case "get_Path": return new Uri(Path);
                    // File.Create truncates any existing file at Path.
                    case "OpenWriteAsync": return Task.FromResult<Stream>(File.Create(Path));
                    // Reads the whole file into memory, so no handle on the file stays open while
                    // the caller reads the stream.
                    case "OpenReadAsync": return Task.FromResult<Stream>(new MemoryStream(File.ReadAllBytes(Path)));
                    case "Dispose": return null;
                }
                throw new NotSupportedException(method.Name);
            }

            private static async Task<T> Later<T>(T value)
            {
                // Task.Yield sends the rest of this method back through the current
                // synchronization context, here the dispatcher, so the value arrives only once
                // queued jobs run; tests call Dispatcher.UIThread.RunJobs for that.
                await Task.Yield();
                return value;
            }
        }

        private static string[] PageNames(ProjectForm form)
        {
            DiagramList pages = form.SimulationState.GetDiagrams();
            // Reads each page's name by index from the project's diagram list.
            return Enumerable.Range(0, pages.Count).Select(i => pages.GetItem(i).GetName().GetText()).ToArray();
        }

        /// <summary>The program's window holds the project window: its menus open, and the toolbar, the tree and the first page are there.</summary>
        [AvaloniaFact]
        public void StartShowsProjectWindow()
        {
            var lifetime = new ClassicDesktopStyleApplicationLifetime();
            var app = new App { ApplicationLifetime = lifetime };
            // Builds the main window through the application's own startup path rather than
            // OpenWindow.
            app.OnFrameworkInitializationCompleted();
            Window window = lifetime.MainWindow;
            window.Show();

            var root = (Grid)window.Content;
            Menu menu = root.Children.OfType<Menu>().Single();
            // Access-key underscores are removed before the headers are compared.
            var headers = menu.Items.Cast<MenuItem>().Select(m => ((string)m.Header).Replace("_", "")).ToArray();
            Assert.Equal(new[] { "File", "Edit", "View", "Simulation", "Window", "Help" }, headers);
            foreach (MenuItem item in menu.Items)
            {
                // Each top menu must open and hold items; it is closed again before the next one
                // is tried.
                item.Open();
                Assert.True(item.IsSubMenuOpen);
                Assert.NotEmpty(item.Items);
                item.Close();
            }
            Assert.NotEmpty(root.Children.OfType<ProjectToolBar>().Single().Children);
            // The first TreeView that has items is the navigation tree; its project node holds one
            // child per page, three here.
            TreeView tree = root.GetLogicalDescendants().OfType<TreeView>().First(t => t.ItemCount > 0);
            var project = (TreeViewItem)tree.Items[0];
            Assert.Equal(3, project.ItemCount);
            TabControl tabs = root.GetLogicalDescendants().OfType<TabControl>().First();
            Assert.Equal(0, tabs.SelectedIndex);
        }

        /// <summary>After a change, New model asks to save; No gives the new, empty model.</summary>
        [AvaloniaFact]
        public void NewModelAfterChangeAsksToSave()
        {
            var (form, window) = OpenWindow();
            // Unmodified, so closing asks nothing and leaves an empty model without pages.
            form.FileManager.CloseProject();
            Assert.Null(form.Popup.GetContent());
            Assert.Empty(PageNames(form));

            // Adding a page marks the project modified, so the second close asks to save.
            form.SecondaryDiagram.CreateNewDiagram();
            form.FileManager.CloseProject();
            var question = Assert.IsType<YesNoControl>(form.Popup.GetContent());
            Assert.True(form.Popup.IsShown());
            question.NoButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

            Assert.Empty(PageNames(form));
            // The title falls back to Untitled once no file is named.
            Assert.Equal("Untitled - RenreNex", window.Title);
            Assert.False(form.Simulation.HasAnyModification());
        }

        /// <summary>The project saved to a .qualeto file is read back with the same pages and title, unmodified.</summary>
        [AvaloniaFact]
        public void SavedProjectOpensBackAlike()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qualeto");
            try
            {
                var (form, window) = OpenWindow();
                DiagramList pages = form.SimulationState.GetDiagrams();
                pages.GetItem(1).GetName().SetText("Stocks");
                // Renames the second page and sets the project text, which the title shows before
                // the path.
                form.SimulationState.SetText("Queue");
                Assert.True(form.Simulation.HasAnyModification());
                // The path of an earlier Save as, where Save writes without a picker.
                typeof(ProjectFile).GetField("filePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form.FileManager, path);
                form.FileManager.Save();
                Assert.False(form.Simulation.HasAnyModification());
                // The title reads the project text, then the file path in brackets.
                Assert.Equal("Queue [" + path + "] - RenreNex", window.Title);

                // A second, separate window reads the file, so nothing kept in the first form's
                // memory can satisfy the checks.
                var (other, otherWindow) = OpenWindow();
                other.FileManager.OpenFile(path);
                Assert.Equal(new[] { "Diagram_1", "Stocks", "Diagram_3" }, PageNames(other));
                Assert.Equal("Queue", other.SimulationState.GetText());
                Assert.False(other.Simulation.HasAnyModification());
                // The main tabs follow the opened project: one tab per page.
                Assert.Equal(3, other.MainDiagram.TabControl.ItemCount);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>A page is renamed through its text prompt and deleted after yes; the tabs and the tree follow.</summary>
        [AvaloniaFact]
        public void PagesRenamedAndDeleted()
        {
            var (form, window) = OpenWindow();
            form.MainDiagram.SetSelectedTabIndex(1);
            // Renaming goes through a TextPromptControl in the popup; its OK applies the text set
            // on it.
            form.MainDiagram.RenameActivePage();
            var prompt = Assert.IsType<TextPromptControl>(form.Popup.GetContent());
            prompt.SetText("Flows");
            prompt.GetOkButton().RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Assert.Equal(new[] { "Diagram_1", "Flows", "Diagram_3" }, PageNames(form));
            var tab = (TabItem)form.MainDiagram.TabControl.Items[1];
            // The tab header is a TextBlock and follows the new name.
            Assert.Equal("Flows", ((TextBlock)tab.Header).Text);

            form.MainDiagram.DeleteActivePage();
            var question = Assert.IsType<YesNoControl>(form.Popup.GetContent());
            question.YesButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Assert.Equal(new[] { "Diagram_1", "Diagram_3" }, PageNames(form));
            Assert.Equal(2, form.MainDiagram.TabControl.ItemCount);
            TreeView tree = form.RootControl.GetLogicalDescendants().OfType<TreeView>().First(t => t.ItemCount > 0);
            // The tree's project node drops to two children along with the page.
            Assert.Equal(2, ((TreeViewItem)tree.Items[0]).ItemCount);

            // One Undo brings the deleted page back, still under its new name Flows, since the
            // deletion was the last change.
            form.Simulation.Undo();
            Assert.Equal(new[] { "Diagram_1", "Flows", "Diagram_3" }, PageNames(form));
        }

        /// <summary>Simulation > Parameters sets the specs from the popup; a bad number shows its message and keeps the value.</summary>
        [AvaloniaFact]
        public void ParametersPopupSetsSpecs()
        {
            var (form, window) = OpenWindow();
            form.SimulationPanel.RequestParameters();
            var parameters = Assert.IsType<SelectParameterControl>(form.Popup.GetContent());
            // Values are entered as text; OK parses and applies them.
            parameters.SetStopTime("50");
            parameters.SetIntegrationMethod(global::App.Selection.ViewState.Euler);
            parameters.SetRunCount("3");
            parameters.GetOkButton().RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            // Stop time and method land in the model's specs, while the run count lands in its
            // queue.
            global::App.SimulationSpecs specs = form.Model.Model().Specs();
            Assert.Equal(50.0, specs.StopTime);
            Assert.Equal(global::App.Selection.ViewState.Euler, specs.Method);
            Assert.Equal(3, form.Model.Model().Queue().RunCount);
            Assert.True(form.Simulation.HasAnyModification());

            form.SimulationPanel.RequestParameters();
            parameters = Assert.IsType<SelectParameterControl>(form.Popup.GetContent());
            // Only the start time is touched this time; the message replaces the parameters popup.
            parameters.SetStartTime("zero");
            parameters.GetOkButton().RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Assert.IsType<MessageControl>(form.Popup.GetContent());
            Assert.Equal(0.0, form.Model.Model().Specs().StartTime);

            // One Undo puts StopTime back to 100, so the refused OK left no undo step ahead of the
            // accepted one.
            form.Simulation.Undo();
            Assert.Equal(100.0, form.Model.Model().Specs().StopTime);
        }

        /// <summary>The current page is exported as a project of its own, which opens with that page alone, its elements, links and the variables its graph plots, and the run count of the queue.</summary>
        [AvaloniaFact]
        public async Task ExportedPageOpensAsProject()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qualeto");
            try
            {
                var (form, window) = OpenWindow();
                // Works on the second page, Diagram_2, which becomes the only page of the exported
                // project.
                form.MainDiagram.SetSelectedTabIndex(1);
                var page = (DiagramPage)form.MainDiagram.GetCurrentDocument();
                var stock = new DesignElement("s", DesignTool.Stock, "Stock1");
                var flow = new DesignElement("f", DesignTool.Flow, "Flow1");
                page.GetModel().GetDocument().Entries().Add(stock);
                page.GetModel().GetDocument().Entries().Add(flow);
                // The link runs from flow to stock; the reopened project must still point it at
                // Stock1.
                page.GetModel().GetDocument().Entries().Add(new DesignLink(DesignTool.Link, flow, stock));
                var graph = new DesignElement("g", DesignTool.Graph, "Graph1");
                page.GetModel().GetDocument().Entries().Add(graph);
                // Every entry is completed before the graph's parameters are filled from the
                // element equations below.
                foreach (var entry in page.GetModel().GetDocument().Entries())
                {
                    entry.Complete();
                }
                graph.GetGraph().GetParameters().Add(stock.GetEquation());
                graph.GetGraph().GetParameters().Add(flow.GetEquation());
                form.Model.Model().Queue().RunCount = 3;
                // The page's ExportTitle is what MainDiagram offers for the current page.
                Assert.True(form.MainDiagram.CanExport);
                Assert.Equal(page.ExportTitle, form.MainDiagram.ExportTitle());
                using (var stream = File.Create(path))
                {
                    // ExportTo is awaited inside the using block, so the file is complete and
                    // closed before it is opened.
                    await DiagramPage.ExportTo(page.GetModel(), form.Model.Model(), stream);
                }

                // The same form opens the export, which replaces the start project.
                form.FileManager.OpenFile(path);
                Assert.Equal(new[] { "Diagram_2" }, PageNames(form));
                var entries = form.SimulationState.GetDiagrams().GetItem(0).GetDocument().Entries();
                var elements = entries.OfType<DesignElement>().ToArray();
                Assert.Equal(new[] { "Stock1", "Flow1", "Graph1" }, elements.Select(e => e.GetName()));
                Assert.Equal("Stock1", Assert.Single(entries.OfType<DesignLink>()).To.GetName());
                // The graph's plotted variables must be the read-back element equations, in the
                // order they were added.
                Assert.Equal(new object[] { elements[0].GetEquation(), elements[1].GetEquation() }, elements[2].GetGraph().GetParameters().Cast<object>());
                // The queue's run count travels with the exported page.
                Assert.Equal(3, form.Model.Model().Queue().RunCount);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>An element placed on the page is the last edit: Ctrl+Z takes it off and leaves the project unmodified, Edit > Redo puts it back.</summary>
        [AvaloniaFact]
        public void ElementPlacedIsUndoneAndRedone()
        {
            var (form, window) = OpenWindow();
            // A fixed size, so the overlay point 100,100 lies inside the window.
            window.Width = 1000;
            window.Height = 800;
            var page = (DiagramPage)form.MainDiagram.GetCurrentDocument();
            // Runs pending jobs so the page's view exists before it is cast and used.
            Dispatcher.UIThread.RunJobs();
            var design = (DesignPage)page.View;
            design.ToolBar.SelectTool(DesignTool.Stock);
            // Converts the overlay point to window coordinates, where the mouse events are raised.
            Point at = ((Interaction.CenteringView)design.View).Overlay.TranslatePoint(new Point(100, 100), window).Value;
            // A press and release at one point with the Stock tool places one element.
            window.MouseDown(at, MouseButton.Left);
            window.MouseUp(at, MouseButton.Left);
            var entries = page.GetModel().GetDocument().Entries();
            Assert.Single(entries);
            Assert.True(form.Simulation.HasAnyModification());

            // Ctrl+Z is sent as a physical key with the Control modifier.
            window.KeyPressQwerty(PhysicalKey.Z, RawInputModifiers.Control);
            Assert.Empty(entries);
            // Undoing the only change clears the modified flag too.
            Assert.False(form.Simulation.HasAnyModification());

            // Redo is reached through the Edit menu item's command, found by its header with the
            // access-key underscore.
            MenuItem redo = form.RootControl.GetLogicalDescendants().OfType<MenuItem>().Single(m => (string)m.Header == "_Redo");
            redo.Command.Execute(null);
            Assert.Equal("Stock1", ((DesignElement)Assert.Single(entries)).GetName());
        }

        /// <summary>Help > Topics hands the documentation file that the build placed and Feedback the mail link to the launcher (the headless one opens nothing, so the message says that the document could not be opened, with its path, and names the link); Register is refused and stays offered; About shows the text with no one registered.</summary>
        [AvaloniaFact]
        public void HelpMenuOpensItsTargets()
        {
            var (form, window) = OpenWindow();
            // Finds a menu item anywhere in the form's logical tree by its exact header text.
            Func<string, MenuItem> help = header => form.RootControl.GetLogicalDescendants().OfType<MenuItem>().Single(m => (string)m.Header == header);
            // The popup's first TextBlock holds the shown message.
            Func<string> message = () => form.Popup.GetContent().GetLogicalDescendants().OfType<TextBlock>().First().Text;

            help("_Topics").RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            // The item's result shows only after queued jobs run.
            Dispatcher.UIThread.RunJobs();
            Assert.Equal("The document could not be opened: " + ProjectHelp.DocumentationPath, message());
            // The path in the message must name a file that exists.
            Assert.True(File.Exists(ProjectHelp.DocumentationPath));
            help("_Feedback").RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            Dispatcher.UIThread.RunJobs();
            Assert.StartsWith("mailto:", message());

            help("_Register...").RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            Dispatcher.UIThread.RunJobs();
            Assert.False(form.Model.Registration().IsValid());
            // The refusal is shown in a separate window owned by the main one, not in the popup.
            Assert.Equal("The registration service refused the registration.", Assert.Single(window.OwnedWindows).GetLogicalDescendants().OfType<TextBlock>().First().Text);
            Assert.True(help("_Register...").IsEnabled);

            help("_About").RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            Assert.Contains("Registered to: ---", message());
        }

        /// <summary>The command line opens one file at most; a project that names external modules asks to be trusted, and No starts a new model instead.</summary>
        [AvaloniaFact]
        public void OpeningRefusesManyFilesAndUntrustedModules()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qualeto");
            try
            {
                var (form, window) = OpenWindow();
                // The same path twice is refused before any file is read; the path does not exist
                // yet at this point.
                form.FileManager.OpenFromArgs(new[] { path, path });
                Assert.StartsWith("Too many input files", Assert.IsType<MessageControl>(form.Popup.GetContent()).GetLogicalDescendants().OfType<TextBlock>().First().Text);

                // Names an external module, then saves straight to path through the private
                // filePath field.
                form.Model.Model().RequestedObjects().Add("Tanks.dll");
                typeof(ProjectFile).GetField("filePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form.FileManager, path);
                form.FileManager.Save();

                var (other, otherWindow) = OpenWindow();
                other.FileManager.OpenFromArgs(new[] { path });
                // The module list is already read when the trust question is shown, before any
                // answer.
                Assert.Equal(new[] { "Tanks.dll" }, other.Model.Model().RequestedObjects());
                var question = Assert.IsType<YesNoControl>(other.Popup.GetContent());
                // No discards the whole opened project: the module list is emptied and a new
                // untitled model with no pages takes its place.
                question.NoButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                Assert.Empty(other.Model.Model().RequestedObjects());
                Assert.Empty(PageNames(other));
                Assert.Equal("Untitled - RenreNex", otherWindow.Title);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>A project saved as through the picker keeps the external modules it names, as a save to its path does.</summary>
        [AvaloniaFact]
        public void SavedAsThroughThePickerKeepsTheExternalModules()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qualeto");
            try
            {
                var (form, window) = OpenWindow();
                form.Model.Model().RequestedObjects().Add("Tanks.dll");
                // From here the window's Save as picker answers with path.
                Picker.Use(window, path);
                form.FileManager.SaveAs();
                // The proxy answers on a later dispatcher turn, so the save completes only after
                // queued jobs run.
                Dispatcher.UIThread.RunJobs();
                // No popup means no error was shown for the save.
                Assert.Null(form.Popup.GetContent());

                var (other, otherWindow) = OpenWindow();
                other.FileManager.OpenFile(path);
                // The module names saved through the picker are read back by a separate window.
                Assert.Equal(new[] { "Tanks.dll" }, other.Model.Model().RequestedObjects());
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>The navigation tree's menu deletes the page chosen in the tree, after yes, and moves a page down; the tabs follow.</summary>
        [AvaloniaFact]
        public void TreeMenuDeletesAndMovesItsPage()
        {
            var (form, window) = OpenWindow();
            TreeView tree = form.RootControl.GetLogicalDescendants().OfType<TreeView>().First(t => t.ItemCount > 0);
            // Selects the page at index under the project node, opens the tree's context menu on
            // the tree and clicks the item with the given header.
            Action<int, string> click = (index, header) =>
            {
                tree.SelectedItem = ((TreeViewItem)tree.Items[0]).Items[index];
                tree.ContextMenu.Open(tree);
                tree.ContextMenu.Items.OfType<MenuItem>().Single(m => (string)m.Header == header).RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            };

            // Deletes Diagram_3, the third page, after Yes.
            click(2, "Delete");
            Assert.IsType<YesNoControl>(form.Popup.GetContent()).YesButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Assert.Equal(new[] { "Diagram_1", "Diagram_2" }, PageNames(form));

            // Moving the first page down swaps it with the second.
            click(0, "Move down");
            Assert.Equal(new[] { "Diagram_2", "Diagram_1" }, PageNames(form));
            // The tab selected afterwards is the moved page; its header shows Diagram 1 with a
            // space, while the page name keeps the underscore.
            Assert.Equal("Diagram 1", ((TextBlock)((TabItem)form.MainDiagram.TabControl.Items[form.MainDiagram.GetSelectedTabIndex()]).Header).Text);
        }

        /// <summary>The tab menu's move items follow the tab chosen: the chosen page is moved right, then left, and stays chosen.</summary>
        [AvaloniaFact]
        public void TabMenuMovesTheChosenPage()
        {
            var (form, window) = OpenWindow();
            TabControl tabs = form.MainDiagram.TabControl;
            Func<string, MenuItem> item = header => tabs.ContextMenu.Items.OfType<MenuItem>().Single(m => (string)m.Header == header);

            // The menu items act on the chosen tab, index 1 here.
            tabs.SelectedIndex = 1;
            Assert.True(item("Move to the right").IsEnabled);
            item("Move to the right").RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            // Moving Diagram_2 right from index 1 gives order 1, 3, 2; the selection follows to
            // index 2, the last tab, where moving right is disabled.
            Assert.Equal(new[] { "Diagram_1", "Diagram_3", "Diagram_2" }, PageNames(form));
            Assert.Equal(2, tabs.SelectedIndex);
            Assert.False(item("Move to the right").IsEnabled);

            // Two moves left take it from index 2 to 1 to 0: order 1, 2, 3, then 2, 1, 3, and at
            // the first tab moving left is disabled.
            item("Move to the left").RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            item("Move to the left").RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            Assert.Equal(new[] { "Diagram_2", "Diagram_1", "Diagram_3" }, PageNames(form));
            Assert.False(item("Move to the left").IsEnabled);
        }

        /// <summary>Closing a modified project asks first; No closes the window, Yes saves through the picker and then closes it.</summary>
        [AvaloniaFact]
        public void ClosingModifiedProjectAsksToSave()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qualeto");
            try
            {
                var (form, window) = OpenWindow();
                form.SecondaryDiagram.CreateNewDiagram();
                // Close is held back while the save question is open, so the window stays visible.
                window.Close();
                Assert.True(window.IsVisible);
                Assert.IsType<YesNoControl>(form.Popup.GetContent()).NoButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                Assert.False(window.IsVisible);

                (form, window) = OpenWindow();
                // A fresh window for the Yes path; its pickers answer with path.
                Picker.Use(window, path);
                form.SecondaryDiagram.CreateNewDiagram();
                window.Close();
                Assert.IsType<YesNoControl>(form.Popup.GetContent()).YesButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                // Yes saves through the picker, which answers on a later turn, so jobs run before
                // the close can be seen.
                Dispatcher.UIThread.RunJobs();
                Assert.False(window.IsVisible);
                Assert.True(File.Exists(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>Yes through Avalonia's own picker window (a desktop's without GTK): a cancelled picker leaves the window open, a picked file is written and the program ends, no window left to stop it.</summary>
        [AvaloniaFact]
        public void YesThroughThePickerWindowEndsTheProgram()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qualeto");
            var lifetime = new ClassicDesktopStyleApplicationLifetime();
            // BeforeInit is a non-public lifetime method, run through reflection before the app
            // initialises with this lifetime.
            typeof(ClassicDesktopStyleApplicationLifetime).GetMethod("BeforeInit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lifetime, null);
            try
            {
                new App { ApplicationLifetime = lifetime }.OnFrameworkInitializationCompleted();
                Window window = lifetime.MainWindow;
                window.Show();
                // Puts an instance of Avalonia's internal ManagedStorageProvider, made by
                // reflection with the window and no options, in the window's storage provider
                // field, so pickers open as windows owned by the main one.
                typeof(TopLevel).GetField("_storageProvider", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(window, Activator.CreateInstance(typeof(Avalonia.Dialogs.ManagedFileDialogOptions).Assembly.GetType("Avalonia.Dialogs.ManagedStorageProvider"), window, null));
                // The shutdown is stopped here, so that the test's dispatcher goes on; a window left open would stop it too.
                Window[] left = null;
                lifetime.ShutdownRequested += (sender, e) => { left = lifetime.Windows.ToArray(); e.Cancel = true; };
                // Clicks the first item of the tab control's context menu; the close below then
                // expects a save question, so this click has modified the project.
                window.GetLogicalDescendants().OfType<TabControl>().First().ContextMenu.Items.OfType<MenuItem>().First().RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                Action<string> closeAndPick = button =>
                {
                    window.Close();
                    // Here the question is the content of a window of its own in the lifetime's
                    // list, not a popup of the form.
                    lifetime.Windows.Select(w => w.Content).OfType<YesNoControl>().Single().YesButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    Dispatcher.UIThread.RunJobs();
                    // The picker is the only window owned by the main window.
                    Window picker = window.OwnedWindows.Single();
                    // Types the path into the picker's last text box, then runs the command of the
                    // button labelled by the argument.
                    picker.GetVisualDescendants().OfType<TextBox>().Last().Text = path;
                    picker.GetVisualDescendants().OfType<Button>().Single(b => (b.Content as string) == button).Command.Execute(null);
                    Dispatcher.UIThread.RunJobs();
                };
                closeAndPick("Cancel");
                Assert.True(window.IsVisible);
                Assert.False(File.Exists(path));
                // Cancel leaves the window open with no file written, and no shutdown was
                // requested.
                Assert.Null(left);

                closeAndPick("OK");
                Assert.True(File.Exists(path));
                Assert.False(window.IsVisible);
                // OK writes the file, closes the window and requests shutdown with no windows left
                // in the lifetime.
                Assert.Empty(left);
            }
            finally
            {
                // Disposes the lifetime even when an assertion fails.
                lifetime.Dispose();
                File.Delete(path);
            }
        }

        /// <summary>The Yes of New and of Open waits for the save through the picker, then gives the new model and the open picker.</summary>
        [AvaloniaFact]
        public void YesSavesThroughThePickerBeforeNewAndOpen()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qualeto");
            try
            {
                var (form, window) = OpenWindow();
                // Every picker of this window answers with path, both for the save before New and
                // for the open after Yes.
                Picker.Use(window, path);
                form.SecondaryDiagram.CreateNewDiagram();
                form.FileManager.CloseProject();
                Assert.IsType<YesNoControl>(form.Popup.GetContent()).YesButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                Dispatcher.UIThread.RunJobs();
                // After the save, New leaves an empty model and the file exists.
                Assert.Empty(PageNames(form));
                Assert.True(File.Exists(path));

                // The new page in the empty model is Diagram_1, and the project is modified again.
                form.SecondaryDiagram.CreateNewDiagram();
                form.FileManager.Open();
                Assert.IsType<YesNoControl>(form.Popup.GetContent()).YesButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                Dispatcher.UIThread.RunJobs();
                // Yes saves the one-page model to path, then Open's picker gives the same path, so
                // the project read back has only Diagram_1 and is unmodified.
                Assert.Equal(new[] { "Diagram_1" }, PageNames(form));
                Assert.False(form.Simulation.HasAnyModification());
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>A file that is not a project fails to open: after the message a new model stands under no file's name, Save all leaves the old file alone, and edits are recorded.</summary>
        [AvaloniaFact]
        public void FailedOpenLeavesTheOldFileAlone()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qualeto");
            string bad = Path.ChangeExtension(path, ".txt");
            try
            {
                var (form, window) = OpenWindow();
                typeof(ProjectFile).GetField("filePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form.FileManager, path);
                // Saves the start project to path and keeps its bytes to compare later.
                form.FileManager.Save();
                byte[] saved = File.ReadAllBytes(path);
                File.WriteAllText(bad, "not a project");

                // A text file is not a project: opening it shows a message and leaves an untitled
                // model without a file path.
                form.FileManager.OpenFile(bad);
                Assert.IsType<MessageControl>(form.Popup.GetContent());
                Assert.Equal("Untitled - RenreNex", window.Title);
                // With no file path, Save must not touch the earlier file, whose bytes stay the
                // same.
                form.FileManager.Save();
                Assert.Equal(saved, File.ReadAllBytes(path));
                form.SecondaryDiagram.CreateNewDiagram();
                // The new model still records edits in the undo history.
                Assert.True(form.Simulation.CanUndo);
            }
            finally
            {
                File.Delete(path);
                File.Delete(bad);
            }
        }

        /// <summary>A project saved as into a folder with a space in its name bears the folder's name, and Ctrl+S writes it there again.</summary>
        [AvaloniaFact]
        public void SavedIntoFolderWithSpaceSavesAgain()
        {
            // The folder name contains a space, and the title must show the path with that space
            // after the picker has handed it over as a Uri.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + " my dir");
            string path = Path.Combine(folder, "model.qualeto");
            Directory.CreateDirectory(folder);
            try
            {
                var (form, window) = OpenWindow();
                Picker.Use(window, path);
                form.FileManager.SaveAs();
                Dispatcher.UIThread.RunJobs();
                Assert.Equal("Untitled [" + path + "] - RenreNex", window.Title);

                form.SecondaryDiagram.CreateNewDiagram();
                // Ctrl+S saves to the same path with no picker or popup, clearing the modified
                // flag.
                window.KeyPressQwerty(PhysicalKey.S, RawInputModifiers.Control);
                Assert.False(form.Simulation.HasAnyModification());
                Assert.Null(form.Popup.GetContent());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>Closing the window stops the run going on.</summary>
        [AvaloniaFact]
        public void ClosingStopsTheRun()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qualeto");
            try
            {
                var (form, window) = OpenWindow();
                var stock = new DesignElement("s", DesignTool.Stock, "Stock1");
                ((DiagramPage)form.MainDiagram.GetCurrentDocument()).GetModel().GetDocument().Entries().Add(stock);
                stock.Complete();
                stock.GetEquation().SetEquation("100");
                // Stop time 1e6 with a step of 100 gives 10,000 steps per run, and 1000 runs give
                // 10,000,000 steps, so the run is still going when the window closes.
                form.Model.Model().Specs().StopTime = 1e6;
                form.Model.Model().Specs().DTime = 100;
                form.Model.Model().Queue().RunCount = 1000;
                typeof(ProjectFile).GetField("filePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form.FileManager, path);
                // Saved first, so the project is unmodified and Close is not held back by a save
                // question.
                form.FileManager.Save();
                form.SimulationPanel.TryStartSimulation();
                // Waits up to 50 times 100 ms, running dispatcher jobs each time, until the panel
                // allows reset.
                for (int i = 0; i < 50 && !form.SimulationPanel.IsResetAllowed; i++)
                {
                    Thread.Sleep(100);
                    Dispatcher.UIThread.RunJobs();
                }
                Assert.True(form.SimulationPanel.IsResetAllowed);

                window.Close();
                // Waits up to 30 times 100 ms without running dispatcher jobs, so the job has to
                // stop on its own after Close.
                for (int i = 0; i < 30 && form.Model.ModelSource.Job.IsRunning; i++)
                {
                    Thread.Sleep(100);
                }
                Assert.False(form.Model.ModelSource.Job.IsRunning);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
