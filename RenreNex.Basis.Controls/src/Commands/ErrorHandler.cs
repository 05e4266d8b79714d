/*
 * Delegate type for error callbacks, taking a sender and NodeMoveEventArgs.
 */
namespace Commands
{
    public delegate void ErrorHandler(object p0, App.Contexts.NodeMoveEventArgs p1);
}
