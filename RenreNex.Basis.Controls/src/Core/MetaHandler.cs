/*
 * Delegate type for meta callbacks, taking a sender and a RangedItem.
 */
namespace Core
{
    public delegate void MetaHandler(object p0, global::Nodes.RangedItem p1);
}
