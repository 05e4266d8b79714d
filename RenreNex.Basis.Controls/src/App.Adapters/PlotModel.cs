/*
 * Mutable settings for a plot: a bounds rectangle, an Alignment table, a step count, a tolerance
 * and a selection key. Each new instance starts from the static defaults, with no selection. The
 * four edge properties read and write through Bounds.
 */
using App.Core;

namespace App.Adapters
{
    public class PlotModel
    {
        private RectangleD bounds;
        private Alignment table;
        private int steps;
        private double tolerance;
        private TemplateKey selection;
        
        public PlotModel()
        {
            // DefaultBounds builds a new RectangleD on every read, so each model gets its own
            // rectangle.
            bounds = DefaultBounds;
            table = DefaultTable;
            steps = DefaultSteps;
            tolerance = DefaultTolerance;
            selection = null;
        }

        public double Left
        {
            get => bounds.GetX();
            // Width comes from GetRight() read before X moves. For example, with right at 100,
            // Left = 20 gives width 80 and X 20. Swapping the two calls would read GetRight()
            // after X had changed.
            set
            {
                bounds.SetWidth(bounds.GetRight() - value);
                bounds.SetX(value);
            }
        }

        public double Right
        {
            get => bounds.GetRight();
            // Only the width changes here, so X holds; for example, X 0 and Right = 60 give width
            // 60.
            set => bounds.SetWidth(value - bounds.GetX());
        }

        public double Top
        {
            get => bounds.GetY();
            // The same order rule as Left applies, using height and Y.
            set
            {
                bounds.SetHeight(bounds.GetBottom() - value);
                bounds.SetY(value);
            }
        }

        public double Bottom
        {
            get => bounds.GetBottom();
            set => bounds.SetHeight(value - bounds.GetY());
        }

        public RectangleD Bounds
        {
            get => bounds;
            set => bounds = value;
        }

        public Alignment Table
        {
            get => table;
            set => table = value;
        }

        public int Steps
        {
            get => steps;
            set => steps = value;
        }

        public double Tolerance
        {
            get => tolerance;
            set => tolerance = value;
        }

        public TemplateKey Selection
        {
            get => selection;
            set => selection = value;
        }

        public static RectangleD DefaultBounds =>
            new RectangleD(0.0, 0.0, 100.0, 100.0);

        public static Alignment DefaultTable => 
            Alignment.Linear;

        public static int DefaultSteps => 
            11;

        public static double DefaultTolerance => 
            1E-3;
    }
}
