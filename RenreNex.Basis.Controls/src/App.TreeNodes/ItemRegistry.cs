/*
 * Keeps a list of keyed tree nodes built from the entries of an adapter it creates for itself,
 * with per-key boolean flags taken from a settings dictionary supplied when a key is opened. Open
 * and OpenWithState install settings through OpenCore, then Reload walks the adapter to place each
 * node and replace the child list; failures go to the error field instead of escaping. MoveItem
 * renames a node and, when the new name is already taken, copies it onto the entry that holds that
 * name. Every change is announced through handlers kept in one lazily created dictionary keyed by
 * NavigationEvents keys.
 */
using System;
using System.Collections;

namespace App.TreeNodes;


public partial class ItemRegistry {

    private bool active;
    private TreeNode store;
    private ItemAdapter adapter;

    private string currentKey;
    /// <summary>
    /// Changed only through SetError: OpenCore resets it and Reload sets it on failure.
    /// </summary>
    private Exception error;
    /// <summary>
    /// Flag lookups for Reload, keyed by node key; while null, every node is placed with false.
    /// </summary>
    private IDictionary settings;
    /// <summary>
    /// Replaced as a whole by each Reload, never edited in place.
    /// </summary>
    private IList children;
    /// <summary>
    /// Created by the first Add call, so raising before any subscription does nothing.
    /// </summary>
    private IDictionary eventHandlers;

    public TreeNode Store() {
        return this.store;
    }

    public global::App.Controls.Base.SelectionGroup Adapter() {
        return this.adapter;
    }

    protected global::App.Controls.Base.SelectionGroup GetAdapter() {
        return this.adapter;
    }

    protected static global::App.Controls.Base.SelectionGroup AdapterOf(ItemRegistry registry) {
        return registry.adapter;
    }

    public bool IsActive() {
        return this.active;
    }

    /// <summary>
    /// Routes to Activate or Deactivate only when the flag would change, so repeating a value
    /// raises no events.
    /// </summary>
    public void SetActive(bool value) {
        if (this.active != value) {
            if (value) {
                this.Activate();
            } else {
                this.Deactivate();
            }
        }
    }

    public Exception Error() {
        return this.error;
    }

    /// <summary>
    /// Compares by reference, so setting null twice, or the same exception object again, raises
    /// nothing, while two different exceptions with equal messages still count as a change and
    /// raise Saving and Saved.
    /// </summary>
    private void SetError(Exception value) {
        if (!object.ReferenceEquals(this.error, value)) {
            this.OnSaving();
            this.error = value;
            this.OnSaved();
        }
    }

    /// <summary>
    /// Raises Activated, Loading, Loaded and Deactivated in that order; settings are installed
    /// before Reload so the nodes read the new flags.
    /// </summary>
    public void Open(string key) {
        this.OnActivated();
        this.OnLoading();
        this.OpenCore(key, null);
        this.Reload();
        // Assigned after Reload, so Changed handlers raised during that reload still see the
        // previous key.
        this.currentKey = key;
        this.OnLoaded();
        this.OnDeactivated();
    }

    public void OpenWithState(string key, IDictionary state) {
        this.OnActivated();
        this.OnLoading();
        this.OpenCore(key, state);
        this.Reload();
        this.currentKey = null;
        this.OnLoaded();
        this.OnDeactivated();
    }

    protected virtual void ActivateAdapter() {
        if (this.CanActivate()) {
            this.adapter.Clear();
        }
    }

    protected virtual void RefreshAdapter() {
        if (this.CanActivate()) {
            this.adapter.OnGrouped();
        }
    }

    /// <summary>
    /// If from is not found, it only regroups the adapter when to exists. If to is free, the node
    /// is renamed between Navigating and Navigated. If another entry holds to, the renamed node is
    /// copied onto that entry's node between Activated and Deactivated, and the entry at from stays
    /// in the adapter. Every path that renames also reloads.
    /// </summary>
    public void MoveItem(global::Core.VersionedName from, global::Core.VersionedName to) {
        int i = adapter.IndexOf(from);
        if (i < 0) {
            if (adapter.IndexOf(to) >= 0) {
                this.adapter.OnGrouped();
            }
            return;
        }
        RegistryKey node = ((RegistryEntry)this.adapter.GetIndexed(i)).ActiveNode();
        int target = adapter.IndexOf(to);
        if (target < 0) {
            this.OnNavigating(from, to);
            node.SetKey(to, global::Core.VersionedName.SafeDisplay(to));
            this.Reload();
            this.OnNavigated(from, to);
            return;
        }
        // from and to resolve to the same entry, so there is nothing to rename or copy.
        if (target == i) {
            return;
        }
        RegistryKey targetNode = ((RegistryEntry)this.adapter.GetIndexed(target)).ActiveNode();
        this.OnActivated();
        node.SetKey(to, global::Core.VersionedName.SafeDisplay(to));
        targetNode.CopyFrom(node);
        this.Reload();
        this.OnDeactivated();
    }

