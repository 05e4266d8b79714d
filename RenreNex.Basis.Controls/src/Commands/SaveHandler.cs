/*
 * Delegate type for save callbacks, taking a sender and ItemMovedArgs.
 */
namespace Commands
{
    public delegate void SaveHandler(object p0, ItemMovedArgs p1);
}
