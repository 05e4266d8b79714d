/*
 * Holds one entry of a reference list: a key, the storage it points to, the bound parameter
 * reference and the list's owner provider. Each setter does nothing when the new value matches the
 * old one, compared with != for the key and by reference for storage and owner. The key and
 * storage setters call a virtual before-hook, assign the field, then call a virtual after-hook.
 * Their notes are skipped while Suspend has been called more often than Resume.
 */
using System.Collections;
using System.Collections.Specialized;
using Adapters;
using App.Contexts;
using App.Events;
using App.Rules;
using Core;

namespace App.Controls.Base
{
    /// <summary>
    /// A reference held in a reference list: a key (the parameter's name), the storage it refers
    /// to, the reference parameter it binds and the owner of the list. Changing the key or the
    /// storage raises the hook before and after the change and the note events; while suspended
    /// no notes are raised.
    /// </summary>
    public class ReferenceBase : IHandleSource, IReferenceItem
    {
        private VersionedName key;
        private IStorageProvider storage;
        private ParameterReference parameter;
        private IStorageProvider owner;
        private IDictionary settings;
        private bool inactive;
        private int suspendCount;

        /// <summary>
        /// Handler lists that change only through the Add and Remove methods below. Each list is
        /// null while nothing is attached, which is why every raise checks for null first.
        /// </summary>
        private RecordFilterHandler noteChanged;
        private RecordArchivedHandler noteSaved;
        private RecordMarkHandler marked;
        private RecordBatchHandler batchStarted;
        private RecordBatchHandler batchCompleted;

        public ReferenceBase()
        {
        }

        public VersionedName GetKey()
        {
            return key;
        }

        public void SetKey(VersionedName value)
        {
            // The old key is captured first so both hooks receive the same pair. The field changes
            // only between OnKeyChanging and OnKeyChanged, so an override of the former still sees
            // the old key.
            if (key != value)
            {
                VersionedName oldKey = key;
                OnKeyChanging(oldKey, value);
                key = value;
                OnKeyChanged(oldKey, value);
            }
        }

        public IStorageProvider GetStorage()
        {
            return storage;
        }

        public void SetStorage(IStorageProvider value)
        {
            // Compares by reference, so a distinct provider that is otherwise equal still counts
            // as a change and runs both storage hooks.
            if (!object.ReferenceEquals(storage, value))
            {
                IStorageProvider oldStorage = storage;
                OnStorageChanging(oldStorage, value);
                storage = value;
                OnStorageChanged(oldStorage, value);
            }
        }

        /// <summary>
        /// Takes the reference out of use; its storage is kept for a later Reactivate.
        /// </summary>
        public void Inactivate()
        {
            // Repeated calls are ignored: OnInactivating runs only on the transition from active
            // to inactive, and the storage field is left untouched.
            if (!inactive)
            {
                OnInactivating();
                inactive = true;
            }
        }

        public void Reactivate()
        {
            if (inactive)
            {
                // The hook receives the stored provider while the flag still says inactive. The
                // flag is cleared only after the hook returns.
                OnReactivating(storage);
                inactive = false;
            }
        }

        public bool IsSuspended()
        {
            return suspendCount > 0;
        }

        public void Suspend()
        {
            suspendCount++;
        }

        public void Resume()
        {
            // There is no lower bound. A Resume without a matching Suspend takes the count below
            // zero, and later Suspend calls must make that up before IsSuspended turns true.
            suspendCount--;
        }

        protected virtual void OnKeyChanging(VersionedName oldKey, VersionedName newKey)
        {
        }

        protected virtual void OnKeyChanged(VersionedName oldKey, VersionedName newKey)
        {
            if (!IsSuspended() && noteChanged != null)
            {
                noteChanged(this, new KeyChangedEventArgs(this, oldKey, newKey));
            }
        }

