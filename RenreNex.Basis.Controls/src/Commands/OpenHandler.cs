/*
 * Delegate type for open callbacks, taking a sender and GroupArgs.
 */
namespace Commands
{
    public delegate void OpenHandler(object p0, GroupArgs p1);
}
