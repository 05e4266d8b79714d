/*
 * Delegate type for sort callbacks, taking a sender and SortArgs.
 */
namespace Commands
{
    public delegate void SortHandler(object p0, SortArgs p1);
}
