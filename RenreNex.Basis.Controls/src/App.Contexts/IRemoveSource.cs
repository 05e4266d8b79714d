namespace App.Contexts
{
    /// <summary>
    /// Receives the removals of one node of a record store.
    /// </summary>
    public interface IRemoveSource
    {
        void A(object sender, global::Core.NodeEventArgs e);
    }
}
