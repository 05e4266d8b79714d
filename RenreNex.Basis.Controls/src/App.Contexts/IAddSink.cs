namespace App.Contexts
{
    /// <summary>
    /// Receives the record events of one node of a record store.
    /// </summary>
    public interface IAddSink
    {
        void A(object sender, global::Core.NodeEventArgs e);
    }
}
