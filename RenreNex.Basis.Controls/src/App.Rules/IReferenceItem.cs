using App.Events;
using Core;

namespace App.Rules
{
    /// <summary>
    /// An item of a reference list as the list sees it: it belongs to the list's owner, follows
    /// the list's suspension and tells of its changes.
    /// </summary>
    public interface IReferenceItem
    {
        IStorageProvider GetOwner();

        void SetOwner(IStorageProvider owner);

        void Suspend();

        void Resume();

        event RecordArchivedHandler ItemChanging;

        event RecordMarkHandler OwnerChanged;
    }
}
