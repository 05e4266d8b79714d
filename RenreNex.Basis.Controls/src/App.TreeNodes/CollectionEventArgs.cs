/*
 * Event data that carries a collection of items and hands the same reference back from Items().
 */
using System.Collections;

namespace App.TreeNodes;

public class CollectionEventArgs : global::System.EventArgs
{
    private System.Collections.ICollection items;

    public System.Collections.ICollection Items()
    {
        return items;
    }

    public CollectionEventArgs(System.Collections.ICollection items)
    {
        this.items = items;
    }
}
