/*
 * Drives the project window in a headless Avalonia window and checks what its design canvas and
 * editors leave in the model. OpenPage shows a ProjectForm opened with no arguments and returns
 * its selected diagram page and canvas. Click and Drag send pointer events at canvas coordinates,
 * ClickWindowMenu raises a menu item, and the editor forms are read from the form's private fields
 * by reflection. Reopened saves the model to memory and reads it into a new ProjectModel, and Undo
 * and Redo on form.Simulation check the history.
 */
using System.Linq;
using System.IO;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using App;
using Collections;
using Documents;
using RenreNex.UI.Documents;
using RenreNex.UI.Projects;
using App.Selection;
using Xunit;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;

namespace RenreNex.Tests
{
    /// <summary>
    /// The internal helpers are also called from ChartNodeTests, so the page they build and their
    /// signatures are shared by both test classes.
    /// </summary>
    public class DiagramPageTests
    {
        /// <summary>
        /// The window is shown before HookWindowEvents and before the project opens, and RunJobs
        /// runs what the opening posted, so the caller starts after that work has run.
        /// </summary>
        internal static (ProjectForm, Window, DiagramPage, DesignPage) OpenPage()
        {
            var form = new ProjectForm();
            var window = new Window { Width = 1000, Height = 800, Content = form.RootControl };
            window.Show();
            form.HookWindowEvents();
            form.FileManager.OpenFromArgs(new string[0]);
            // The cast throws if the selected project is not a diagram page; the canvas is that
            // page's view, cast to DesignPage.
            var page = (DiagramPage)form.MainDiagram.SelectedProject;
            Dispatcher.UIThread.RunJobs();
            return (form, window, page, (DesignPage)page.View);
        }

        /// <summary>Clicks the window's menu item whose header starts with the given text.</summary>
        internal static void ClickWindowMenu(ProjectForm form, string header)
        {
            // Underscores are removed before matching, so a header with an access-key underscore
            // still starts with the plain text. Single throws when no header, or more than one,
            // starts with it.
            form.RootControl.GetLogicalDescendants().OfType<MenuItem>().Single(m => m.Header is string h && h.Replace("_", "").StartsWith(header)).RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(MenuItem.ClickEvent));
        }

        /// <summary>
        /// Points are in the coordinates of the canvas overlay and are translated to the window;
        /// Value throws if the overlay is not under the window.
        /// </summary>
        internal static void Click(Window window, DesignPage design, double x, double y)
        {
            Point at = ((Interaction.CenteringView)design.View).Overlay.TranslatePoint(new Point(x, y), window).Value;
            window.MouseMove(at);
            window.MouseDown(at, MouseButton.Left);
            window.MouseUp(at, MouseButton.Left);
        }

        /// <summary>
        /// A drag is one move to the start, a press, one move to the end and a release, with no
        /// points in between.
        /// </summary>
        private static void Drag(Window window, DesignPage design, double x, double y, double toX, double toY)
        {
            Point at = ((Interaction.CenteringView)design.View).Overlay.TranslatePoint(new Point(x, y), window).Value;
            Point to = ((Interaction.CenteringView)design.View).Overlay.TranslatePoint(new Point(toX, toY), window).Value;
            window.MouseMove(at);
            window.MouseDown(at, MouseButton.Left);
            window.MouseMove(to);
            window.MouseUp(to, MouseButton.Left);
        }

        /// <summary>On the page canvas of the project window, a design tool places its element, the pointer moves it, the link tool connects two elements, and the elements and links are kept in the saved project.</summary>
        [AvaloniaFact]
        public void ElementsArePlacedMovedAndConnectedOnThePage()
        {
            var (form, window, page, design) = OpenPage();
            // The document's entries are read again after each step, so the asserts see its
            // current contents.
            Document document = page.GetModel().GetDocument();

            design.ToolBar.SelectTool(DesignTool.Stock);
            // A click with a design tool places its element with its frame's top left at the
            // click; the drag below finds the stock at (100, 100) before moving it.
            Click(window, design, 100, 100);
            design.ToolBar.SelectTool(DesignTool.Auxiliary);
            Click(window, design, 300, 100);
            var stock = Assert.IsType<DesignElement>(document.Entries().First());
            // Names are the element's kind followed by a count: Stock1, Auxiliary1.
            Assert.Equal(new[] { "Stock1", "Auxiliary1" }, document.Entries().Cast<DesignElement>().Select(e => e.GetName()));
            // Placing hands the tool bar back to the pointer.
            Assert.Equal(DesignTool.Pointer, design.ToolBar.SelectedTool);

            // Pressing at (110, 110) inside the stock and releasing at (160, 150) moves it by (50,
            // 40), from (100, 100) to (150, 140).
            Drag(window, design, 110, 110, 160, 150);
            Assert.Equal((150.0, 140.0), (stock.Frame.Left(), stock.Frame.Top()));
            // Pressing the stock also makes its equation the page's active diagram.
            Assert.Same(stock.GetEquation(), page.ActiveDiagram);

            design.ToolBar.SelectTool(DesignTool.Link);
            // With the link tool the same gesture links the stock, pressed at its new place, to
            // the auxiliary released on at (310, 110). The link is appended as the document's last
            // entry, and the stock does not move.
            Drag(window, design, 160, 150, 310, 110);
            var link = Assert.IsType<DesignLink>(document.Entries().Last());
            Assert.Equal(("Stock1", "Auxiliary1"), (link.From.GetName(), link.To.GetName()));
            Assert.Equal((150.0, 140.0), (stock.Frame.Left(), stock.Frame.Top()));

            // The save keeps the order of the elements, the moved frame and the link's end.
            var model = Reopened(form);
            Document reopened = model.LibraryObjects().GetItem(0).GetDocument();
            Assert.Equal(new[] { "Stock1", "Auxiliary1" }, reopened.Entries().OfType<DesignElement>().Select(e => e.GetName()));
            Assert.Equal((150.0, 140.0), (reopened.Entries().OfType<DesignElement>().First().Frame.Left(), reopened.Entries().OfType<DesignElement>().First().Frame.Top()));
            Assert.Equal("Auxiliary1", Assert.Single(reopened.Entries().OfType<DesignLink>()).To.GetName());
        }

