namespace App.Contexts
{
    /// <summary>
    /// Receives the removals of one indexed item of a record store.
    /// </summary>
    public interface IEventSource
    {
        void OnItemDetached(object sender, global::Nodes.IndexedItem e);
    }
}
