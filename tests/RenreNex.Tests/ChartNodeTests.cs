/*
 * Checks a graph element on a diagram page, using one fixture: GraphOfStock uses the
 * DiagramPageTests helpers to place a stock and a graph, select the graph, give the stock the
 * equation 100 and add it to the graph's plotted source. One test saves the project, runs the
 * simulation while pumping the UI dispatcher, then reads the image the graph drew. The other edits
 * the x axis in the plot editor, whose form it reaches by reflection, and checks Cancel, OK and a
 * save-and-reopen round trip.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using App;
using App.Selection;
using Collections;
using RenreNex.UI.Documents;
using RenreNex.UI.Projects;
using Xunit;

namespace RenreNex.Tests
{
    /// <summary>
    /// A graph on a page is a chart node: its plot, the variables it plots, its axes, and the image
    /// it draws the runs in.
    /// </summary>
    public class ChartNodeTests
    {
        /// <summary>A page with a stock, Stock1 = 100, and a graph that plots it, selected.</summary>
        private static (ProjectForm, DesignElement) GraphOfStock()
        {
            var (form, window, page, design) = DiagramPageTests.OpenPage();
            design.ToolBar.SelectTool(DesignTool.Stock);
            DiagramPageTests.Click(window, design, 400, 100);
            // Placing an element leaves the pointer tool selected, as
            // ElementsArePlacedMovedAndConnectedOnThePage asserts. So the second click, at (120,
            // 120) inside the graph placed at (100, 100), selects the graph instead of placing
            // another.
            design.ToolBar.SelectTool(DesignTool.Graph);
            DiagramPageTests.Click(window, design, 100, 100);
            DiagramPageTests.Click(window, design, 120, 120);
            var elements = page.GetModel().GetDocument().Entries().OfType<DesignElement>().ToArray();
            var stock = elements.Single(e => e.Tool == DesignTool.Stock);
            stock.GetEquation().SetEquation("100");
            var graph = elements.Single(e => e.Tool == DesignTool.Graph);
            // Adding the stock's equation to the style's Source makes the graph plot Stock1
            // without going through the plot editor.
            graph.GetStyle().Source.Add(stock.GetEquation());
            return (form, graph);
        }

        /// <summary>The graph on the page is a provider of the run; at its end the graph draws what it plots in the image that fills its frame.</summary>
        [AvaloniaFact]
        public void GraphOnThePageDrawsTheRun()
        {
            var (form, graph) = GraphOfStock();
            // A new Guid gives a file name in the temporary folder that repeated runs do not
            // share.
            string path = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".qualeto");
            // Sets the file manager's private filePath field by reflection, so Save writes to this
            // path. The file is deleted right after, and the simulation starts only after the
            // project has been saved.
            typeof(ProjectFile).GetField("filePath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(form.FileManager, path);
            form.FileManager.Save();
            File.Delete(path);
            form.SimulationPanel.TryStartSimulation();
            var source = form.Model.ModelSource;
            // Waits at most 1000 rounds of 10 ms, about ten seconds, while the job still runs or
            // the panel is not complete. RunJobs in each round runs the work posted to the UI
            // thread, which this test itself holds.
            for (int i = 0; i < 1000 && (source.Job.IsRunning || !form.SimulationPanel.IsComplete); i++)
            {
                Thread.Sleep(10);
                Dispatcher.UIThread.RunJobs();
            }
            // One more pass runs whatever was posted between the last round and the end of the
            // loop.
            Dispatcher.UIThread.RunJobs();

            // After the run the graph's shape is an image with a bitmap source, 160 by 120 here,
            // the size of the graph's frame.
            var image = graph.GetGraph().GetShape();
            Assert.IsType<Bitmap>(image.Source);
            Assert.Equal((160.0, 120.0), (image.Width, image.Height));
        }

        /// <summary>The plot editor edits the axes of the graph, a y axis for each plotted variable; Cancel puts them back, OK keeps them, and they are saved with the page.</summary>
        [AvaloniaFact]
        public void PlotEditorEditsTheAxes()
        {
            var (form, graph) = GraphOfStock();
            // Uses the Plot menu, runs the posted jobs so the form exists, then reads the form's
            // private editPlotForm field to reach its editor.
            Control OpenEditor()
            {
                DiagramPageTests.ClickWindowMenu(form, "Plot");
                Dispatcher.UIThread.RunJobs();
                return ((RenreNex.UI.Graphs.PlotForm)typeof(ProjectForm).GetField("editPlotForm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form)).DiagramEditor;
            }
            void Press(Control editor, string text)
            {
                editor.GetLogicalDescendants().OfType<Button>().Single(b => b.Content as string == text).RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
            }
            // Turns off Auto scale in the row whose first label reads X axis and types the limits
            // into that row's first two text boxes. RunJobs lets the edits reach the axis before
            // the asserts.
            void SetX(Control editor, string minimum, string maximum)
            {
                var scale = editor.GetLogicalDescendants().OfType<CheckBox>().Single(c => c.Content as string == "Auto scale" && ((StackPanel)c.Parent).Children.OfType<Label>().First().Content as string == "X axis");
                scale.IsChecked = false;
                var boxes = ((StackPanel)scale.Parent).Children.OfType<TextBox>().ToArray();
                boxes[0].Text = minimum;
                boxes[1].Text = maximum;
                Dispatcher.UIThread.RunJobs();
            }
            var node = graph.GetGraph();
            Assert.Equal(1, node.GetYAxes().Count);

            var editor = OpenEditor();
            Assert.Equal(2, editor.GetLogicalDescendants().OfType<CheckBox>().Count(c => c.Content as string == "Auto scale"));
            SetX(editor, "2", "8");
            // The unchecked Auto scale reaches the axis at once, before OK, so Cancel has
            // something to put back.
            Assert.False(node.GetXAxis().IsVisible);
            Press(editor, "Cancel");
            Assert.True(node.GetXAxis().IsVisible);

            editor = OpenEditor();
            SetX(editor, "2", "8");
            Press(editor, "OK");

            var model = DiagramPageTests.Reopened(form);
            var reopened = model.LibraryObjects().GetItem(0).GetDocument().Entries().OfType<DesignElement>().Single(e => e.Tool == DesignTool.Graph).GetGraph();
            // The saved x axis reads back Auto scale off as IsVisible false, the minimum 2 through
            // Opacity and the maximum 8 through MaxValue.
            Assert.Equal((false, 2.0, 8.0), (reopened.GetXAxis().IsVisible, reopened.GetXAxis().Opacity, reopened.GetXAxis().MaxValue));
            Assert.Equal(new object[] { "Stock1" }, reopened.GetParameters().Cast<IBindingSource>().Select(p => p.GetName()));
            Assert.Equal(1, reopened.GetYAxes().Count);
        }
    }
}