        /// <summary>The edit commands act on the canvas selection; deleting an element takes its links with it; zoom scales the canvas.</summary>
        [AvaloniaFact]
        public void EditCommandsAndZoomActOnTheCanvas()
        {
            var (form, window, page, design) = OpenPage();
            // As a ControlAdapter, the main diagram gives the copy, paste, cut, delete, select-all
            // and zoom commands.
            var table = (ControlAdapter)form.MainDiagram;
            Document document = page.GetModel().GetDocument();
            design.ToolBar.SelectTool(DesignTool.Stock);
            Click(window, design, 100, 100);
            design.ToolBar.SelectTool(DesignTool.Flow);
            Click(window, design, 300, 100);
            design.ToolBar.SelectTool(DesignTool.Link);
            // The link from the stock at (100, 100) to the flow at (300, 100) is the third entry.
            Drag(window, design, 110, 110, 305, 105);
            Assert.Equal(3, document.Entries().Count);

            // The click inside the stock selects only it, so the copy holds one element and no
            // link.
            Click(window, design, 110, 110);
            Assert.True(table.CanCopy);
            table.Copy();
            table.Paste();
            Assert.Equal(4, document.Entries().Count);
            // The copy lands at (110, 110), ten units right and down of the original at (100,
            // 100).
            Assert.Equal((110.0, 110.0), (((DesignElement)document.Entries().Last()).Frame.Left(), ((DesignElement)document.Entries().Last()).Frame.Top()));

            // The copy takes the next free number of its kind, Stock2.
            Assert.Equal("Stock2", ((DesignElement)document.Entries().Last()).GetName());

            // (105, 105) lies inside the original stock but before the copy's corner at (110,
            // 110). Deleting it also removes its link, leaving Flow1 and Stock2; Cast would throw
            // if a link were left.
            Click(window, design, 105, 105);
            table.Delete();
            Assert.Equal(new[] { "Flow1", "Stock2" }, document.Entries().Cast<DesignElement>().Select(e => e.GetName()));

            // Select all and cut empty the document, and paste puts both elements back.
            table.SelectAll();
            table.Cut();
            Assert.Empty(document.Entries());
            table.Paste();
            Assert.Equal(2, document.Entries().Count);

            // One ZoomIn sets the canvas scale to 1.25.
            table.ZoomIn();
            Assert.Equal(1.25, design.View.Zoom.Scale);
        }

        /// <summary>Clicking an element enables the toolbar's Cut, Copy and Delete, which act on it.</summary>
        [AvaloniaFact]
        public void ToolbarEditButtonsFollowTheSelection()
        {
            var (form, window, page, design) = OpenPage();
            Document document = page.GetModel().GetDocument();
            design.ToolBar.SelectTool(DesignTool.Stock);
            Click(window, design, 100, 100);
            // The toolbar's edit buttons are found by their tooltips; these asserts read
            // IsHitTestVisible as whether a button is on.
            var toolbar = form.RootControl.GetLogicalDescendants().OfType<ProjectToolBar>().Single();
            Button[] buttons = new[] { "Cut", "Copy", "Delete" }.Select(tip => toolbar.Children.OfType<Button>().Single(b => (string)ToolTip.GetTip(b) == tip)).ToArray();
            // A newly placed element is not selected, so all three buttons are off.
            Assert.DoesNotContain(buttons, b => b.IsHitTestVisible);

            Click(window, design, 110, 110);
            Assert.All(buttons, b => Assert.True(b.IsHitTestVisible));
            // buttons[1] is Copy, after which Paste is possible. buttons[2] is Delete, which
            // empties the page and with it the selection, so the buttons turn off again.
            buttons[1].RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
            Assert.True(form.MainDiagram.CanPaste);
            buttons[2].RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
            Assert.Empty(document.Entries());
            Assert.DoesNotContain(buttons, b => b.IsHitTestVisible);
        }

