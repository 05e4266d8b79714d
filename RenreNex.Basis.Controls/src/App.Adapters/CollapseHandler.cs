/*
 * Delegate type for collapse callbacks, taking a sender and ActionEventArgs.
 */
namespace App.Adapters
{
    public delegate void CollapseHandler(object p0, ActionEventArgs p1);
}
