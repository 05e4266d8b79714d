/*
 * Delegate type for click callbacks, taking a sender and ItemEventArgs.
 */
namespace Commands
{
    public delegate void ClickHandler(object p0, ItemEventArgs p1);
}
