/*
 * Delegate type for selection callbacks, taking a sender and an ElementChange.
 */
namespace Commands
{
    public delegate void SelectionHandler(object p0, ElementChange p1);
}
