/*
 * Delegate type for state changes, taking a sender and ChangeEventArgs.
 */
namespace Commands
{
    public delegate void StateChangedHandler(object p0, ChangeEventArgs p1);
}