        /// <summary>A graph pasted with the variables it plots plots their pasted copies; a graph pasted alone plots the originals.</summary>
        [AvaloniaFact]
        public void PastedGraphPlotsThePastedVariables()
        {
            var (form, window, page, design) = OpenPage();
            var table = (ControlAdapter)form.MainDiagram;
            // entries is the document's own list, so it shows the pasted elements without being
            // read again.
            var entries = page.GetModel().GetDocument().Entries();
            design.ToolBar.SelectTool(DesignTool.Stock);
            Click(window, design, 100, 100);
            design.ToolBar.SelectTool(DesignTool.Auxiliary);
            Click(window, design, 300, 100);
            design.ToolBar.SelectTool(DesignTool.Graph);
            Click(window, design, 100, 300);
            var originals = entries.Cast<DesignElement>().ToArray();
            // The graph plots both variables through its parameters, in the order stock,
            // auxiliary.
            originals[2].GetGraph().GetParameters().Add(originals[0].GetEquation());
            originals[2].GetGraph().GetParameters().Add(originals[1].GetEquation());

            table.SelectAll();
            table.Copy();
            table.Paste();
            // The paste appends the three copies after the three originals in the same order, so
            // Skip(3) gives the copied stock, auxiliary and graph.
            var pasted = entries.Cast<DesignElement>().Skip(3).ToArray();
            Assert.Equal(new object[] { pasted[0].GetEquation(), pasted[1].GetEquation() }, pasted[2].GetGraph().GetParameters().Cast<object>());

            // (105, 305) lies inside the original graph placed at (100, 300). Copied and pasted
            // alone, that graph's copy plots the original variables.
            Click(window, design, 105, 305);
            table.Copy();
            table.Paste();
            Assert.Equal(new object[] { originals[0].GetEquation(), originals[1].GetEquation() }, ((DesignElement)entries.Last()).GetGraph().GetParameters().Cast<object>());
        }

        /// <summary>A pasted selection keeps the links between its elements, and its equations name the pasted copies; undo takes the whole paste back.</summary>
        [AvaloniaFact]
        public void PastedSelectionKeepsItsLinksAndNamesItsCopies()
        {
            var (form, window, page, design) = OpenPage();
            var table = (ControlAdapter)form.MainDiagram;
            var entries = page.GetModel().GetDocument().Entries();
            design.ToolBar.SelectTool(DesignTool.Stock);
            Click(window, design, 100, 100);
            design.ToolBar.SelectTool(DesignTool.Flow);
            Click(window, design, 300, 100);
            design.ToolBar.SelectTool(DesignTool.Auxiliary);
            Click(window, design, 300, 300);
            // The link tool is chosen again before each drag. The drags run from the stock to the
            // flow at y 105 and to the auxiliary at y 305.
            foreach (double y in new[] { 105.0, 305.0 })
            {
                design.ToolBar.SelectTool(DesignTool.Link);
                Drag(window, design, 110, 110, 305, y);
            }
            // The last element is Auxiliary1; its equation names Stock1, so the paste can be
            // checked for renaming.
            entries.OfType<DesignElement>().Last().GetEquation().SetEquation("Stock1 * 0.5");

            table.SelectAll();
            table.Copy();
            table.Paste();
            var reopened = Reopened(form).LibraryObjects().GetItem(0).GetDocument().Entries();
            // Links are compared as sorted text, so their order in the document does not matter.
            // The copies link Stock2 to Flow2 and Auxiliary2, not to the originals.
            Assert.Equal(new[] { "Stock1 Auxiliary1", "Stock1 Flow1", "Stock2 Auxiliary2", "Stock2 Flow2" }, reopened.OfType<DesignLink>().Select(l => l.From.GetName() + " " + l.To.GetName()).OrderBy(l => l));
            // The pasted auxiliary's equation names the pasted stock.
            Assert.Equal("Stock2 * 0.5", reopened.OfType<DesignElement>().Last().GetEquation().GetEquation());
            // The fourth element, Stock2, has Flow2 as its only flow on the Right side.
            Assert.Equal("Flow2", reopened.OfType<DesignElement>().ElementAt(3).GetStock().GetConnections().GetFlows(global::Domain.Alignment.Right).Single().GetName().ToString());

            // One Undo takes back the whole paste, leaving five entries: three elements and two
            // links.
            form.Simulation.Undo();
            Assert.Equal(5, entries.Count);
        }

