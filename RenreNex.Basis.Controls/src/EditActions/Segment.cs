/*
 * Event data holding a series index and start, middle, finish and extent values, all set once at
 * construction. The point series and priority go to the SeriesKindEventArgs base.
 */
using App.Adapters;
using Wrappers;

namespace EditActions
{
    public class Segment : SeriesKindEventArgs
    {
        private int series;
        private double start, middle, finish, extent;

        /// <summary>
        /// The new modifier hides a base member named Series, so code holding the base type reads
        /// that member instead of this field.
        /// </summary>
        public new int Series =>
            series;

        public double Start =>
            start;

        public double Middle =>
            middle;

        public double Finish =>
            finish;

        public double Extent =>
            extent;

        public Segment(PointSeries pointSeries, Priority priority, int series, double start, double middle, double finish, double extent)
            : base(pointSeries, priority)
        {
            this.series = series;
            this.start = start;
            this.middle = middle;
            this.finish = finish;
            this.extent = extent;
        }
    }
}
