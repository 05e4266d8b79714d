/*
 * Event data that holds a caller-supplied collection and returns that same reference from Items().
 */
using System;
using System.Collections;
using Nodes;

namespace App.TreeNodes;

public class NodeListEventArgs : global::System.EventArgs
{
    private global::System.Collections.ICollection items;

    public global::System.Collections.ICollection Items()
    {
        return items;
    }

    public NodeListEventArgs(global::System.Collections.ICollection items)
    {
        this.items = items;
    }
}