        /// <summary>A selected graph opens the plot editor on its plot; Cancel puts the plot back, OK keeps the edits, the plot is saved with the page, and the edit is undone and redone.</summary>
        [AvaloniaFact]
        public void PlotEditorEditsTheSelectedGraph()
        {
            var (form, window, page, design) = OpenPage();
            design.ToolBar.SelectTool(DesignTool.Graph);
            Click(window, design, 100, 100);
            Click(window, design, 120, 120);
            // The second click selects the placed graph; Assert.Single also checks that no second
            // graph was placed.
            var graph = (DesignElement)Assert.Single(page.GetModel().GetDocument().Entries());
            Assert.True(graph.IsSelected());
            var table = (ControlAdapter)form.MainDiagram;
            ClickWindowMenu(form, "Plot");
            Dispatcher.UIThread.RunJobs();
            // The plot editor's form is the private editPlotForm field, read by reflection after
            // RunJobs has let the menu open it.
            var plotForm = (RenreNex.UI.Graphs.PlotForm)typeof(ProjectForm).GetField("editPlotForm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
            Assert.NotNull(plotForm);
            var editor = plotForm.DiagramEditor;
            var plot = (global::Diagrams.Parameters.Plot)graph.GetStyle();
            var typeBox = editor.GetLogicalDescendants().OfType<RenreNex.UI.Graphs.PlotTypeBox>().Single();
            var box = typeBox.GetLogicalDescendants().OfType<ComboBox>().Single();
            // Index 3 of the type box is Points and index 4 is Sticks. The choice reaches the plot
            // at once, so Cancel has to put back Lines.
            box.SelectedIndex = 3;
            Assert.Equal(Commands.DisplayMode.Points, plot.PlotType);
            editor.GetLogicalDescendants().OfType<Button>().Single(b => b.Content as string == "Cancel").RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
            Assert.Equal(Commands.DisplayMode.Lines, plot.PlotType);

            ClickWindowMenu(form, "Plot");
            Dispatcher.UIThread.RunJobs();
            // The form is read again after the menu is used again, instead of reusing the one from
            // before Cancel.
            plotForm = (RenreNex.UI.Graphs.PlotForm)typeof(ProjectForm).GetField("editPlotForm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
            editor = plotForm.DiagramEditor;
            box = editor.GetLogicalDescendants().OfType<RenreNex.UI.Graphs.PlotTypeBox>().Single().GetLogicalDescendants().OfType<ComboBox>().Single();
            box.SelectedIndex = 4;
            editor.GetLogicalDescendants().OfType<Button>().Single(b => b.Content as string == "OK").RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
            Assert.Equal(Commands.DisplayMode.Sticks, plot.PlotType);

            // Sticks is kept in the saved project.
            var model = Reopened(form);
            var reopened = (DesignElement)Assert.Single(model.LibraryObjects().GetItem(0).GetDocument().Entries());
            Assert.Equal(Commands.DisplayMode.Sticks, reopened.GetStyle().PlotType);

            // One Undo takes the edit applied by OK back to Lines, and Redo brings Sticks again.
            form.Simulation.Undo();
            Assert.Equal(Commands.DisplayMode.Lines, plot.PlotType);
            form.Simulation.Redo();
            Assert.Equal(Commands.DisplayMode.Sticks, plot.PlotType);
        }

        /// <summary>The equation editor edits the selected variable's name, equation and description; an undefined variable or a repeated name is shown and not applied; the equation is saved with the page, and the edit is undone and redone.</summary>
        [AvaloniaFact]
        public void EquationEditorEditsTheSelectedVariable()
        {
            var (form, window, page, design) = OpenPage();
            design.ToolBar.SelectTool(DesignTool.Auxiliary);
            Click(window, design, 300, 100);
            design.ToolBar.SelectTool(DesignTool.Stock);
            Click(window, design, 100, 100);
            // Auxiliary1 is placed first so its name is taken; the stock is the last entry and is
            // selected by this click.
            Click(window, design, 110, 110);
            var stock = (DesignElement)page.GetModel().GetDocument().Entries().Last();
            ClickWindowMenu(form, "Equation");
            Dispatcher.UIThread.RunJobs();
            var equationForm = (RenreNex.UI.Equations.EquationForm)typeof(ProjectForm).GetField("editEquationForm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
            var editor = equationForm.DiagramEditor;
            // In this editor the first text box is the name and the second the equation; the last
            // text block shows errors.
            var boxes = editor.GetLogicalDescendants().OfType<TextBox>().ToArray();
            var errors = editor.GetLogicalDescendants().OfType<TextBlock>().Last();
            Button apply = editor.GetLogicalDescendants().OfType<Button>().Single(b => b.Content as string == "Apply");

            // x is not a variable of the page, so Apply shows the error and leaves the stock's
            // equation empty.
            boxes[1].Text = "Auxiliary1 * 2 + abs(x)";
            apply.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
            Assert.Equal("Undefined variable: x.", errors.Text);
            Assert.Equal("", stock.GetEquation().GetEquation());

            // Renaming the stock to the auxiliary's name is refused, with a message naming the
            // taken name.
            boxes[0].Text = "Auxiliary1";
            boxes[1].Text = "Auxiliary1 * 2";
            apply.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
            Assert.Contains("Auxiliary1 is given to another element", errors.Text);

            boxes[0].Text = "Water";
            // The description goes into the last text box of the description editor, and the next
            // line picks conveyor in the visible kind box of the discriminant panel.
            editor.GetLogicalDescendants().OfType<global::App.Tabs.EquationDescriptionEditor>().Single().GetLogicalDescendants().OfType<TextBox>().Last().Text = "The water in the tank";
            ((StackPanel)editor.GetLogicalDescendants().OfType<RenreNex.UI.Equations.DiscriminantPanel>().Single().Content).Children.OfType<ComboBox>().Single(box => box.IsVisible).SelectedItem = "conveyor";
            // OK applies the name, equation, description and kind together.
            editor.GetLogicalDescendants().OfType<Button>().Single(b => b.Content as string == "OK").RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
            Assert.Equal(("Water", "Auxiliary1 * 2", "The water in the tank"), (stock.GetName(), stock.GetEquation().GetEquation(), stock.GetEquation().GetDescription()));

            var model = Reopened(form);
            // The saved element is found by its new name.
            var reopened = model.LibraryObjects().GetItem(0).GetDocument().Entries().OfType<DesignElement>().Single(e => e.GetName() == "Water");
            Assert.Equal(("Auxiliary1 * 2", "The water in the tank"), (reopened.GetEquation().GetEquation(), reopened.GetEquation().GetDescription()));

            // A single Undo restores all four, including the stock type Reservoir; Redo brings
            // back the Conveyer type that conveyor selected.
            form.Simulation.Undo();
            Assert.Equal(("Stock1", "", "", Abstractions.Scale.Reservoir), (stock.GetName(), stock.GetEquation().GetEquation(), stock.GetEquation().GetDescription(), stock.GetStock().StockType()));
            form.Simulation.Redo();
            Assert.Equal(("Water", "Auxiliary1 * 2", Abstractions.Scale.Conveyer), (stock.GetName(), stock.GetEquation().GetEquation(), stock.GetStock().StockType()));
        }

        /// <summary>The equation editor edits a flow's kind; after Apply it is kept in the saved project, and the edit is undone.</summary>
        [AvaloniaFact]
        public void EquationEditorEditsTheKindOfAFlow()
        {
            var (form, window, page, design) = OpenPage();
            design.ToolBar.SelectTool(DesignTool.Flow);
            Click(window, design, 100, 100);
            Click(window, design, 110, 110);
            var flow = (DesignElement)page.GetModel().GetDocument().Entries().Last();
            ClickWindowMenu(form, "Equation");
            Dispatcher.UIThread.RunJobs();
            var editor = ((RenreNex.UI.Equations.EquationForm)typeof(ProjectForm).GetField("editEquationForm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form)).DiagramEditor;
            // The kind box is the visible combo box that offers overflow; a new flow starts as
            // unknownflow.
            var kind = ((StackPanel)editor.GetLogicalDescendants().OfType<RenreNex.UI.Equations.DiscriminantPanel>().Single().Content).Children.OfType<ComboBox>().Single(box => box.IsVisible && box.Items.Contains("overflow"));
            Assert.Equal("unknownflow", kind.SelectedItem);
            kind.SelectedItem = "overflow";
            // Apply, without OK, is enough for the kind to reach the model and the save.
            editor.GetLogicalDescendants().OfType<Button>().Single(b => b.Content as string == "Apply").RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));

            var model = Reopened(form);
            var reopened = model.LibraryObjects().GetItem(0).GetDocument().Entries().OfType<DesignElement>().Single(e => e.Tool == DesignTool.Flow);
            // The saved flow holds overflow as Position Bottom, and Undo puts back Top, the
            // position that went with unknownflow here.
            Assert.Equal(global::Domain.TextAlignment2.Bottom, reopened.GetFlow().Position);

            form.Simulation.Undo();
            Assert.Equal(global::Domain.TextAlignment2.Top, flow.GetFlow().Position);
        }

        /// <summary>The equation editor that is open shows the variable selected next on the page.</summary>
        [AvaloniaFact]
        public void EquationEditorFollowsTheSelection()
        {
            var (form, window, page, design) = OpenPage();
            design.ToolBar.SelectTool(DesignTool.Auxiliary);
            Click(window, design, 300, 100);
            design.ToolBar.SelectTool(DesignTool.Stock);
            Click(window, design, 100, 100);
            Click(window, design, 110, 110);
            ClickWindowMenu(form, "Equation");
            Dispatcher.UIThread.RunJobs();
            var equationForm = (RenreNex.UI.Equations.EquationForm)typeof(ProjectForm).GetField("editEquationForm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
            // The editor's first text box is the name.
            Assert.Equal("Stock1", equationForm.DiagramEditor.GetLogicalDescendants().OfType<TextBox>().First().Text);

            // Clicking the auxiliary at (310, 110) while the editor is open switches it to
            // Auxiliary1 without opening it again.
            Click(window, design, 310, 110);
            Assert.Equal("Auxiliary1", equationForm.DiagramEditor.GetLogicalDescendants().OfType<TextBox>().First().Text);
        }

        /// <summary>The project of the window, saved and read back.</summary>
        internal static ProjectModel Reopened(ProjectForm form)
        {
            // The stream is rewound before it is read; the output flag external is not checked
            // here.
            var saved = new MemoryStream();
            form.Model.Model().SaveToStream(saved, false, out bool external);
            saved.Position = 0;
            // A new ProjectModel shares nothing with the form's model, so the asserts see only
            // what went through the stream.
            var model = new ProjectModel();
            model.OpenFromStream(saved);
            return model;
        }

        /// <summary>
        /// Reads a private instance field of the form by name. With a wrong name GetField returns
        /// null and the GetValue call then throws.
        /// </summary>
        private static T Editor<T>(ProjectForm form, string field)
        {
            return (T)typeof(ProjectForm).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Uses Last instead of Single, so when several buttons carry the same text, the last one
        /// in logical order is pressed.
        /// </summary>
        private static void Press(Control editor, string text)
        {
            editor.GetLogicalDescendants().OfType<Button>().Last(b => b.Content as string == text).RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>A stock with the inflows Flow1 and Flow2, selected, in the equation editor's window.</summary>
        private static (ProjectForm, DesignElement, RenreNex.UI.Equations.EquationForm) EditStockWithInflows()
        {
            var (form, window, page, design) = OpenPage();
            design.ToolBar.SelectTool(DesignTool.Stock);
            // The stock goes first, so it is the first entry returned below; the two flows are
            // placed at (100, 100) and (100, 300).
            Click(window, design, 300, 100);
            design.ToolBar.SelectTool(DesignTool.Flow);
            Click(window, design, 100, 100);
            design.ToolBar.SelectTool(DesignTool.Flow);
            Click(window, design, 100, 300);
            // Each drag runs from a flow to the stock at (310, 110), making Flow1 and then Flow2
            // inflows of the stock. InflowOrderAppliedIsKeptAndSaved reads them as its Left flows.
            foreach (double y in new[] { 105.0, 305.0 })
            {
                design.ToolBar.SelectTool(DesignTool.Link);
                Drag(window, design, 105, y, 310, 110);
            }
            // A final click selects the stock so the equation editor opens on it.
            Click(window, design, 310, 110);
            ClickWindowMenu(form, "Equation");
            Dispatcher.UIThread.RunJobs();
            return (form, (DesignElement)page.GetModel().GetDocument().Entries().First(), Editor<RenreNex.UI.Equations.EquationForm>(form, "editEquationForm"));
        }

        /// <summary>The first press into the equation editor's window, on a row of the inflows grid, selects the row; the editor is not built again under it.</summary>
        [AvaloniaFact]
        public void FirstPressIntoTheEquationEditorReachesTheFlowsGrid()
        {
            var (form, stock, editorWindow) = EditStockWithInflows();
            var content = editorWindow.DiagramEditor.GetLogicalDescendants().OfType<RenreNex.UI.Equations.InflowPanel>().Single();
            // The press goes to the editor's own window, at (20, 10) inside the first row of the
            // inflows grid, translated to that window.
            var row = content.GetVisualDescendants().OfType<DataGridRow>().First();
            Point at = row.TranslatePoint(new Point(20, 10), editorWindow).Value;
            editorWindow.MouseDown(at, MouseButton.Left);
            editorWindow.MouseUp(at, MouseButton.Left);
            Dispatcher.UIThread.RunJobs();
            // The same InflowPanel instance after the press shows the editor was not rebuilt, and
            // the grid's selected row is the first.
            Assert.Same(content, editorWindow.DiagramEditor.GetLogicalDescendants().OfType<RenreNex.UI.Equations.InflowPanel>().Single());
            Assert.Equal(0, content.GetLogicalDescendants().OfType<RenreNex.UI.Parameters.FlowParameterGridView>().Single().SelectedIndex);
        }

        /// <summary>The order of a stock's inflows set with Up and applied is the stock's, is saved, and is undone.</summary>
        [AvaloniaFact]
        public void InflowOrderAppliedIsKeptAndSaved()
        {
            var (form, stock, editorWindow) = EditStockWithInflows();
            var editor = editorWindow.DiagramEditor;
            var inflows = editor.GetLogicalDescendants().OfType<RenreNex.UI.Equations.InflowPanel>().Single();
            // Index 1 is Flow2; Up moves it above Flow1, and Apply gives the stock that order.
            inflows.GetLogicalDescendants().OfType<RenreNex.UI.Parameters.FlowParameterGridView>().Single().SelectedIndex = 1;
            Press(inflows, "Up");
            Press(editor, "Apply");
            // Names lists the stock's Left flows, its inflows, in their order.
            string[] Names(DesignElement element) => element.GetStock().GetConnections().GetFlows(global::Domain.Alignment.Left).Select(f => f.GetName().ToString()).ToArray();
            Assert.Equal(new[] { "Flow2", "Flow1" }, Names(stock));

            var model = Reopened(form);
            Assert.Equal(new[] { "Flow2", "Flow1" }, Names(model.LibraryObjects().GetItem(0).GetDocument().Entries().OfType<DesignElement>().First()));
            // Undo restores the order Flow1, Flow2.
            form.Simulation.Undo();
            Assert.Equal(new[] { "Flow1", "Flow2" }, Names(stock));
        }

        /// <summary>The keypad beside the equation inserts its lexemes at the caret, removes the character before it, and clears the equation.</summary>
        [AvaloniaFact]
        public void KeypadTypesIntoTheEquation()
        {
            var (form, stock, editorWindow) = EditStockWithInflows();
            var keypad = editorWindow.DiagramEditor.GetLogicalDescendants().OfType<global::App.KeypadPanel>().Single();
            // The second text box is the equation.
            TextBox equation = editorWindow.DiagramEditor.GetLogicalDescendants().OfType<TextBox>().ElementAt(1);
            // Pressing 1, 2 and then the key that removes the character before the caret leaves 1,
            // as the final text shows.
            foreach (string key in new[] { "1", "2", "«" })
            {
                Press(keypad, key);
            }
            // With the caret at 0, ( goes in front. With the caret at 2, after (1, the keyword and
            // is added with a space before it, giving (1 and.
            equation.CaretIndex = 0;
            Press(keypad, "(");
            equation.CaretIndex = 2;
            Press(keypad, "and");
            Assert.Equal("(1 and", equation.Text);
            // C clears the whole equation.
            Press(keypad, "C");
            Assert.Equal("", equation.Text);
        }

        /// <summary>A keypad lexeme replaces a selection made from right to left, spaced from its neighbours like one made from left to right.</summary>
        [AvaloniaFact]
        public void KeypadReplacesASelectionMadeBackwards()
        {
            var (form, stock, editorWindow) = EditStockWithInflows();
            var keypad = editorWindow.DiagramEditor.GetLogicalDescendants().OfType<global::App.KeypadPanel>().Single();
            TextBox equation = editorWindow.DiagramEditor.GetLogicalDescendants().OfType<TextBox>().ElementAt(1);
            // SelectionStart 2 and SelectionEnd 1 select the + from right to left; and replaces it
            // with a space on each side, giving 1 and 2.
            equation.Text = "1+2";
            equation.SelectionStart = 2;
            equation.SelectionEnd = 1;
            Press(keypad, "and");
            Assert.Equal("1 and 2", equation.Text);
        }

        /// <summary>Apply is off until an edit; an applied rename names the element in the editor's title and flow captions.</summary>
        [AvaloniaFact]
        public void EquationEditorAppliesOnlyEditsAndFollowsARename()
        {
            var (form, stock, editorWindow) = EditStockWithInflows();
            var editor = editorWindow.DiagramEditor;
            Button apply = editor.GetLogicalDescendants().OfType<Button>().Single(b => b.Content as string == "Apply");
            // Apply is off while nothing is edited.
            Assert.False(apply.IsEnabled);
            editor.GetLogicalDescendants().OfType<TextBox>().First().Text = "Water";
            // RunJobs lets the change reach the button before it is checked.
            Dispatcher.UIThread.RunJobs();
            Assert.True(apply.IsEnabled);
            Press(editor, "Apply");
            // After Apply the first text block, the title, ends with the new name, and the first
            // text box of both the inflow and outflow panels contains it.
            Assert.EndsWith(" Water", editor.GetLogicalDescendants().OfType<TextBlock>().First().Text);
            Assert.All(new Control[] { editor.GetLogicalDescendants().OfType<RenreNex.UI.Equations.InflowPanel>().Single(), editor.GetLogicalDescendants().OfType<RenreNex.UI.Equations.OutflowPanel>().Single() },
                panel => Assert.Contains("Water", panel.GetLogicalDescendants().OfType<TextBox>().First().Text));
        }

        /// <summary>Apply of the plot editor is off until an edit; the limits of a y axis applied stay when the editor is closed with OK, and are saved.</summary>
        [AvaloniaFact]
        public void PlotEditorKeepsYAxisLimits()
        {
            var (form, window, page, design) = OpenPage();
            design.ToolBar.SelectTool(DesignTool.Stock);
            Click(window, design, 300, 100);
            design.ToolBar.SelectTool(DesignTool.Graph);
            Click(window, design, 100, 100);
            Click(window, design, 120, 120);
            var graph = (DesignElement)page.GetModel().GetDocument().Entries().Last();
            // The stock's equation is added to the graph's source directly, so the editor has a Y
            // axis 1 row.
            graph.GetStyle().Source.Add(page.GetModel().GetDocument().Entries().OfType<DesignElement>().First().GetEquation());
            ClickWindowMenu(form, "Plot");
            Dispatcher.UIThread.RunJobs();
            var editor = Editor<RenreNex.UI.Graphs.PlotForm>(form, "editPlotForm").DiagramEditor;
            Assert.False(editor.GetLogicalDescendants().OfType<Button>().Single(b => b.Content as string == "Apply").IsEnabled);
            // The Y axis 1 row is the last StackPanel whose first child is a label with that text.
            Control yAxis = editor.GetLogicalDescendants().OfType<StackPanel>().Last(row => row.Children.FirstOrDefault() is Label label && label.Content as string == "Y axis 1");
            // Unchecking its Auto scale and typing 0 and 200 turns on Apply. OK after Apply closes
            // the editor and keeps the applied limits.
            yAxis.GetLogicalDescendants().OfType<CheckBox>().Single().IsChecked = false;
            TextBox[] limits = yAxis.GetLogicalDescendants().OfType<TextBox>().ToArray();
            limits[0].Text = "0";
            limits[1].Text = "200";
            Dispatcher.UIThread.RunJobs();
            Press(editor, "Apply");
            Press(editor, "OK");
            Dispatcher.UIThread.RunJobs();
            var axis = graph.GetGraph().GetYAxes()[0];
            // Auto scale off reads back as IsVisible false, the minimum 0 through Opacity and the
            // maximum 200 through MaxValue, both in the graph and in the saved project.
            Assert.Equal((false, 0.0, 200.0), (axis.IsVisible, axis.Opacity, axis.MaxValue));
            var model = Reopened(form);
            axis = model.LibraryObjects().GetItem(0).GetDocument().Entries().OfType<DesignElement>().Last().GetGraph().GetYAxes()[0];
            Assert.Equal((false, 0.0, 200.0), (axis.IsVisible, axis.Opacity, axis.MaxValue));
        }

        /// <summary>The open plot editor shows the chart selected next on the page.</summary>
        [AvaloniaFact]
        public void PlotEditorFollowsTheSelection()
        {
            var (form, window, page, design) = OpenPage();
            design.ToolBar.SelectTool(DesignTool.Graph);
            Click(window, design, 100, 100);
            // The graph tool is chosen again for the second graph at (100, 400), because placing
            // the first returned the tool bar to the pointer.
            design.ToolBar.SelectTool(DesignTool.Graph);
            Click(window, design, 100, 400);
            Click(window, design, 120, 120);
            ClickWindowMenu(form, "Plot");
            Dispatcher.UIThread.RunJobs();
            var editor = Editor<RenreNex.UI.Graphs.PlotForm>(form, "editPlotForm").DiagramEditor;
            // Clicking inside the second graph while the editor is open moves the editor's Element
            // to it, the last entry.
            Click(window, design, 120, 420);
            Assert.Same(page.GetModel().GetDocument().Entries().Last(), editor.Element);
        }

        /// <summary>The plot editor takes the variables a graph plots from the variables of its page; a variable goes in once, Cancel takes the edit back, OK keeps it, and the graph plots it again once the project is read back.</summary>
        [AvaloniaFact]
        public void PlotEditorTakesThePlottedVariablesFromThePage()
        {
            var (form, window, page, design) = OpenPage();
            design.ToolBar.SelectTool(DesignTool.Stock);
            Click(window, design, 300, 100);
            design.ToolBar.SelectTool(DesignTool.Graph);
            Click(window, design, 100, 100);
            Click(window, design, 120, 120);
            var graph = (DesignElement)page.GetModel().GetDocument().Entries().Last();
            var plot = (global::Diagrams.Parameters.Plot)graph.GetStyle();
            RenreNex.UI.Projects.DiagramEditor OpenEditor()
            {
                ClickWindowMenu(form, "Plot");
                Dispatcher.UIThread.RunJobs();
                return ((RenreNex.UI.Graphs.PlotForm)typeof(ProjectForm).GetField("editPlotForm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form)).DiagramEditor;
            }
            void Press(Control editor, string text)
            {
                editor.GetLogicalDescendants().OfType<Button>().Single(b => b.Content as string == text).RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
            }

            var editor = OpenEditor();
            // The first tree lists the page's variables under its first item; the stock is that
            // item's only child.
            var tree = editor.GetLogicalDescendants().OfType<TreeView>().First();
            var stock = ((TreeViewItem)tree.Items[0]).Items.Cast<TreeViewItem>().Single();
            Assert.Equal("Stock1", stock.Header);
            tree.SelectedItem = stock;
            // Pressing >> twice still adds Stock1 only once.
            Press(editor, ">>");
            Press(editor, ">>");
            Assert.Equal(new object[] { "Stock1" }, plot.Source.Cast<object>().Select(v => v.ToString()));
            // Cancel empties the source again.
            Press(editor, "Cancel");
            Assert.Equal(0, plot.Source.Count);

            editor = OpenEditor();
            tree = editor.GetLogicalDescendants().OfType<TreeView>().First();
            // The new editor has its own tree, so the stock is selected again.
            tree.SelectedItem = ((TreeViewItem)tree.Items[0]).Items[0];
            Press(editor, ">>");
            Press(editor, "OK");

            var model = Reopened(form);
            var entries = model.LibraryObjects().GetItem(0).GetDocument().Entries().Cast<DesignElement>().ToArray();
            var reopened = (global::Diagrams.Parameters.Plot)entries.Single(e => e.Tool == DesignTool.Graph).GetStyle();
            // After the round trip the graph's single source is the reopened stock's own equation
            // object, not a separate copy.
            Assert.Same(entries.Single(e => e.Tool == DesignTool.Stock).GetEquation(), Assert.Single(reopened.Source.Cast<object>()));
        }

        /// <summary>
        /// A list that counts as a property sheet provider and returns a null sheet.
        /// </summary>
        private sealed class ProviderList : DiagramList, RenreNex.Sheets.IPropertySheetProvider
        {
            public ProviderList() : base("provider") { }
            public RenreNex.Sheets.IPropertySheet GetPropertySheet() => null;
        }

        /// <summary>
        /// Records every provider the page is told about, null included, before passing it on to
        /// the base page.
        /// </summary>
        private sealed class ProviderPage : DiagramPage
        {
            public readonly System.Collections.Generic.List<RenreNex.Sheets.IPropertySheetProvider> Providers = new System.Collections.Generic.List<RenreNex.Sheets.IPropertySheetProvider>();
            protected override void OnDiagramPropertySheetProviderChanged(RenreNex.Sheets.IPropertySheetProvider provider)
            {
                Providers.Add(provider);
                base.OnDiagramPropertySheetProviderChanged(provider);
            }
        }

        /// <summary>An element that provides the property sheet becomes the provider when it enters the page, and the provider is cleared when it leaves.</summary>
        [AvaloniaFact]
        public void LeavingElementClearsThePropertySheetProvider()
        {
            // The page is made without a project window. Importing the list and then removing it
            // records the list and then null.
            var page = new ProviderPage();
            var design = (DesignPage)page.View;
            var item = new ProviderList();

            design.ImportElement(item);
            design.DeportElement(item);

            Assert.Equal(new RenreNex.Sheets.IPropertySheetProvider[] { item, null }, page.Providers);
        }
    }
}
