/*
 * Drives the diagram editor in a headless Avalonia window and also checks its models directly.
 * OpenCanvas builds a document, an editor view over it and a shown 800×600 window hosting that
 * view, and Place adds a 40×30 rectangle with fixed bounds. The pointer tests send moves, presses
 * and releases to the window, then read back frame bounds, selection flags or document entries.
 * The plot, style, tree and panel tests call their objects without input and check recorded undo
 * steps, XML round trips, and commit or reset behavior.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Documents;
using Editing;
using Frames;
using Interaction;
using Microsoft.FSharp.Core;
using System.IO;
using System.Xml;
using Commands;
using Diagrams.Parameters;
using Diagrams.Styles;
using Xunit;

namespace RenreNex.Tests
{
    public class DiagramTests
    {
        /// <summary>
        /// Shows the window so the simulated mouse events that later tests send to it reach the
        /// view it hosts. The window is returned so the caller can drive input through it.
        /// </summary>
        private static (Window, EditorView, Document) OpenCanvas()
        {
            Document document = new Document("page");
            EditorView view = EditorView.Create(document);
            Window window = new Window { Width = 800, Height = 600, Content = view };
            window.Show();
            return (window, view, document);
        }

        /// <summary>A zoomed canvas places an element at the canvas position under the pointer, not the screen one.</summary>
        [AvaloniaFact]
        public void ZoomScalesTheCanvas()
        {
            var (window, view, document) = OpenCanvas();
            SelectionHolder palette = new SelectionHolder();
            using var interaction = InteractionHandlers.BeginInteraction(palette, view, null);
            // At a scale of 2, the press at screen point (200, 200) maps to canvas point (100,
            // 100), which is the top-left corner the final assertion expects.
            view.Zoom.Scale = 2.0;
            // Runs queued dispatcher work so the new scale takes effect before the palette item is
            // chosen and the pointer events arrive.
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            // The workspace factory receives an id and builds a 40×30 rectangle, the item the
            // following click places.
            palette.Selection = FSharpOption<EditorWorkspace>.Some(new EditorWorkspace(id => new FrameElement(id, ShapeKind.Rectangle, 40, 30)));

            window.MouseMove(new Point(200, 200));
            window.MouseDown(new Point(200, 200), MouseButton.Left);
            window.MouseUp(new Point(200, 200), MouseButton.Left);

            // Exactly one entry must exist after the click, and it must be a FrameElement whose
            // handle is a FrameModel.
            FrameModel frame = (FrameModel)Assert.IsType<FrameElement>(Assert.Single(document.Entries())).Handle();
            Assert.Equal((100.0, 100.0), (frame.Left(), frame.Top()));
        }

        /// <summary>
        /// Ids are built from the left edge, so two elements placed at the same left would share an
        /// id; the tests use the distinct lefts 100, 200 and 400. The element is added to the
        /// document first, then sized to 40×30 at the given corner, then completed.
        /// </summary>
        private static FrameElement Place(Document document, double left, double top)
        {
            FrameElement element = new FrameElement("e" + left, ShapeKind.Rectangle, 40, 30);
            document.Entries().Add(element);
            ((FrameModel)element.Handle()).SetBounds(left, top, 40, 30);
            element.Complete();
            return element;
        }

        /// <summary>Choosing another palette item discards the prototype and its update group.</summary>
        [AvaloniaFact]
        public void PaletteChangeDiscardsThePrototype()
        {
            var (window, view, document) = OpenCanvas();
            SelectionHolder palette = new SelectionHolder();
            using var interaction = InteractionHandlers.BeginInteraction(palette, view, null);
            // Choosing an ellipse item and moving the pointer over the canvas is enough to put a
            // prototype entry into the document, before any press.
            palette.Selection = FSharpOption<EditorWorkspace>.Some(new EditorWorkspace(id => new FrameElement(id, ShapeKind.Ellipse, 40, 30)));

            window.MouseMove(new Point(200, 200));
            Assert.Single(document.Entries());

            // Assigning null clears the F# option, since None is represented as null; this removes
            // the prototype and leaves the workflow store with no entries.
            palette.Selection = null;
            Assert.Empty(document.Entries());
            Assert.Empty(((CenteringView)view).Workflow.Store().Entries.Cast<object>());
        }

        /// <summary>The grips appear with the selection; a corner grip moves its corner and the opposite one stays.</summary>
        [AvaloniaFact]
        public void CornerGripResizesAndKeepsTheOppositeCorner()
        {
            var (window, view, document) = OpenCanvas();
            FrameElement element = Place(document, 100, 100);
            FrameModel frame = (FrameModel)element.Handle();
            // Counts the pane's children before selecting, so the grips can be counted as the
            // difference.
            int drawn = view.Surface.Pane.Children.Count;

            // Selecting adds eight grip controls; deselecting at the end removes them again.
            element.SetSelected(true);
            Assert.Equal(drawn + 8, view.Surface.Pane.Children.Count);

            // The element spans 100–140 horizontally and 100–130 vertically, so (100, 100) is its
            // top-left grip. Dragging it to (121, 109) leaves the corner at (120, 110), not at the
            // pointer, while the bottom-right stays at (140, 130): width and height both become
            // 20.
            window.MouseDown(new Point(100, 100), MouseButton.Left);
            window.MouseMove(new Point(121, 109));
            window.MouseUp(new Point(121, 109), MouseButton.Left);
            Assert.Equal((120.0, 110.0, 20.0, 20.0), (frame.Left(), frame.Top(), frame.Width(), frame.Height()));

            // Dragging the same corner past the opposite one, to (300, 300), stops it at (140,
            // 130), so the size collapses to zero instead of the frame flipping.
            window.MouseDown(new Point(120, 110), MouseButton.Left);
            window.MouseMove(new Point(300, 300));
            window.MouseUp(new Point(300, 300), MouseButton.Left);
            Assert.Equal((140.0, 130.0, 0.0, 0.0), (frame.Left(), frame.Top(), frame.Width(), frame.Height()));

            element.SetSelected(false);
            Assert.Equal(drawn, view.Surface.Pane.Children.Count);
        }

        /// <summary>A press selects the element under it alone; Shift adds or takes away; a rubber band selects what lies inside it.</summary>
        [AvaloniaFact]
        public void PressesAndRubberBandSelect()
        {
            var (window, view, document) = OpenCanvas();
            // The elements cover 100–140, 200–240 and 400–440 horizontally; the first two span
            // 100–130 vertically and the third 300–330.
            FrameElement first = Place(document, 100, 100);
            FrameElement second = Place(document, 200, 100);
            FrameElement third = Place(document, 400, 300);
            using var press = PressSubscriptions.ObserveLeftPress(view);
            using var band = PressSubscriptions.ObserveLeftPressVariant(view);

            // A plain press inside the first element selects it, and a Shift press inside the
            // second adds it without clearing the first.
            window.MouseDown(new Point(110, 110), MouseButton.Left);
            window.MouseUp(new Point(110, 110), MouseButton.Left);
            window.MouseDown(new Point(210, 110), MouseButton.Left, RawInputModifiers.Shift);
            window.MouseUp(new Point(210, 110), MouseButton.Left, RawInputModifiers.Shift);
            Assert.Equal(new[] { true, true, false }, new[] { first.IsSelected(), second.IsSelected(), third.IsSelected() });

            // A Shift press on a selected element takes it away, and a plain press on the second
            // then leaves it as the only selection.
            window.MouseDown(new Point(110, 110), MouseButton.Left, RawInputModifiers.Shift);
            window.MouseUp(new Point(110, 110), MouseButton.Left, RawInputModifiers.Shift);
            window.MouseDown(new Point(210, 110), MouseButton.Left);
            window.MouseUp(new Point(210, 110), MouseButton.Left);
            Assert.Equal(new[] { false, true, false }, new[] { first.IsSelected(), second.IsSelected(), third.IsSelected() });

            // The band from (350, 250) to (500, 400) encloses only the third element, yet the
            // second stays selected as well, so the band adds to the current selection.
            window.MouseDown(new Point(350, 250), MouseButton.Left);
            window.MouseMove(new Point(500, 400));
            window.MouseUp(new Point(500, 400), MouseButton.Left);
            Assert.Equal(new[] { false, true, true }, new[] { first.IsSelected(), second.IsSelected(), third.IsSelected() });
        }

        /// <summary>The description panel keeps its edit until it is committed into the equation, and a reset shows the equation's description again.</summary>
        [AvaloniaFact]
        public void DescriptionEditsWaitForCommit()
        {
            var model = new global::App.Diagrams.Descriptors.EquationModel("Stock", "Water");
            model.SetDescription("The water");
            var panel = new global::App.Tabs.EquationDescriptionEditor();
            panel.SetModel(model);
            // The description box is taken as the last TextBox in the panel's StackPanel.
            var box = ((StackPanel)panel.Content).Children.OfType<TextBox>().Last();
            Assert.Equal("The water", box.Text);

            box.Text = "The water in the tank";
            // Runs pending dispatcher work so the text change reaches the panel before IsModified
            // is checked.
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            Assert.True(panel.IsModified());
            // Reset copies the model's description back into the box; the model still holds the
            // old text because nothing was committed.
            panel.Reset();
            Assert.Equal(("The water", "The water"), (box.Text, model.GetDescription()));

            box.Text = "The water in the tank";
            // Commit writes the box text into the model and clears the modified state.
            panel.Commit();
            Assert.Equal("The water in the tank", model.GetDescription());
            Assert.False(panel.IsModified());
        }

        /// <summary>A change of a plot is recorded as its undo and redo steps; replaying a step is not recorded again.</summary>
        [Fact]
        public void PlotChangesAreRecordedAndReplayed()
        {
            Plot plot = new Plot();
            plot.Title = "Stocks";
            plot.PlotType = DisplayMode.Points;

            // Two property changes yield four steps, an undo and a redo step for each. Indexes 0
            // and 1 belong to the title, 2 and 3 to the display mode.
            var steps = plot.Diagram.Steps;
            Assert.Equal(4, steps.Count);
            steps[0].Undo();
            Assert.Equal("Untitled", plot.Title);
            steps[1].Redo();
            Assert.Equal("Stocks", plot.Title);
            steps[2].Undo();
            Assert.Equal(DisplayMode.Lines, plot.PlotType);
            // The count is still four after three replays, so replaying a step records nothing
            // new.
            Assert.Equal(4, steps.Count);
        }

        /// <summary>A plot writes only what differs from its defaults, and reads back what it wrote.</summary>
        [Fact]
        public void PlotXmlKeepsTheChangedSettings()
        {
            Plot plot = new Plot();
            // A plot left at its defaults writes nothing at all.
            Assert.Equal("", Write(plot));

            // A null title, a non-default mode, a hidden grid and a template are the settings that
            // differ from the defaults. ShowMarks is never touched and reads back as true.
            plot.Title = null;
            plot.PlotType = DisplayMode.HorizStairs;
            plot.ShowGrid = false;
            plot.Template = new PlotTemplate("csv", "a;b");
            string xml = Write(plot);

            Plot read = new Plot();
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                // Places the reader on the first element so ReadXml starts there; ReadXml returns
                // true when it has read a plot.
                reader.MoveToContent();
                Assert.True(read.ReadXml(reader));
            }
            Assert.Null(read.Title);
            Assert.Equal(DisplayMode.HorizStairs, read.PlotType);
            Assert.False(read.ShowGrid);
            Assert.True(read.ShowMarks);
            Assert.Equal(("csv", "a;b"), (read.Template.Format, read.Template.Text));
            // The converter accepts the lower-case name "vertstairs".
            Assert.Equal(DisplayMode.VertStairs, DisplayModeConverter.Convert("vertstairs"));
        }

        private static string Write(Plot plot)
        {
            StringWriter text = new StringWriter();
            // Fragment conformance lets the writer produce an empty string or a bare element with
            // no declaration. Ending the using block disposes and flushes the writer before the
            // text is read.
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
            {
                plot.WriteXml(writer);
            }
            return text.ToString();
        }

        /// <summary>A style change is recorded only outside its replay, and an undo restores the old value.</summary>
        [Fact]
        public void StyleChangesUndoWithoutRecordingAgain()
        {
            StyleChangeSet style = new StyleChangeSet(null);
            int visibleChanges = 0;
            // Counts VisibleChanged events: one from setting IsVisible to false and one from
            // undoing it, two in all.
            style.VisibleChanged += (sender, e) => visibleChanges++;

            style.IsVisible = false;
            style.Opacity = 0.5;
            Assert.Equal(4, style.Steps.Count);

            // Index 0 undoes the visibility change and index 2 the opacity change, restoring true
            // and 1.0, and the step count stays at four.
            style.Steps[0].Undo();
            style.Steps[2].Undo();
            Assert.True(style.IsVisible);
            Assert.Equal(1.0, style.Opacity);
            Assert.Equal(2, visibleChanges);
            Assert.Equal(4, style.Steps.Count);
        }

        /// <summary>
        /// A minimal source over ChangingSourceBase named "variables", used to feed the tree panel.
        /// </summary>
        private sealed class Variables : ChangingSourceBase
        {
            public Variables() : base("variables")
            {
            }
        }

        /// <summary>The tree panel follows its source: entries inserted, exchanged and removed, with the selection kept on its entry.</summary>
        [AvaloniaFact]
        public void TreePanelFollowsItsSource()
        {
            Variables variables = new Variables();
            variables.Add("x");
            variables.Add("y");
            global::App.TreePanel panel = new global::App.TreePanel();
            panel.SetSource(variables);
            // With entries x and y, the active index starts at 1.
            Assert.Equal(1, panel.ActiveIndex());

            // Selecting y at index 1 and then inserting z at the front gives z, x, y; both the
            // selected and the active index move to 2, where y now is.
            panel.SelectItemAt(1);
            variables.Insert(0, "z");
            Assert.Equal((2, 2), (panel.SelectedIndex(), panel.ActiveIndex()));

            // Swapping positions 0 and 2 gives y, x, z, and removing index 1 leaves y, z, with the
            // active index back at 1.
            variables.Swap(0, 2);
            variables.Remove(1);
            Assert.Equal(1, panel.ActiveIndex());
            Assert.Equal(new object[] { "y", "z" }, variables.Cast<object>().ToArray());
        }

        /// <summary>The model links of a page make flows the inflows and outflows of a stock; the flow panels list them, keep or revert the flows' two-way flags, and set the stock's kind.</summary>
        [AvaloniaFact]
        public void FlowPanelsEditTheFlowsAndKindOfAStock()
        {
            Document document = new Document("page");
            var stock = new RenreNex.UI.Documents.DesignElement("s", RenreNex.UI.Documents.DesignTool.Stock, "Water");
            var rain = new RenreNex.UI.Documents.DesignElement("r", RenreNex.UI.Documents.DesignTool.Flow, "Rain");
            var drain = new RenreNex.UI.Documents.DesignElement("d", RenreNex.UI.Documents.DesignTool.Flow, "Drain");
            foreach (var element in new[] { stock, rain, drain })
            {
                document.Entries().Add(element);
            }
            // A Link from rain to the stock makes rain an inflow, and a Link from the stock to
            // drain makes drain an outflow. The Arrow from drain to the stock adds no flow, so the
            // inflow grid lists only Rain.
            document.Entries().Add(new RenreNex.UI.Documents.DesignLink(RenreNex.UI.Documents.DesignTool.Link, rain, stock));
            var drainLink = new RenreNex.UI.Documents.DesignLink(RenreNex.UI.Documents.DesignTool.Link, stock, drain);
            document.Entries().Add(drainLink);
            document.Entries().Add(new RenreNex.UI.Documents.DesignLink(RenreNex.UI.Documents.DesignTool.Arrow, drain, stock));

            var inflows = new RenreNex.UI.Equations.InflowPanel();
            inflows.SetModel(stock.GetEquation());
            var inflowGrid = ((StackPanel)inflows.Content).Children.OfType<RenreNex.UI.Parameters.FlowParameterGridPanel>().Single().GridView;
            Assert.Equal(new object[] { "Rain" }, Enumerable.Range(0, inflowGrid.Parameters.Count).Select(i => inflowGrid.Parameters.GetParameter(i).GetName()));
            // Setting Dirty on a listed flow marks the panel modified, and Reset reverts the flag
            // to false.
            rain.GetFlow().Dirty = true;
            Assert.True(inflows.IsModified());
            inflows.Reset();
            Assert.False(rain.GetFlow().Dirty);

            var outflows = new RenreNex.UI.Equations.OutflowPanel();
            outflows.SetModel(stock.GetEquation());
            var outflowGrid = ((StackPanel)outflows.Content).Children.OfType<RenreNex.UI.Parameters.FlowParameterGridPanel>().Single().GridView;
            Assert.Same(drain.GetFlow(), Assert.Single(Enumerable.Range(0, outflowGrid.Parameters.Count).Select(i => outflowGrid.Parameters.GetParameter(i))));
            drain.GetFlow().Dirty = true;
            Assert.True(outflows.IsModified());
            outflows.Reset();
            Assert.False(drain.GetFlow().Dirty);
            // Once Commit has run, the flag is kept, so a later Reset leaves it true.
            drain.GetFlow().Dirty = true;
            outflows.Commit();
            outflows.Reset();
            Assert.True(drain.GetFlow().Dirty);

            var kind = new RenreNex.UI.Equations.DiscriminantPanel();
            kind.SetModel(stock.GetEquation());
            // Only the visible ComboBox is used. A new stock shows "integral", and committing
            // "conveyor" sets the stock type to Scale.Conveyer.
            var kindBox = ((StackPanel)kind.Content).Children.OfType<ComboBox>().Single(box => box.IsVisible);
            Assert.Equal("integral", kindBox.SelectedItem);
            kindBox.SelectedItem = "conveyor";
            Assert.True(kind.IsModified());
            kind.Commit();
            Assert.Equal(Abstractions.Scale.Conveyer, stock.GetStock().StockType());

            // Removing the stock-to-drain link leaves the stock with no flows on its Right side,
            // where the outflow was.
            document.Entries().Remove(drainLink);
            Assert.Empty(stock.GetStock().GetConnections().GetFlows(global::Domain.Alignment.Right));
        }
    }
}
