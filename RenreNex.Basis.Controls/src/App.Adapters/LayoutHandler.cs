/*
 * Delegate type for layout callbacks, taking a sender and SeriesChangedArgs.
 */
namespace App.Adapters
{
    public delegate void LayoutHandler(object p0, SeriesChangedArgs p1);
}
