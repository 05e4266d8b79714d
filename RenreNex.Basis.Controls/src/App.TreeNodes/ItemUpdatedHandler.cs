/*
 * Delegate type for item updates, taking a sender and ValueEventArgs.
 */
namespace App.TreeNodes
{
    public delegate void ItemUpdatedHandler(object p0, ValueEventArgs p1);

}