        protected virtual void OnStorageChanging(IStorageProvider oldStorage, IStorageProvider newStorage)
        {
            // Raises the interface's ItemChanging event before the field changes. It is skipped
            // while suspended or when no handler is attached.
            if (!IsSuspended() && itemChanging != null)
            {
                itemChanging(this, new ValueChangeEventArgs(this, oldStorage, newStorage));
            }
        }

        protected virtual void OnStorageChanged(IStorageProvider oldStorage, IStorageProvider newStorage)
        {
            if (!IsSuspended() && noteSaved != null)
            {
                noteSaved(this, new ValueChangeEventArgs(this, oldStorage, newStorage));
            }
        }

        protected virtual void OnInactivating()
        {
        }

        protected virtual void OnReactivating(IStorageProvider storage)
        {
        }

        /// <summary>
        /// Explicit implementation, reachable only through an IHandleSource reference. It returns
        /// the parameter set by SetOwner, not the owner provider.
        /// </summary>
        ParameterReference IHandleSource.Owner()
        {
            return parameter;
        }

        public void SetOwner(ParameterReference value)
        {
            parameter = value;
        }

        public IStorageProvider GetProvider()
        {
            return owner;
        }

        public void SetProvider(IStorageProvider value)
        {
            if (!object.ReferenceEquals(owner, value))
            {
                IStorageProvider oldOwner = owner;
                // The field is assigned before either event fires, so handlers that call
                // GetProvider see the new owner. Unlike the key and storage changes, these events
                // fire even while suspended.
                owner = value;
                if (ownerChanged != null)
                {
                    ownerChanged(this, new ValuePairEventArgs(oldOwner, value));
                }
                if (marked != null)
                {
                    marked(this, new ValuePairEventArgs(oldOwner, value));
                }
            }
        }

        IStorageProvider IReferenceItem.GetOwner()
        {
            return owner;
        }

        void IReferenceItem.SetOwner(IStorageProvider value)
        {
            // Goes through SetProvider, so the interface setter gets the same reference check and
            // both events.
            SetProvider(value);
        }

        private RecordArchivedHandler itemChanging;
        private RecordMarkHandler ownerChanged;

        event RecordArchivedHandler IReferenceItem.ItemChanging
        {
            add { itemChanging += value; }
            remove { itemChanging -= value; }
        }

        event RecordMarkHandler IReferenceItem.OwnerChanged
        {
            add { ownerChanged += value; }
            remove { ownerChanged -= value; }
        }

        public IDictionary Settings()
        {
            // Created on the first call and kept, so later calls return the same dictionary.
            if (settings == null)
            {
                settings = new HybridDictionary();
            }
            return settings;
        }

        /// <summary>
        /// Returns the key for the IRecordNotifier view, while Changes returns the current storage.
        /// </summary>
        VersionedName IRecordNotifier.Owner()
        {
            return key;
        }

        public IStorageProvider Changes()
        {
            return storage;
        }

        public void AddNoteChanged(RecordFilterHandler handler)
        {
            noteChanged += handler;
        }

        public void RemoveNoteChanged(RecordFilterHandler handler)
        {
            noteChanged -= handler;
        }

        public void AddNoteSaved(RecordArchivedHandler handler)
        {
            noteSaved += handler;
        }

        public void RemoveNoteSaved(RecordArchivedHandler handler)
        {
            noteSaved -= handler;
        }

        public void AddMarkedHandler(RecordMarkHandler handler)
        {
            marked += handler;
        }

        public void RemoveMarkedHandler(RecordMarkHandler handler)
        {
            marked -= handler;
        }

        public void AddBatchStartedHandler(RecordBatchHandler handler)
        {
            batchStarted += handler;
        }

        public void RemoveBatchStartedHandler(RecordBatchHandler handler)
        {
            batchStarted -= handler;
        }

        public void AddBatchCompletedHandler(RecordBatchHandler handler)
        {
            batchCompleted += handler;
        }

        public void RemoveBatchCompletedHandler(RecordBatchHandler handler)
        {
            batchCompleted -= handler;
        }
    }
}
