/*
 * Delegate type for filter callbacks, taking a sender and PairChangeEventArgs.
 */
namespace Commands
{
    public delegate void FilterHandler(object p0, PairChangeEventArgs p1);
}
