/*
 * Delegate type for copy callbacks, taking a sender and OwnedItemEventArgs.
 */
namespace Core
{
    public delegate void CopyHandler(object p0, global::Nodes.OwnedItemEventArgs p1);
}
