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
        /// ContainsItem tells whether GetItem has an element for a source.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        App.Events.ModelElement GetItem(global::Nodes.INodeSource p0);

        bool ContainsItem(global::Nodes.INodeSource p0);

        /// <summary>
        /// Created, marked and unmarked events report counts.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddItemCreatedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemCreatedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemMarkedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemMarkedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemUnmarkedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemUnmarkedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsCreatedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsCreatedHandler(App.Events.RecordCountHandler p0);

        /// <summary>
        /// Each failure kind has its own handler list.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddEditFailedHandler(App.Events.RecordFailedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveEditFailedHandler(App.Events.RecordFailedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddReleaseFailedHandler(App.Events.RecordFailedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveReleaseFailedHandler(App.Events.RecordFailedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddSubEditFailedHandler(App.Events.RecordFailedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveSubEditFailedHandler(App.Events.RecordFailedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddModifyFailedHandler(App.Events.RecordFailedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveModifyFailedHandler(App.Events.RecordFailedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsAddedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsAddedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddItemsRemovedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveItemsRemovedHandler(App.Events.RecordCountHandler p0);

        /// <summary>
        /// Task events report add, release, removal and modification separately.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddTaskAddedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveTaskAddedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddTaskReleasedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveTaskReleasedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddTaskRemovedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveTaskRemovedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddTaskModifiedHandler(App.Events.RecordCountHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveTaskModifiedHandler(App.Events.RecordCountHandler p0);
    }
}
