/*
 * Declares a counted, enumerable record index whose Provider is a record root and whose owner is a
 * storage provider read through GetOwner and written through SetOwner. Subscribers hook
 * item-changing and owner-changed notifications, and parameter references are added to it.
 */
using System.Collections;

namespace Adapters
{
    /// <summary>
    /// Counter owned by a storage provider and holding parameters.
    /// </summary>
    public interface IPageHandler : App.Contexts.ICounter, App.Events.IRecordIndex, ICollection, IEnumerable
    {
        /// <summary>
        /// Provider returns a record root, not a storage provider; the storage provider is reached
        /// through GetOwner.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        App.Events.IRecordRoot Provider();

        [System.Runtime.CompilerServices.SpecialName]
        global::Core.IStorageProvider GetOwner();

        [System.Runtime.CompilerServices.SpecialName]
        void SetOwner(global::Core.IStorageProvider p0);

        /// <summary>
        /// ItemChanging takes the archived-record handler type, while OwnerChanged takes the mark
        /// handler type.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemChanging(App.Events.RecordArchivedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemChanging(App.Events.RecordArchivedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddOwnerChanged(App.Events.RecordMarkHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveOwnerChanged(App.Events.RecordMarkHandler p0);

        /// <summary>
        /// AddParameter appends; InsertParameter places at an index.
        /// </summary>
        int AddParameter(global::App.ParameterReference p0);

        /// <summary>
        /// Unlike AddParameter, this returns no int.
        /// </summary>
        void InsertParameter(int p0, global::App.ParameterReference p1);
    }
}