    /// <summary>
    /// CreateItemAdapter is virtual and called here, so an override runs before the subclass
    /// constructor body and must not rely on fields that body sets.
    /// </summary>
    public ItemRegistry() {
        this.adapter = this.CreateItemAdapter();
    }

    /// <summary>
    /// The key last opened with Open; OpenWithState clears it.
    /// </summary>
    public string GetCurrentKey() {
        return this.currentKey;
    }

    /// <summary>
    /// Takes the settings of the opened key: the state passed in (copied, so later changes to the
    /// caller's dictionary do not show through), or an empty set. A previous error is cleared.
    /// </summary>
    protected virtual void OpenCore(string key, IDictionary state) {
        this.settings = state != null ? new Hashtable(state) : new Hashtable();
        this.SetError(null);
    }

    /// <summary>
    /// Rebuilds the list of keyed nodes from the adapter's entries, in their order: each node
    /// takes its entry's position and its flag from the settings (a key that the settings hold
    /// with the value true). A failure is kept as the registry's error instead of being thrown,
    /// and the list keeps what was built before it.
    /// </summary>
    public void Reload() {
        // Built in a local list so the field is swapped in one assignment at the end.
        ArrayList list = new ArrayList();
        try {
            global::Adapters.ListBase entries = adapter;
            for (int i = 0; i < entries.Count; i++) {
                // An entry that is not a RegistryEntry throws InvalidCastException, which the
                // catch records as the error. An entry with no active node is skipped but its
                // index still counts, so for entries A, empty, C the nodes get positions 0 and 2.
                RegistryKey node = ((RegistryEntry)entries.GetIndexed(i)).ActiveNode();
                if (node == null) {
                    continue;
                }
                // Only a boxed bool true sets the flag: a missing key, a null node key, or a value
                // such as the string "true" all give false.
                object value = (this.settings != null && node.GetKey() != null) ? this.settings[node.GetKey()] : null;
                node.Place(i, value is bool && (bool)value);
                list.Add(node);
            }
        } catch (Exception ex) {
            this.SetError(ex);
        }
        this.children = list;
        // Raised after every reload, including one that failed.
        this.OnChanged();
    }

    /// <summary>
    /// The keyed nodes in the order of the last Reload; empty before the first.
    /// </summary>
    public ICollection Children() {
        // The read-only wrapper shows the list it wraps. Since Reload assigns a new list, a
        // collection taken earlier keeps showing the old nodes.
        return this.children != null ? (ICollection)ArrayList.ReadOnly(this.children) : new object[0];
    }

    /// <summary>
    /// Gate for ActivateAdapter and RefreshAdapter; the base class always allows it.
    /// </summary>
    protected virtual bool CanActivate() {
        return true;
    }

    protected virtual ItemAdapter CreateItemAdapter() {
        return new ItemAdapter(this);
    }

    protected virtual StateSnapshot CreateStateSnapshot() {
        return new StateSnapshot(this);
    }

    public NodeState SaveState() {
        return this.CreateStateSnapshot();
    }

    /// <summary>
    /// Throws NullReferenceException when state is null.
    /// </summary>
    public void RestoreState(NodeState state) {
        state.ApplyTo(this);
    }

    /// <summary>
    /// Raises Closing before and Closed after the flag and grouping change; when already active it
    /// does nothing.
    /// </summary>
    public void Activate() {
        if (!this.active) {
            this.OnClosing();
            this.active = true;
            this.adapter.Group();
            this.OnClosed();
        }
    }

    /// <summary>
    /// Mirror of Activate: ungroups the adapter between Closing and Closed, and only while active.
    /// </summary>
    public void Deactivate() {
        if (this.active) {
            this.OnClosing();
            this.active = false;
            this.adapter.Ungroup();
            this.OnClosed();
        }
    }

    /// <summary>
    /// Add stores the returned dictionary because the first call creates it; the Remove methods
    /// need no assignment.
    /// </summary>
    public void AddActivated(EventHandler handler) {
        this.eventHandlers = NavigationEvents.AddEventHandler(this.eventHandlers, NavigationEvents.ActivatedKey, handler);
    }

