/*
 * Event data that carries a collection of nodes, either taken as it is or wrapped so that readers
 * see layouts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Nodes;

namespace App.TreeNodes;

public class NodeCollectionEventArgs : global::System.EventArgs
{
    private global::System.Collections.ICollection nodes;

    public global::System.Collections.ICollection Nodes()
    {
        return nodes;
    }

    public NodeCollectionEventArgs(global::System.Collections.ICollection nodes)
    {
        this.nodes = nodes;
    }

    public static NodeCollectionEventArgs Of(ICollection nodes)
    {
        return new NodeCollectionEventArgs(nodes);
    }

    /// <summary>
    /// Readers of Nodes() get each element's CreateLayout() result instead of the TreeItem itself,
    /// because the collection is wrapped in a NodeCollection.
    /// </summary>
    public static NodeCollectionEventArgs FromNodes(ICollection items)
    {
        return new NodeCollectionEventArgs(NodeCollection.Wrap(items));
    }
}
