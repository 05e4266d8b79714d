namespace App.Contexts
{
    /// <summary>
    /// Receives the removals of one node of a record store.
    /// </summary>
    public interface IRemoveSource
    {
        void OnNodeRemoved(object sender, global::Core.NodeEventArgs e);
    }
}
