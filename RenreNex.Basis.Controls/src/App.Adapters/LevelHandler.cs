/*
 * Delegate type for level callbacks, taking a sender and SeriesKindEventArgs.
 */
namespace App.Adapters
{
    public delegate void LevelHandler(object p0, global::Wrappers.SeriesKindEventArgs p1);
}