    public void RemoveActivated(EventHandler handler) {
        NavigationEvents.RemoveEventHandler(this.eventHandlers, NavigationEvents.ActivatedKey, handler);
    }

    public void AddDeactivated(EventHandler handler) {
        this.eventHandlers = NavigationEvents.AddEventHandler(this.eventHandlers, NavigationEvents.DeactivatedKey, handler);
    }

    public void RemoveDeactivated(EventHandler handler) {
        NavigationEvents.RemoveEventHandler(this.eventHandlers, NavigationEvents.DeactivatedKey, handler);
    }

    public void AddLoading(EventHandler handler) {
        this.eventHandlers = NavigationEvents.AddEventHandler(this.eventHandlers, NavigationEvents.LoadingKey, handler);
    }

    public void RemoveLoading(EventHandler handler) {
        NavigationEvents.RemoveEventHandler(this.eventHandlers, NavigationEvents.LoadingKey, handler);
    }

    public void AddLoaded(EventHandler handler) {
        this.eventHandlers = NavigationEvents.AddEventHandler(this.eventHandlers, NavigationEvents.LoadedKey, handler);
    }

    public void RemoveLoaded(EventHandler handler) {
        NavigationEvents.RemoveEventHandler(this.eventHandlers, NavigationEvents.LoadedKey, handler);
    }

    public void AddSaving(EventHandler handler) {
        this.eventHandlers = NavigationEvents.AddEventHandler(this.eventHandlers, NavigationEvents.SavingKey, handler);
    }

    public void RemoveSaving(EventHandler handler) {
        NavigationEvents.RemoveEventHandler(this.eventHandlers, NavigationEvents.SavingKey, handler);
    }

    public void AddSaved(EventHandler handler) {
        this.eventHandlers = NavigationEvents.AddEventHandler(this.eventHandlers, NavigationEvents.SavedKey, handler);
    }

    public void RemoveSaved(EventHandler handler) {
        NavigationEvents.RemoveEventHandler(this.eventHandlers, NavigationEvents.SavedKey, handler);
    }

    public void AddClosing(EventHandler handler) {
        this.eventHandlers = NavigationEvents.AddEventHandler(this.eventHandlers, NavigationEvents.ClosingKey, handler);
    }

    public void RemoveClosing(EventHandler handler) {
        NavigationEvents.RemoveEventHandler(this.eventHandlers, NavigationEvents.ClosingKey, handler);
    }

    public void AddClosed(EventHandler handler) {
        this.eventHandlers = NavigationEvents.AddEventHandler(this.eventHandlers, NavigationEvents.ClosedKey, handler);
    }

    public void RemoveClosed(EventHandler handler) {
        NavigationEvents.RemoveEventHandler(this.eventHandlers, NavigationEvents.ClosedKey, handler);
    }

    public void AddNavigating(ActionHandler handler) {
        this.eventHandlers = NavigationEvents.AddEventHandler(this.eventHandlers, NavigationEvents.NavigatingKey, handler);
    }

    public void RemoveNavigating(ActionHandler handler) {
        NavigationEvents.RemoveEventHandler(this.eventHandlers, NavigationEvents.NavigatingKey, handler);
    }

    public void AddNavigated(ActionHandler handler) {
        this.eventHandlers = NavigationEvents.AddEventHandler(this.eventHandlers, NavigationEvents.NavigatedKey, handler);
    }

    public void RemoveNavigated(ActionHandler handler) {
        NavigationEvents.RemoveEventHandler(this.eventHandlers, NavigationEvents.NavigatedKey, handler);
    }

    public void AddChanged(EventHandler handler) {
        this.eventHandlers = NavigationEvents.AddEventHandler(this.eventHandlers, NavigationEvents.ChangedKey, handler);
    }

    public void RemoveChanged(EventHandler handler) {
        NavigationEvents.RemoveEventHandler(this.eventHandlers, NavigationEvents.ChangedKey, handler);
    }

    /// <summary>
    /// Each On method raises the handlers under its key with this registry as sender; an override
    /// that skips the base call silences that event.
    /// </summary>
    protected virtual void OnActivated() {
        NavigationEvents.RaiseEvent(this.eventHandlers, NavigationEvents.ActivatedKey, this);
    }

    protected virtual void OnDeactivated() {
        NavigationEvents.RaiseEvent(this.eventHandlers, NavigationEvents.DeactivatedKey, this);
    }

    protected virtual void OnLoading() {
        NavigationEvents.RaiseEvent(this.eventHandlers, NavigationEvents.LoadingKey, this);
    }

