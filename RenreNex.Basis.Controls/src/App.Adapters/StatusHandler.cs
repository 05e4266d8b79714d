/*
 * Delegate type for status callbacks, taking a sender and EnabledKeyValueEventArgs.
 */
namespace App.Adapters
{
    public delegate void StatusHandler(object p0, global::Wrappers.EnabledKeyValueEventArgs p1);
}
