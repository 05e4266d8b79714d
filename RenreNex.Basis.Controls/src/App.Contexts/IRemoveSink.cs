namespace App.Contexts
{
    /// <summary>
    /// Receives the record events of a batch of a record store.
    /// </summary>
    public interface IRemoveSink
    {
        void OnBatchAdded(object sender, global::Core.CollectionEventArgs e);
    }
}
