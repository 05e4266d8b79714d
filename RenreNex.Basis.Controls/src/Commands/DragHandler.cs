/*
 * Delegate type for drag callbacks, taking a sender and CancelableNodeMoveEventArgs.
 */
namespace Commands
{
    public delegate void DragHandler(object p0, Adapters.CancelableNodeMoveEventArgs p1);
}
