/*
 * Delegate type for storage events, taking a sender and a PairedLayout.
 */
namespace Core
{
    public delegate void StorageEventHandler(object p0, global::Wrappers.PairedLayout p1);
}
