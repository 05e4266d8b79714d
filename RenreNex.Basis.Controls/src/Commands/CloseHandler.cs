/*
 * Delegate type for close callbacks, taking a sender and ItemsEventArgs.
 */
namespace Commands
{
    public delegate void CloseHandler(object p0, ItemsEventArgs p1);
}
