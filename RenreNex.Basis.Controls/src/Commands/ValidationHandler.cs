/*
 * Delegate type for validation callbacks, taking a sender and IndexRangeEventArgs2.
 */
namespace Commands
{
    public delegate void ValidationHandler(object p0, App.Contexts.IndexRangeEventArgs2 p1);
}
