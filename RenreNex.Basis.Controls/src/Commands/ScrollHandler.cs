/*
 * Delegate type for scroll callbacks, taking a sender and FilterArgs.
 */
namespace Commands
{
    public delegate void ScrollHandler(object p0, FilterArgs p1);
}
