/*
 * Declares the contracts for record-level notifications: delegate types that pair a sender with a
 * specific event-args type, interfaces that return related objects or register and unregister
 * those delegates, and small enums. Implementations decide when each handler fires. Subscription
 * is exposed as explicit Add/Remove method pairs rather than C# event members, so a caller that
 * registers through an Add method must call the matching Remove method to stop receiving
 * callbacks. The interfaces connect through shared types: IRecordHost hands out IRecordNotifier
 * instances, and IRecordIndex finds them by VersionedName or by instance.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Text;

namespace App.Events
{
    /// <summary>
    /// Every delegate here returns void, so a handler cannot pass a result back to whoever raised
    /// the notification; anything it reports has to go through the args object or other state.
    /// </summary>
    public delegate void RecordHandler(object sender, NodesEventArgs e);

    public delegate void CommandHandler(object sender, ChangedNodesEventArgs e);

    /// <summary>
    /// Builds on the non-generic ICollection and IEnumerable, so enumerated items come back as
    /// object and callers must cast them; Matches gives a yes/no answer for a ModelElement, and the
    /// implementation decides what counts as a match.
    /// </summary>
    public interface IEntryCollection : global::System.Collections.ICollection, global::System.Collections.IEnumerable
    {
        bool Matches(ModelElement element);

        /// <summary>
        /// The opened, closed, loaded and saved subscriptions take RecordCountHandler and deliver
        /// ItemEventArgs2, while the failed, cleared, reset and renamed subscriptions take
        /// RecordFailedHandler and deliver CollectionEventArgs.
        /// </summary>
        void AddEntryOpened(RecordCountHandler handler);

        void AddEntryClosed(RecordCountHandler handler);

        void AddEntryLoaded(RecordCountHandler handler);

        void AddEntrySaved(RecordCountHandler handler);

        void RemoveEntryOpened(RecordCountHandler handler);

        void RemoveEntryClosed(RecordCountHandler handler);

        void RemoveEntryLoaded(RecordCountHandler handler);

        void RemoveEntrySaved(RecordCountHandler handler);

        void AddEntryFailed(RecordFailedHandler handler);

        void AddEntryCleared(RecordFailedHandler handler);

        void AddEntryReset(RecordFailedHandler handler);

        void AddEntryRenamed(RecordFailedHandler handler);

        void RemoveEntryFailed(RecordFailedHandler handler);

        void RemoveEntryCleared(RecordFailedHandler handler);

        void RemoveEntryReset(RecordFailedHandler handler);

        void RemoveEntryRenamed(RecordFailedHandler handler);
    }

    /// <summary>
    /// The DefaultMember attribute names Item as the default member that reflection-based and
    /// late-bound callers look up on this type.
    /// </summary>
    [global::System.Reflection.DefaultMember("Item")]
    public interface IRecordStore : global::System.Collections.ICollection, global::System.Collections.IEnumerable
    {
        /// <summary>
        /// GetRecord maps an INodeSource to a WrappedCollection; every subscription that takes
        /// RecordCreatedHandler delivers ItemEventArgs3 to its subscribers.
        /// </summary>
        WrappedCollection GetRecord(global::Nodes.INodeSource source);

        void AddRecordSynced(RecordCreatedHandler handler);

        void AddRecordExported(RecordCreatedHandler handler);

        void AddRecordImported(RecordCreatedHandler handler);

        void AddRecordValidated(RecordCreatedHandler handler);

        void AddRecordRenamed(RecordCreatedHandler handler);

        void AddRecordRelinked(RecordCreatedHandler handler);

        void AddRecordSharedd(RecordCreatedHandler handler);

        void AddRecordHidden(RecordCreatedHandler handler);

        void AddRecordNoted(RecordCreatedHandler handler);

        void AddRecordCommented(RecordCreatedHandler handler);

        void AddRecordAssigned(RecordCreatedHandler handler);

        void AddRecordQueued(RecordCreatedHandler handler);

        void AddRecordRetried(RecordCreatedHandler handler);

        void AddRecordCreated(RecordCreatedHandler handler);

        void AddRecordUpdated(RecordCreatedHandler handler);

        void AddRecordDeleted(RecordCreatedHandler handler);

        void AddRecordArchived(RecordCreatedHandler handler);

        void RemoveRecordCreated(RecordCreatedHandler handler);

        void RemoveRecordUpdated(RecordCreatedHandler handler);

        void RemoveRecordDeleted(RecordCreatedHandler handler);

        void RemoveRecordArchived(RecordCreatedHandler handler);

        void RemoveRecordSynced(RecordCreatedHandler handler);

        void RemoveRecordExported(RecordCreatedHandler handler);

        void RemoveRecordImported(RecordCreatedHandler handler);

        void RemoveRecordValidated(RecordCreatedHandler handler);

        void RemoveRecordRenamed(RecordCreatedHandler handler);

        void RemoveRecordRelinked(RecordCreatedHandler handler);

        void RemoveRecordShared(RecordCreatedHandler handler);

        void RemoveRecordHidden(RecordCreatedHandler handler);

        void RemoveRecordNoted(RecordCreatedHandler handler);

        void RemoveRecordCommented(RecordCreatedHandler handler);

        void RemoveRecordAssigned(RecordCreatedHandler handler);

        void RemoveRecordQueued(RecordCreatedHandler handler);

        void RemoveRecordRetried(RecordCreatedHandler handler);

        /// <summary>
        /// The twelve subscriptions from here on take RecordMovedHandler and deliver
        /// WrappedCollectionEventArgs; a delegate instance of one handler type cannot be passed
        /// where the other is expected.
        /// </summary>
        void AddRecordPinned(RecordMovedHandler handler);

        void AddRecordUnpinned(RecordMovedHandler handler);

        void AddRecordTagged(RecordMovedHandler handler);

        void AddRecordUntagged(RecordMovedHandler handler);

        void AddRecordFlagged(RecordMovedHandler handler);

        void AddRecordUnflagged(RecordMovedHandler handler);

        void AddRecordStarred(RecordMovedHandler handler);

        void AddRecordMarked(RecordMovedHandler handler);

        void AddRecordMoved(RecordMovedHandler handler);

        void AddRecordCopied(RecordMovedHandler handler);

        void AddRecordLocked(RecordMovedHandler handler);

        void AddRecordUnlocked(RecordMovedHandler handler);

        void RemoveRecordMoved(RecordMovedHandler handler);

        void RemoveRecordCopied(RecordMovedHandler handler);

        void RemoveRecordLocked(RecordMovedHandler handler);

        void RemoveRecordUnlocked(RecordMovedHandler handler);

        void RemoveRecordPinned(RecordMovedHandler handler);

        void RemoveRecordUnpinned(RecordMovedHandler handler);

        void RemoveRecordTagged(RecordMovedHandler handler);

        void RemoveRecordUntagged(RecordMovedHandler handler);

        void RemoveRecordFlagged(RecordMovedHandler handler);

        void RemoveRecordUnflagged(RecordMovedHandler handler);

        void RemoveRecordStarred(RecordMovedHandler handler);

        void RemoveRecordMarked(RecordMovedHandler handler);
    }

    public delegate void RecordCreatedHandler(object sender, ItemEventArgs3 e);

    public delegate void RecordMovedHandler(object sender, WrappedCollectionEventArgs e);

    public delegate void RecordFailedHandler(object sender, CollectionEventArgs e);

    public delegate void RecordLoadedHandler(object sender, SourceEventArgs e);

    /// <summary>
    /// Enum names are case-sensitive, so each lower-case name is a separate member with its own
    /// value: Unknown 0, unknown 1, Pending 2, pending 3, Active 4, active 5. Comparisons and
    /// switches must treat each spelling separately, and a default-initialised RecordState equals
    /// Unknown.
    /// </summary>
    public enum RecordState
    {
        Unknown,

        unknown,

        Pending,

        pending,

        Active,

        active
    }

    public delegate void RecordStoredHandler(object sender, global::App.Contexts.QuantityEventArgs e);

    public delegate void RecordSavedHandler(object sender, global::App.Contexts.SwapEventArgs e);

    /// <summary>
    /// Settings, Owner and Changes return an IDictionary, a VersionedName and an IStorageProvider;
    /// note-change subscribers receive KeyChangedEventArgs, and note-save subscribers receive
    /// ValueChangeEventArgs.
    /// </summary>
    public interface IRecordNotifier
    {
        System.Collections.IDictionary Settings();

        global::Core.VersionedName Owner();

        global::Core.IStorageProvider Changes();

        void AddNoteChanged(RecordFilterHandler handler);

        void RemoveNoteChanged(RecordFilterHandler handler);

        void AddNoteSaved(RecordArchivedHandler handler);

        void RemoveNoteSaved(RecordArchivedHandler handler);
    }

    /// <summary>
    /// Exposes two notifiers, Primary and Secondary. Its change and update subscriptions both take
    /// RecordSortHandler, so both deliver ItemPairEventArgs.
    /// </summary>
    public interface IRecordHost
    {
        IRecordNotifier Primary();

        IRecordNotifier Secondary();

        void AddHostChanged(RecordSortHandler handler);

        void RemoveHostChanged(RecordSortHandler handler);

        void AddHostUpdated(RecordSortHandler handler);

        void RemoveHostUpdated(RecordSortHandler handler);
    }

    public interface IRecordRoot
    {
        global::Adapters.IHandleSource Root();
    }

    public delegate void RecordTouchedHandler(object sender, global::App.Contexts.IndexRangeEventArgs e);

    public delegate void RecordArchivedHandler(object sender, global::App.Contexts.ValueChangeEventArgs e);

    public delegate void RecordCountHandler(object sender, ItemEventArgs2 e);

    public delegate void RecordEventHandler(object sender, global::App.Contexts.RangeEventArgs e);

    public delegate void RecordItemHandler(object sender, global::App.Contexts.ReorderEventArgs e);

    [global::System.Reflection.DefaultMember("Item")]
    public interface IRecordIndex : global::System.Collections.ICollection, global::System.Collections.IEnumerable
    {
        /// <summary>
        /// The search can use either a VersionedName or the notifier itself; IndexOf and IndexOfState
        /// return an int position that GetIndexed accepts.
        /// </summary>
        int IndexOf(global::Core.VersionedName key);

        int IndexOfState(IRecordNotifier state);

        /// <summary>
        /// ContainsKey and ContainsState answer membership as bool, while GetByKey returns the
        /// notifier itself.
        /// </summary>
        bool ContainsKey(global::Core.VersionedName key);

        bool ContainsState(IRecordNotifier state);

        IRecordNotifier GetIndexed(int index);

        IRecordNotifier GetByKey(global::Core.VersionedName key);

        /// <summary>
        /// Changed and added subscribers receive QuantityEventArgs through RecordStoredHandler,
        /// while removed subscribers receive SwapEventArgs through RecordSavedHandler.
        /// </summary>
        void AddIndexChanged(RecordStoredHandler handler);

        void RemoveIndexChanged(RecordStoredHandler handler);

        void AddIndexAdded(RecordStoredHandler handler);

        void RemoveIndexAdded(RecordStoredHandler handler);

        void AddIndexRemoved(RecordSavedHandler handler);

        void RemoveIndexRemoved(RecordSavedHandler handler);
    }

    public interface IRecordMeta
    {
        IRecordNotifier Meta();
    }

    /// <summary>
    /// Values follow declaration order (None 0, none 1, Simple 2, simple 3), and a
    /// default-initialised RecordKind equals None.
    /// </summary>
    public enum RecordKind
    {
        None,

        none,

        Simple,

        simple
    }

    public delegate void RecordMarkHandler(object sender, ValuePairEventArgs e);

    public delegate void RecordBatchHandler(object sender, ItemEventArgs e);

    public delegate void RecordFilterHandler(object sender, global::App.Contexts.KeyChangedEventArgs e);

    public delegate void RecordSortHandler(object sender, ItemPairEventArgs e);

    public delegate void RecordGroupHandler(object sender, global::App.Contexts.SequencePairEventArgs e);

    /// <summary>
    /// Local is 0 and local is 1, so a default-initialised RecordSourceKind equals Local.
    /// </summary>
    public enum RecordSourceKind
    {
        Local,

        local
    }
}
