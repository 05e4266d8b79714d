namespace App.Events;

//A collection view that exposes the wrapped values of its nodes
public class NodeCollectionView : System.Collections.ICollection
{
    private readonly System.Collections.ICollection inner;

    private NodeCollectionView(System.Collections.ICollection collection)
    {
        this.inner = collection;
    }

    public static NodeCollectionView Wrap(System.Collections.ICollection collection) => new NodeCollectionView(collection);

    //Gets the original collection
    public System.Collections.ICollection GetInner() => this.inner;

    //Returns an attribute indicating whether access to the collection is synchronized (thread safe)
    public bool IsSynchronized => this.inner.IsSynchronized;

    //Gets an object that can be used to synchronize access to the collection
    public object SyncRoot => this.inner.SyncRoot;

    //Gets the number of items in the collection
    public int Count => this.inner.Count;

    //Copies the wrapped values of the items to the specified array
    public void CopyTo(System.Array array, int index)
    {
        // Every item must be a TreeNode; any other item makes the cast throw an
        // InvalidCastException.
        foreach (App.TreeNodes.TreeNode node in this.inner)
        {
            // Starting at index, one slot is written per item, so the array needs Count free slots
            // from there or SetValue throws.
            array.SetValue(node.CreateStyle(), index++);
        }
    }

    /// <summary>
    /// Enumerates lazily over the inner collection, so changes to it show up in this view.
    /// </summary>
    public System.Collections.IEnumerator GetEnumerator() => new NodeEnumerator(this.inner.GetEnumerator());

    private class NodeEnumerator : System.Collections.IEnumerator
    {
        private readonly System.Collections.IEnumerator inner;

        public NodeEnumerator(System.Collections.IEnumerator inner)
        {
            this.inner = inner;
        }

        //Resets the enumerator
        public void Reset() => this.inner.Reset();

        //Moves the iterator to the next element
        public bool MoveNext() => this.inner.MoveNext();

        //Gets a value wrapped by the iterator
        public object Current => ((App.TreeNodes.TreeNode)this.inner.Current).CreateStyle();
    }
}
