/*
 * Three attach methods shaped like event handlers: HandleAttach fits ItemChangedHandler and
 * HandleAttachParent fits CopyHandler.
 */
namespace Core
{
    public interface IStorageBinder
    {
        void HandleAttach(object p0, NodeEventArgs p1);

        void HandleAttachParent(object p0, global::Nodes.OwnedItemEventArgs p1);

        void HandleAttachList(object p0, global::Nodes.OwnedItemsEventArgs p1);
    }

}
