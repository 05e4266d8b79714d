/*
 * Two delegate types: item changed with NodeEventArgs, item added with NavigationEventArgs.
 */
namespace App.TreeNodes
{
    public delegate void ItemChangedHandler(object p0, NodeEventArgs p1);

    public delegate void ItemAddedHandler(object p0, NavigationEventArgs p1);
}