    protected virtual void OnLoaded() {
        NavigationEvents.RaiseEvent(this.eventHandlers, NavigationEvents.LoadedKey, this);
    }

    protected virtual void OnSaving() {
        NavigationEvents.RaiseEvent(this.eventHandlers, NavigationEvents.SavingKey, this);
    }

    protected virtual void OnSaved() {
        NavigationEvents.RaiseEvent(this.eventHandlers, NavigationEvents.SavedKey, this);
    }

    protected virtual void OnClosing() {
        NavigationEvents.RaiseEvent(this.eventHandlers, NavigationEvents.ClosingKey, this);
    }

    protected virtual void OnClosed() {
        NavigationEvents.RaiseEvent(this.eventHandlers, NavigationEvents.ClosedKey, this);
    }

    /// <summary>
    /// Subscribers receive a NavigatingEventArgs carrying this registry, from and to.
    /// </summary>
    protected virtual void OnNavigating(global::Core.VersionedName from, global::Core.VersionedName to) {
        NavigationEvents.RaiseNavigationEvent(this.eventHandlers, NavigationEvents.NavigatingKey, this, from, to);
    }

    protected virtual void OnNavigated(global::Core.VersionedName from, global::Core.VersionedName to) {
        NavigationEvents.RaiseNavigationEvent(this.eventHandlers, NavigationEvents.NavigatedKey, this, from, to);
    }

    protected virtual void OnChanged() {
        NavigationEvents.RaiseEvent(this.eventHandlers, NavigationEvents.ChangedKey, this);
    }

    /// <summary>
    /// The registry's adapter; it keeps its owner so that replacing an active entry can trigger
    /// owner.Reload.
    /// </summary>
    protected class ItemAdapter : global::App.Controls.Base.SelectionGroup {

        protected readonly ItemRegistry owner;

        // constructors

        public ItemAdapter(ItemRegistry owner) {
            this.owner = owner;
        }

        // methods

        internal void InsertAt(int index, global::Adapters.ControlElement element) {
            base.InsertItem(index, element);
        }

        protected virtual void OnItemInserting(global::App.Events.IRecordNotifier item) {
        }

        protected virtual void OnItemInserted(global::App.Events.IRecordNotifier item) {
        }

        // protected

        protected override void OnItemReplaced(global::App.Events.IRecordNotifier oldItem, global::App.Events.IRecordNotifier newItem, int oldIndex, int newIndex) {
            base.OnItemReplaced(oldItem, newItem, oldIndex, newIndex);

            RegistryEntry oldEntry = (RegistryEntry)(oldItem);
            RegistryEntry newEntry = (RegistryEntry)(newItem);

            this.OnItemInserting(newItem);

            RegistryKey oldNode = oldEntry.ActiveNode();
            newEntry.ActiveNode().CopyFrom(oldNode);

            this.RemoveAt(oldIndex);
            this.OnItemInserted(newItem);

            if (oldEntry.IsActive() || newEntry.IsActive()) {
                this.owner.Reload();
            } else {
                this.OnUngrouped();
            }
        }

        /// <summary>
        /// After the base raises the move, the adapter ungroups.
        /// </summary>
        protected override void RaiseItemMoved(global::App.Events.IRecordNotifier item, global::Core.VersionedName from, global::Core.VersionedName to, int oldIndex, int newIndex) {
            base.RaiseItemMoved(item, from, to, oldIndex, newIndex);
            this.OnUngrouped();
        }

    }

    /// <summary>
    /// Its own fields hold whether the registry was active and its current key when the snapshot
    /// was made.
    /// </summary>
    protected class StateSnapshot : NodeState {
        private bool wasActive;
        
        private string savedKey;
        
        public StateSnapshot(ItemRegistry registry) : base() {
            this.wasActive = registry.IsActive();
            this.savedKey = registry.GetCurrentKey();
        }

        /// <summary>
        /// Restores the active flag before the key, so Closing and Closed fire first; Reload runs
        /// when the key already matches, Open otherwise. A snapshot taken after OpenWithState holds
        /// null, so restoring onto a registry with another key calls Open(null), which with the
        /// base OpenCore reloads with empty settings.
        /// </summary>
        protected override void Apply(ItemRegistry registry) {
            base.Apply(registry);

            registry.SetActive(this.wasActive);

            string key = this.savedKey;
            if (registry.GetCurrentKey() == key) {
                registry.Reload();
            } else {
                registry.Open(key);
            }
        }

    }

}
