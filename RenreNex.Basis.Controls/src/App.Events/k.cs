namespace App.Events;

//Contains a collection of nodes
public class NodesEventArgs : System.EventArgs
{
    private readonly System.Collections.ICollection nodes;

    //Gets the original collection
    public System.Collections.ICollection GetNodes() => this.nodes;

    //Initializes a new instance of the class
    public NodesEventArgs(System.Collections.ICollection nodes)
    {
        // Keeps the collection reference as given, so later changes to it are visible to handlers.
        this.nodes = nodes;
    }

    //Initializes a new instance of the class
    public static NodesEventArgs Create(System.Collections.ICollection nodes) => new NodesEventArgs(nodes);

    //Initializes a new instance of the class with a wrapping view of the collection
    public static NodesEventArgs CreateWrapped(System.Collections.ICollection nodes) => new NodesEventArgs(NodeCollectionView.Wrap(nodes));
}

//Contains the data of a collection
public class ChangedNodesEventArgs : System.EventArgs
{
    private readonly System.Collections.ICollection nodes;

    //Returns the raw data
    public System.Collections.ICollection GetNodes() => this.nodes;

    //Initializes a new instance of the class
    public ChangedNodesEventArgs(System.Collections.ICollection nodes)
    {
        // Keeps the reference as given; null is accepted here without a check.
        this.nodes = nodes;
    }
}
