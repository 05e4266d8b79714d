/*
 * Delegate type for print callbacks, taking a sender and SourcePairEventArgs.
 */
namespace Commands
{
    public delegate void PrintHandler(object p0, SourcePairEventArgs p1);
}
