/*
 * Delegate type for refresh callbacks, taking a sender and ItemReplacedArgs.
 */
namespace Commands
{
    public delegate void RefreshHandler(object p0, ItemReplacedArgs p1);
}
