namespace App.Contexts
{
    /// <summary>
    /// Receives the record events of one node of a record store.
    /// </summary>
    public interface IAddSink
    {
        void OnNodeAdded(object sender, global::Core.NodeEventArgs e);
    }
}
