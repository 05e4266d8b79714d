/*
 * Delegate type for zoom callbacks, taking a sender and NodeEventArgs.
 */
namespace Commands
{
    public delegate void ZoomHandler(object p0, NodeEventArgs p1);
}
