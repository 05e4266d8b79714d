/*
 * Delegate type for delete callbacks, taking a sender and ClearArgs.
 */
namespace Commands
{
    public delegate void DeleteHandler(object p0, ClearArgs p1);
}
