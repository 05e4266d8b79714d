/*
 * A notify source that tests intersection with a rectangle or a point.
 */
namespace App.Contexts
{
    public interface IFormatter : Hosting.INotifySource
    {
        bool Intersects(App.Core.RectangleD p0);

        bool Intersects(App.Core.PointD p0);
    }
}
