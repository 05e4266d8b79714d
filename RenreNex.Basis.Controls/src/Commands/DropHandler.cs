/*
 * Delegate type for drop callbacks, taking a sender and NodesEventArgs.
 */
namespace Commands
{
    public delegate void DropHandler(object p0, NodesEventArgs p1);
}
