/*
 * Delegate type for mode callbacks, taking a sender and ItemEventArgs.
 */
namespace App.Adapters
{
    public delegate void ModeHandler(object p0, ItemEventArgs p1);
}
