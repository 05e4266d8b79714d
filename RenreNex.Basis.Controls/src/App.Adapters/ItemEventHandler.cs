/*
 * Delegate type for item events, taking a sender and KeyValueEventArgs.
 */
namespace App.Adapters
{
    public delegate void ItemEventHandler(object p0, KeyValueEventArgs p1);
}
