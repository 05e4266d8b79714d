// Stand-in for OxyPlot.Wpf's PlotView (OxyPlot.Wpf is not served by NuGet): a WPF element that
// draws a PlotModel of OxyPlot.Core through WpfRenderContext. It holds only what the WPF charts use.
namespace OxyPlot.Wpf
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Shows a plot model; the model is laid out and drawn at the element's size.
    /// </summary>
    public class PlotView : Control
    {
        /// <summary>
        /// The model shown.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model", typeof(PlotModel), typeof(PlotView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            PlotModel model = Model;
            if (model == null || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }
            IPlotModel plot = model;
            plot.Update(true);
            drawingContext.PushClip(new RectangleGeometry(new Rect(0, 0, ActualWidth, ActualHeight)));
            plot.Render(new WpfRenderContext(drawingContext), new OxyRect(0, 0, ActualWidth, ActualHeight));
            drawingContext.Pop();
        }
    }
}
