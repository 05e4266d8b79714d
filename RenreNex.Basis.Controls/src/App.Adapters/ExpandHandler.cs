/*
 * Delegate type for expand callbacks, taking a sender and a Segment.
 */
namespace App.Adapters
{
    public delegate void ExpandHandler(object p0, global::EditActions.Segment p1);
}
