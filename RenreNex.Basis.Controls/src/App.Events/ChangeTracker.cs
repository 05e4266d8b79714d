using App.Contexts;
using App.TreeNodes;
using Nodes;

namespace App.Events
{
    // Tracks how the active source of a wrapped collection changes.
    internal class ChangeTracker
    {
        // The wrapped collection.
        private WrappedCollection source;

        // The item to switch to.
        private StorageItem target;

        // The original and the updated active sources.
        private ModelElement original;
        /// <summary>
        /// Null when the target has no element in the storage; every flag test below treats null as
        /// its own state.
        /// </summary>
        private ModelElement updated;

        // The change flags.
        private bool presenceChanged;
        private bool selectableChanged;
        private bool enabledChanged;
        private bool visibleChanged;
        private bool lockedChanged;
        private bool primaryChanged;
        private bool rootChanged;

        // Helpers.
        private ItemBinder binder;
        /// <summary>
        /// Both helpers are built against the same source and target as the flags, so the three
        /// stages act on one consistent snapshot.
        /// </summary>
        private ItemSynchronizer synchronizer;

        private ChangeTracker(WrappedCollection source, StorageItem target)
        {
            this.source = source;
            this.target = target;
        }

        // Return the wrapped collection.
        public WrappedCollection GetSource() => source;

        // Return the item to switch to.
        public StorageItem GetTarget() => target;

        // Return the source of the wrapped collection.
        public ModelElement GetSourceItem() => source.Source();

        // Return the original active source.
        public ModelElement GetOriginal() => original;

        // Return the updated active source.
        public ModelElement GetUpdated() => updated;

        // Return the flag showing whether the presence is changed.
        public bool GetPresenceChanged() => presenceChanged;

        // Return the flag showing whether the selectable state is changed.
        public bool GetSelectableChanged() => selectableChanged;

        // Return the flag showing whether the enabled state is changed.
        public bool GetEnabledChanged() => enabledChanged;

        // Return the flag showing whether the visibility is changed.
        public bool GetVisibleChanged() => visibleChanged;

        // Return the flag showing whether the locked state is changed.
        public bool GetLockedChanged() => lockedChanged;

        // Return the flag showing whether the primary state is changed.
        public bool GetPrimaryChanged() => primaryChanged;

        // Return the flag showing whether the root state is changed.
        public bool GetRootChanged() => rootChanged;

        // Create the tracker.
        public static ChangeTracker Create(WrappedCollection source, StorageItem target)
        {
            // The constructor is private so every tracker goes through here; the flags are
            // computed once, before any stage runs, and never recomputed.
            ChangeTracker tracker = new ChangeTracker(source, target);
            tracker.Initialize();
            return tracker;
        }

        // Compute the change flags.
        private void Initialize()
        {
            // The original is read before any stage runs; once Commit sets the new active source,
            // the old one could no longer be read.
            ModelElement element = source.Source();
            original = source.ActiveSource();
            // A null target means switching back to the collection's own source element rather
            // than to an element found in its storage.
            updated = target != null ? element.GetStorage().FindElement(target) : element;
            // Each flag is an exclusive or, so it is set only when the state differs between the
            // two sources; for example, loaded before and loaded after gives false, and no
            // notification follows.
            presenceChanged = IsPresent(original) ^ IsPresent(updated);
            selectableChanged = IsSelectable(original) ^ IsSelectable(updated);
            enabledChanged = IsEnabled(original) ^ IsEnabled(updated);
            visibleChanged = IsVisible(original) ^ IsVisible(updated);
            lockedChanged = IsLocked(original) ^ IsLocked(updated);
            primaryChanged = IsPrimary(original) ^ IsPrimary(updated);
            rootChanged = IsRoot(original) ^ IsRoot(updated);
            binder = ItemBinder.Create(source, target);
            synchronizer = ItemSynchronizer.Create(source, target);
        }

        private bool IsPresent(ModelElement element) => element != null;

        private bool IsSelectable(ModelElement element) => element != null && element.IsExpanded();

        private bool IsEnabled(ModelElement element) => element != null && element.IsLoaded();

        private bool IsVisible(ModelElement element) => element != null && element.IsReady();

        private bool IsLocked(ModelElement element) => element != null && element.HasReferences();

        /// <summary>
        /// A missing element falls back to the collection's own source, so a null side compares
        /// against that element instead of counting as false.
        /// </summary>
        private bool IsPrimary(ModelElement element) => element != null ? element.IsUnsuspended() : source.Source().IsUnsuspended();

        /// <summary>
        /// A missing element counts as unheld, so going from null to an unheld element raises no
        /// root change.
        /// </summary>
        private bool IsRoot(ModelElement element) => element != null ? element.IsUnheld() : true;

        // Perform the first stage.
        public void Detach()
        {
            // The binder runs before the synchronizer here and in the other two stages, so both
            // helpers always act in the same order.
            binder.ApplyChanges();
            synchronizer.ApplyChanges();
        }

        // Perform the second stage.
        public void Commit()
        {
            // The comparison is by reference; an unchanged source skips the set and the refreshing
            // event, but the helpers still refresh below.
            if (original != updated)
            {
                source.SetActiveSource(updated);
                source.RaiseRefreshing();
            }
            binder.RefreshItems();
            synchronizer.RefreshItems();
        }

        // Raise the notifications for the changed flags.
        public void Apply()
        {
            // The helpers are reverted before any notification, so handlers observe the final
            // state.
            binder.RevertChanges();
            synchronizer.RevertChanges();
            ModelElement element = source.Source();
            // Notifications go from root down to presence, in the reverse order of the flag
            // computation; keep this order when adding a flag.
            if (rootChanged)
            {
                source.RaiseReordered();
                source.SourceState().RaiseRecordRetried(element);
            }
            if (primaryChanged)
            {
                source.RaiseReordering();
                source.SourceState().RaiseRecordQueued(element);
            }
            if (lockedChanged)
            {
                source.RaiseSorted();
                source.SourceState().RaiseRecordAssigned(element);
            }
            if (visibleChanged)
            {
                source.RaiseSorting();
                source.SourceState().RaiseRecordCommented(element);
            }
            if (enabledChanged)
            {
                source.RaiseCleared();
                source.SourceState().RaiseRecordNoted(element);
            }
            // The selectable and presence changes raise only a collection event, with no call on
            // the source state.
            if (selectableChanged)
            {
                source.RaiseClearing();
            }
            if (presenceChanged)
            {
                source.RaiseRefreshed();
            }
        }
    }
}
