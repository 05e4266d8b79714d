namespace App.Contexts
{
    /// <summary>
    /// Receives the removals of a batch of a record store.
    /// </summary>
    public interface IRemoveSinkBase
    {
        void OnBatchRemoved(object sender, global::Core.CollectionEventArgs e);
    }
}
