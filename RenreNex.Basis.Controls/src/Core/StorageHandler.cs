/*
 * Callback taking two integers and a ValueSource, with no sender.
 */
namespace Core
{
    public delegate void StorageHandler(int p0, int p1, App.Core.ValueSource p2);
}
