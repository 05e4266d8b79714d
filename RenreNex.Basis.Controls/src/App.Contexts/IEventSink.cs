namespace App.Contexts
{
    /// <summary>
    /// Receives the record events of one indexed item of a record store.
    /// </summary>
    public interface IEventSink
    {
        void OnItemAttached(object sender, global::Nodes.IndexedItem e);
    }
}
