/*
 * Holds model elements keyed by node source and exposes them as a non-generic collection. Update,
 * replace, relink, detach and reattach each have a before event ending in -ing and an after event
 * ending in -ed. Each event is subscribed and unsubscribed through an Add/Remove method pair.
 * Update and replace also have a multi-entry form. Relink, detach and reattach have only the
 * single-entry form.
 */
using System.Collections;

namespace App.Contexts
{
    /// <summary>
    /// Indexed by node source, with lifecycle and failure events.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public interface IRecordStore : App.Events.IEntryCollection, ICollection, IEnumerable
    {
        /// <summary>
        /// ContainsKey tells whether GetItem has an element for a source.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        App.Events.ModelElement GetItem(global::Nodes.INodeSource p0);

        /// <summary>
        /// Check this before reading GetItem when a source may be absent; the interface sets no
        /// rule for GetItem on a missing key.
        /// </summary>
        bool ContainsKey(global::Nodes.INodeSource p0);

        /// <summary>
        /// Single-entry update and replace events report counts.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddEntryUpdating(App.Events.RecordCountHandler p0);

        /// <summary>
        /// Each Remove method pairs with the Add just above it and takes the same handler type.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEntryUpdating(App.Events.RecordCountHandler p0);

        /// <summary>
        /// EntryUpdated is the after counterpart of EntryUpdating and uses the same
        /// RecordCountHandler.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddEntryUpdated(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEntryUpdated(App.Events.RecordCountHandler p0);

        /// <summary>
        /// Replacing is a separate pair from Updating, so a subscriber that tracks both kinds of
        /// change must hook both pairs.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddEntryReplacing(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEntryReplacing(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddEntryReplaced(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEntryReplaced(App.Events.RecordCountHandler p0);

        /// <summary>
        /// Events for several entries at once use the failure handler type.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddEntriesUpdating(App.Events.RecordFailedHandler p0);

        /// <summary>
        /// Pairs with AddEntriesUpdating above and takes the same RecordFailedHandler type.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEntriesUpdating(App.Events.RecordFailedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddEntriesUpdated(App.Events.RecordFailedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEntriesUpdated(App.Events.RecordFailedHandler p0);

        /// <summary>
        /// Multi-entry replace follows the same before/after pattern as multi-entry update.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddEntriesReplacing(App.Events.RecordFailedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEntriesReplacing(App.Events.RecordFailedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddEntriesReplaced(App.Events.RecordFailedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEntriesReplaced(App.Events.RecordFailedHandler p0);

        /// <summary>
        /// Relink handlers take RecordCountHandler, as the single-entry update and replace handlers
        /// do.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddEntryRelinking(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEntryRelinking(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddEntryRelinked(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEntryRelinked(App.Events.RecordCountHandler p0);

        /// <summary>
        /// Relink, detach and reattach events report each step before and after.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddEntryDetaching(App.Events.RecordCountHandler p0);

        /// <summary>
        /// Pairs with AddEntryDetaching above.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEntryDetaching(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddEntryDetached(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEntryDetached(App.Events.RecordCountHandler p0);

        /// <summary>
        /// Reattaching/Reattached is a separate pair from Detaching/Detached, so a handler on one
        /// pair sees nothing raised on the other.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddEntryReattaching(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEntryReattaching(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddEntryReattached(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEntryReattached(App.Events.RecordCountHandler p0);
    }
}
