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
using Xunit;

namespace RenreNex.Tests
{
    public class DiagramTests
    {
        private static (Window, EditorView, Document) OpenCanvas()
        {
            Document document = new Document("page");
            EditorView view = EditorView.Create(document);
            Window window = new Window { Width = 800, Height = 600, Content = view };
            window.Show();
            return (window, view, document);
        }

        /// <summary>J6: a palette choice places an element where the pointer is released; a drag moves it.</summary>
        [AvaloniaFact]
        public void ElementIsPlacedOnThePageAndMoved()
        {
            var (window, view, document) = OpenCanvas();
            SelectionHolder palette = new SelectionHolder();
            using var interaction = InteractionHandlers.BeginInteraction(palette, view, null);
            palette.Selection = FSharpOption<EditorWorkspace>.Some(new EditorWorkspace(id => new FrameElement(id, ShapeKind.Rectangle, 40, 30)));

            window.MouseMove(new Point(100, 100));
            window.MouseDown(new Point(100, 100), MouseButton.Left);
            window.MouseUp(new Point(100, 100), MouseButton.Left);

            FrameElement element = Assert.IsType<FrameElement>(Assert.Single(document.Entries()));
            FrameModel frame = (FrameModel)element.Handle();
            Assert.False(element.IsPending());
            Assert.Null(palette.Selection);
            Assert.Equal((100.0, 100.0), (frame.Left(), frame.Top()));

            window.MouseDown(new Point(110, 110), MouseButton.Left);
            window.MouseMove(new Point(160, 151));
            window.MouseUp(new Point(160, 151), MouseButton.Left);

            Assert.True(element.IsSelected());
            Assert.Equal((150.0, 140.0, 40.0, 30.0), (frame.Left(), frame.Top(), frame.Width(), frame.Height()));
        }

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
            palette.Selection = FSharpOption<EditorWorkspace>.Some(new EditorWorkspace(id => new FrameElement(id, ShapeKind.Ellipse, 40, 30)));

            window.MouseMove(new Point(200, 200));
            Assert.Single(document.Entries());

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
            int drawn = ((CenteringView)view).Surface.Pane.Children.Count;

            element.B(true);
            Assert.Equal(drawn + 8, ((CenteringView)view).Surface.Pane.Children.Count);

            window.MouseDown(new Point(100, 100), MouseButton.Left);
            window.MouseMove(new Point(121, 109));
            window.MouseUp(new Point(121, 109), MouseButton.Left);
            Assert.Equal((120.0, 110.0, 20.0, 20.0), (frame.Left(), frame.Top(), frame.Width(), frame.Height()));

            window.MouseDown(new Point(120, 110), MouseButton.Left);
            window.MouseMove(new Point(300, 300));
            window.MouseUp(new Point(300, 300), MouseButton.Left);
            Assert.Equal((140.0, 130.0, 0.0, 0.0), (frame.Left(), frame.Top(), frame.Width(), frame.Height()));

            element.B(false);
            Assert.Equal(drawn, ((CenteringView)view).Surface.Pane.Children.Count);
        }

        /// <summary>A press selects the element under it alone; Shift adds or takes away; a rubber band selects what lies inside it.</summary>
        [AvaloniaFact]
        public void PressesAndRubberBandSelect()
        {
            var (window, view, document) = OpenCanvas();
            FrameElement first = Place(document, 100, 100);
            FrameElement second = Place(document, 200, 100);
            FrameElement third = Place(document, 400, 300);
            using var press = PressSubscriptions.ObserveLeftPress(view);
            using var band = PressSubscriptions.ObserveLeftPressVariant(view);

            window.MouseDown(new Point(110, 110), MouseButton.Left);
            window.MouseUp(new Point(110, 110), MouseButton.Left);
            window.MouseDown(new Point(210, 110), MouseButton.Left, RawInputModifiers.Shift);
            window.MouseUp(new Point(210, 110), MouseButton.Left, RawInputModifiers.Shift);
            Assert.Equal(new[] { true, true, false }, new[] { first.IsSelected(), second.IsSelected(), third.IsSelected() });

            window.MouseDown(new Point(110, 110), MouseButton.Left, RawInputModifiers.Shift);
            window.MouseUp(new Point(110, 110), MouseButton.Left, RawInputModifiers.Shift);
            window.MouseDown(new Point(210, 110), MouseButton.Left);
            window.MouseUp(new Point(210, 110), MouseButton.Left);
            Assert.Equal(new[] { false, true, false }, new[] { first.IsSelected(), second.IsSelected(), third.IsSelected() });

            window.MouseDown(new Point(350, 250), MouseButton.Left);
            window.MouseMove(new Point(500, 400));
            window.MouseUp(new Point(500, 400), MouseButton.Left);
            Assert.Equal(new[] { false, true, true }, new[] { first.IsSelected(), second.IsSelected(), third.IsSelected() });
        }
    }
}
