/*
 * Resolves a path of names, relative to a root storage provider, into one target node and keeps
 * that result current as nodes are renamed, moved or added. Setting Items builds a links array
 * twice the name count long and attaches links[0] to the root: forwarding links climb owner steps,
 * resolving links look up each name in turn, and the last link records the target in resolved.
 * Each link hooks events on the node it holds and, when that node changes, refreshes or
 * re-attaches only the links after it. Committed renames are written back into the shared names
 * array and republished as Items, and resolved is copied to Current2 with value events, held back
 * while a BeginActivity/EndActivity bracket is open.
 */
namespace Core {
    /// <summary>
    /// The nested links read and write this instance's private fields directly (links, names,
    /// resolved, activity, items), so those fields form the state shared by the whole chain.
    /// </summary>
    public class PropertyChain {
        /// <summary>
        /// Backing delegates for the six event pairs; each is null until a handler is added and is
        /// only replaced through the compare-exchange loops below.
        /// </summary>
        private System.EventHandler changing;
        private System.EventHandler changed;
        private System.EventHandler resultChanging;
        private System.EventHandler resultChanged;
        private System.EventHandler valueChanging;
        private System.EventHandler valueChanged;
        /// <summary>
        /// Set once by the constructor; links[0] is attached to it whenever a non-empty path is
        /// applied, and SetEntry compares against it.
        /// </summary>
        private IStorageProvider root;
        /// <summary>
        /// Written by the last link as soon as the target changes; current is the published copy
        /// and can lag behind it while activity is above zero.
        /// </summary>
        private IStorageProvider resolved;
        private IStorageProvider current;
        /// <summary>
        /// Layout for a path of 3 names: [0] forwarding depth 1, [1] forwarding depth 0, [2..4]
        /// resolving depths 0..2, [5] last link depth 2. Links reach neighbours by their own index
        /// plus or minus 1 or 2.
        /// </summary>
        private ChainLink[] links;
        /// <summary>
        /// Working copy of the path's names, read by links during lookup and overwritten in place
        /// when a rename is committed.
        /// </summary>
        private VersionedName[] names;
        private NamePath items;
        /// <summary>
        /// Nesting count of open BeginActivity calls; zero means events are hooked and results
        /// publish immediately.
        /// </summary>
        private int activity;
        /// <summary>
        /// Only changes when TRACE is defined, because EnterLevel and LeaveLevel are conditional.
        /// </summary>
        private int level;
        /// <summary>
        /// Nothing is attached here; the chain stays idle, with Current2 null, until Items is set
        /// to a non-empty path.
        /// </summary>
        public PropertyChain(IStorageProvider root) {
            this.root = root;
        }
        /// <summary>
        /// Lock-free add: combine with the delegate last read, then swap it in only if the field
        /// still holds that value; if another thread changed it meanwhile, CompareExchange returns
        /// the newer value and the loop retries from it.
        /// </summary>
        public void AddChanging(System.EventHandler handler) {
            System.EventHandler original;
            System.EventHandler observed = this.changing;
            do {
                original = observed;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(original, handler);
                observed = global::System.Threading.Interlocked.CompareExchange(ref this.changing, updated, original);
            } while (ReferenceEquals(observed, original) == false);
        }
        /// <summary>
        /// Delegate.Remove drops the last occurrence of the handler; removing one that was never
        /// added yields the same list, and the loop ends after one exchange.
        /// </summary>
        public void RemoveChanging(System.EventHandler handler) {
            System.EventHandler original;
            System.EventHandler observed = this.changing;
            do {
                original = observed;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(original, handler);
                observed = global::System.Threading.Interlocked.CompareExchange(ref this.changing, updated, original);
            } while (ReferenceEquals(observed, original) == false);
        }
        /// <summary>
        /// The remaining add/remove methods repeat the same retry loop for their own delegate
        /// field.
        /// </summary>
        public void AddChanged(System.EventHandler handler) {
            System.EventHandler original;
            System.EventHandler observed = this.changed;
            do {
                original = observed;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(original, handler);
                observed = global::System.Threading.Interlocked.CompareExchange(ref this.changed, updated, original);
            } while (ReferenceEquals(observed, original) == false);
        }
        public void RemoveChanged(System.EventHandler handler) {
            System.EventHandler original;
            System.EventHandler observed = this.changed;
            do {
                original = observed;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(original, handler);
                observed = global::System.Threading.Interlocked.CompareExchange(ref this.changed, updated, original);
            } while (ReferenceEquals(observed, original) == false);
        }
        public void AddResultChanging(System.EventHandler handler) {
            System.EventHandler original;
            System.EventHandler observed = this.resultChanging;
            do {
                original = observed;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(original, handler);
                observed = global::System.Threading.Interlocked.CompareExchange(ref this.resultChanging, updated, original);
            } while (ReferenceEquals(observed, original) == false);
        }
        public void RemoveResultChanging(System.EventHandler handler) {
            System.EventHandler original;
            System.EventHandler observed = this.resultChanging;
            do {
                original = observed;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(original, handler);
                observed = global::System.Threading.Interlocked.CompareExchange(ref this.resultChanging, updated, original);
            } while (ReferenceEquals(observed, original) == false);
        }
        public void AddResultChanged(System.EventHandler handler) {
            System.EventHandler original;
            System.EventHandler observed = this.resultChanged;
            do {
                original = observed;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(original, handler);
                observed = global::System.Threading.Interlocked.CompareExchange(ref this.resultChanged, updated, original);
            } while (ReferenceEquals(observed, original) == false);
        }
        public void RemoveResultChanged(System.EventHandler handler) {
            System.EventHandler original;
            System.EventHandler observed = this.resultChanged;
            do {
                original = observed;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(original, handler);
                observed = global::System.Threading.Interlocked.CompareExchange(ref this.resultChanged, updated, original);
            } while (ReferenceEquals(observed, original) == false);
        }
        public void AddValueChanging(System.EventHandler handler) {
            System.EventHandler original;
            System.EventHandler observed = this.valueChanging;
            do {
                original = observed;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(original, handler);
                observed = global::System.Threading.Interlocked.CompareExchange(ref this.valueChanging, updated, original);
            } while (ReferenceEquals(observed, original) == false);
        }
        public void RemoveValueChanging(System.EventHandler handler) {
            System.EventHandler original;
            System.EventHandler observed = this.valueChanging;
            do {
                original = observed;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(original, handler);
                observed = global::System.Threading.Interlocked.CompareExchange(ref this.valueChanging, updated, original);
            } while (ReferenceEquals(observed, original) == false);
        }
        public void AddValueChanged(System.EventHandler handler) {
            System.EventHandler original;
            System.EventHandler observed = this.valueChanged;
            do {
                original = observed;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(original, handler);
                observed = global::System.Threading.Interlocked.CompareExchange(ref this.valueChanged, updated, original);
            } while (ReferenceEquals(observed, original) == false);
        }
        public void RemoveValueChanged(System.EventHandler handler) {
            System.EventHandler original;
            System.EventHandler observed = this.valueChanged;
            do {
                original = observed;
                System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(original, handler);
                observed = global::System.Threading.Interlocked.CompareExchange(ref this.valueChanged, updated, original);
            } while (ReferenceEquals(observed, original) == false);
        }
        /// <summary>
        /// After a rename is committed the getter returns a new NamePath built by CommitNames, not
        /// the instance that was assigned.
        /// </summary>
        public NamePath Items {
            get {
                return this.items;
            }
            set {
                // Assigning the value already held does nothing, so no events fire and the chain
                // is not rebuilt.
                if (this.items != value) {
                    // Trace.Assert is itself compiled only under TRACE; an empty path fails this
                    // check, and null clears the chain.
                    System.Diagnostics.Trace.Assert((value == null) || (value.Count > 0), "(value == null) || (value.Count > 0)");
                    this.AssertInactive();
                    // Checked before and after so that every Raise*Changing inside ApplyItems is
                    // matched by its Raise*Changed.
                    this.AssertLevel();
                    this.ApplyItems(value);
                    this.AssertLevel();
                }
            }
        }
        /// <summary>
        /// Changes only through CommitCurrent, so every change is wrapped in
        /// ValueChanging/ValueChanged.
        /// </summary>
        public IStorageProvider Current2 {
            get {
                return this.current;
            }
        }
        public IStorageProvider Root {
            get {
                return this.root;
            }
        }
        /// <summary>
        /// The On* methods are virtual so a subclass can act before or instead of the handlers;
        /// each passes this chain as sender.
        /// </summary>
        protected virtual void OnChanging(System.EventArgs e) {
            if (this.changing != null) {
                this.changing(this, e);
            }
        }
        protected virtual void OnChanged(System.EventArgs e) {
            if (this.changed != null) {
                this.changed(this, e);
            }
        }
        protected virtual void OnResultChanging(System.EventArgs e) {
            if (this.resultChanging != null) {
                this.resultChanging(this, e);
            }
        }
        protected virtual void OnResultChanged(System.EventArgs e) {
            if (this.resultChanged != null) {
                this.resultChanged(this, e);
            }
        }
        protected virtual void OnValueChanging(System.EventArgs e) {
            if (this.valueChanging != null) {
                this.valueChanging(this, e);
            }
        }
        protected virtual void OnValueChanged(System.EventArgs e) {
            if (this.valueChanged != null) {
                this.valueChanged(this, e);
            }
        }
        /// <summary>
        /// Each Raise*Changing enters a level before its handlers and the matching Raise*Changed
        /// leaves it after its handlers, so nested pairs balance to zero.
        /// </summary>
        private void RaiseChanging() {
            this.EnterLevel();
            this.OnChanging(System.EventArgs.Empty);
        }
        private void RaiseChanged() {
            this.OnChanged(System.EventArgs.Empty);
            this.LeaveLevel();
        }
        private void RaiseResultChanging() {
            this.EnterLevel();
            this.OnResultChanging(System.EventArgs.Empty);
        }
        private void RaiseResultChanged() {
            this.OnResultChanged(System.EventArgs.Empty);
            this.LeaveLevel();
        }
        private void RaiseValueChanging() {
            this.EnterLevel();
            this.OnValueChanging(System.EventArgs.Empty);
        }
        private void RaiseValueChanged() {
            this.OnValueChanged(System.EventArgs.Empty);
            this.LeaveLevel();
        }
        /// <summary>
        /// Order matters: old links are released and names copied before links[0] is attached,
        /// because lookups read chain.names during Attach. Attaching can reach CommitCurrent, so
        /// value events may fire nested inside the result and change events.
        /// </summary>
        private void ApplyItems(NamePath value) {
            this.RaiseChanging();
            this.RaiseResultChanging();
            this.BuildLinks(value);
            this.CopyNames(value);
            this.items = value;
            // With a null path nothing is re-attached; releasing the old chain already cleared
            // resolved, so Current2 becomes null.
            if ((value != null) && (value.Count > 0)) {
                this.links[0].Attach(this.root);
            }
            this.RaiseResultChanged();
            this.RaiseChanged();
        }
        /// <summary>
        /// Releasing links[0] is enough to tear down the old chain, since each link releases the
        /// downstream link it attached.
        /// </summary>
        private void BuildLinks(NamePath value) {
            if (value == null) {
                if (this.links != null) {
                    this.links[0].Release();
                }
                return;
            }
            // An array of the right length is reused as is, because link kinds and depths depend
            // only on the name count.
            if (((this.links == null) || (this.links.Length != (2 * value.Count)))) {
                if (this.links != null) {
                    this.links[0].Release();
                }
                this.links = new ChainLink[(2 * value.Count)];
                // The last slot gets the final link with depth Count-1; it holds the resolved
                // node.
                this.links[(this.links.Length - 1)] = new RootLink(this, (this.links.Length - 1), (value.Count - 1));
                int index1 = 0;
                // For Count 3 this loop fills [0] with depth 1 and [1] with depth 0, so the first
                // link climbs from the root and depth 0 is reached just before the resolving
                // links.
                for (int index0 = (value.Count - 2); index0 >= 0; index0--) {
                    this.links[index1] = new ForwardingLink(this, index1, index0);
                    index1++;
                }
                // Resolving links follow in increasing depth; for Count 3 they take [2], [3] and
                // [4] with depths 0, 1 and 2.
                for (int index2 = 0; index2 < value.Count; index2++) {
                    this.links[index1] = new ResolvingLink(this, index1, index2);
                    index1++;
                }
                return;
            }
            // Same length: only release here; ApplyItems re-attaches the reused links to the root
            // afterwards.
            this.links[0].Release();
        }
        /// <summary>
        /// Copies each VersionedName of the path into names, reallocating only when the count
        /// differs.
        /// </summary>
        private void CopyNames(NamePath value) {
            if (value == null) {
                for (int index = 0; index < this.names.Length; index++) {
                    this.names[index] = null;
                }
                return;
            }
            if (((this.names == null) || (this.names.Length != value.Count))) {
                this.names = new VersionedName[value.Count];
            }
            for (int index = 0; index < this.names.Length; index++) {
                this.names[index] = value.GetItem(index);
            }
        }
        /// <summary>
        /// The names array is cloned so that later in-place writes by links do not alter the
        /// NamePath already handed out. Only the result events fire here, not Changing/Changed.
        /// </summary>
        private void CommitNames() {
            this.AssertInactive();
            this.RaiseResultChanging();
            this.items = new NamePath(((VersionedName[])(this.names.Clone())));
            this.RaiseResultChanged();
        }
        /// <summary>
        /// Publishes resolved unconditionally; callers decide whether it differs. Activity must be
        /// zero.
        /// </summary>
        private void CommitCurrent() {
            this.AssertInactive();
            this.RaiseValueChanging();
            this.current = this.resolved;
            this.RaiseValueChanged();
        }
        /// <summary>
        /// Hook called by a link when an announced name matches the path, before the matching node
        /// is bound.
        /// </summary>
        protected virtual void OnChainChanged() {
        }
        /// <summary>
        /// Hook called with the node just bound after a rename or store event completed a match.
        /// </summary>
        protected virtual void OnRootChanged(IStorageProvider node) {
        }
        /// <summary>
        /// This check and its calls are compiled only when TRACE is defined.
        /// </summary>
        [global::System.Diagnostics.Conditional("TRACE")]
        private void AssertInactive() {
            System.Diagnostics.Trace.Assert(this.activity == 0, "Difference of activity");
        }
        /// <summary>
        /// Only the first of nested calls releases the chain, so no node events reach the links
        /// while activity is open; inner calls just count.
        /// </summary>
        protected virtual void BeginActivity() {
            if ((this.activity++ == 0) && (this.links != null) && (this.links.Length != 0)) {
                this.links[0].Release();
            }
        }
        /// <summary>
        /// The last call re-attaches from the root. If node X was current and is found again, the
        /// last link sees resolved go from null to X and commits at once, activity already being
        /// zero; if nothing is found, resolved stays null and the check below publishes null in
        /// place of X.
        /// </summary>
        protected virtual void EndActivity() {
            if ((--this.activity == 0)) {
                if ((this.links != null) && (this.links.Length != 0)) {
                    this.links[0].Attach(this.root);
                }
                if (current != resolved) {
                    this.CommitCurrent();
                }
            }
        }
        /// <summary>
        /// Level is only counted under TRACE, so this check and the counter updates vanish together
        /// without it.
        /// </summary>
        [global::System.Diagnostics.Conditional("TRACE")]
        private void AssertLevel() {
            System.Diagnostics.Trace.Assert(this.level == 0, "Difference of level");
        }
        [global::System.Diagnostics.Conditional("TRACE")]
        private void EnterLevel() {
            this.level++;
        }
        [global::System.Diagnostics.Conditional("TRACE")]
        private void LeaveLevel() {
            this.level--;
        }
        public static NamePath GetItems(PropertyChain chain) {
            return chain.Items;
        }
        public static IStorageProvider GetCurrent(PropertyChain chain) {
            return chain.Current2;
        }
        /// <summary>
        /// Captures the root together with the current path so it can be applied later through
        /// SetEntry.
        /// </summary>
        public static TypedNode CaptureEntry(PropertyChain chain) {
            return new TypedNode(chain.Root, chain.Items);
        }
        public static void SetItems(PropertyChain chain, NamePath items) {
            chain.Items = items;
        }
        /// <summary>
        /// The entry must come from this chain's root; an entry for another root is rejected with
        /// ArgumentException and leaves Items unchanged.
        /// </summary>
        public static void SetEntry(PropertyChain chain, TypedNode entry) {
            if (chain.Root == entry.Node()) {
                chain.Items = entry.Descriptor();
            } else {
                throw new System.ArgumentException("Incorrect entry name");
            }
        }
        /// <summary>
        /// Contract shared by the links: Attach drops any earlier node and pushes a result onward,
        /// Release undoes that and releases the downstream link, Refresh re-runs Attach on the node
        /// already held.
        /// </summary>
        protected abstract class ChainLink : IPropertyChainLink {
            protected readonly PropertyChain chain;
            /// <summary>
            /// Position of this link in chain.links, used to reach the neighbour before or after
            /// it.
            /// </summary>
            protected readonly int linkIndex;
            /// <summary>
            /// Index into chain.names; for forwarding links it counts owner steps still to climb,
            /// reaching 0 at the top.
            /// </summary>
            protected readonly int depth;
            public abstract void Attach(IStorageProvider node);
            public abstract void Refresh();
            public abstract void Release();
            protected ChainLink(PropertyChain chain, int linkIndex, int depth) {
                this.chain = chain;
                this.linkIndex = linkIndex;
                this.depth = depth;
            }
        }
        /// <summary>
        /// Looks up names[depth] under its source node; when absent it listens to the source's list
        /// until a matching item appears or is renamed to match.
        /// </summary>
        protected class ResolvingLink : PropertyChain.ChainLink {
            private PropertyChain.ResolvingState state;
            private global::Nodes.INodeSource source;
            /// <summary>
            /// Snapshot of source.Owner() taken at attach time, compared later to detect that the
            /// source moved.
            /// </summary>
            private global::Nodes.INodeSource owner;
            /// <summary>
            /// Counts open NameChanging/NameChanged pairs; valid values are 0 and 1.
            /// </summary>
            private int nameChangeDepth;
            private const string NameEventMismatch = "Discrepancy between the NameChanging and NameChanged event handlers";
            public ResolvingLink(PropertyChain chain, int linkIndex, int depth) : 
                    base(chain, linkIndex, depth) {
            }
            public override void Attach(IStorageProvider node) {
                this.Release();
                this.source = (node as global::Nodes.INodeSource);
                if ((this.source != null)) {
                    // For depth above 0 the source is the node the previous resolving link found
                    // for names[depth-1], so its rename or move matters to this path; at depth 0
                    // the source came from a forwarding link and is not hooked.
                    if ((this.depth > 0)) {
                        this.owner = source.Owner();
                        source.AddDetached(new global::System.EventHandler(this.OnOwnerChanged));
                        source.AddCommitted(new ValueHandler(this.OnNameCommitted));
                    }
                    // A hit passes the found node to the next link, which is another resolving
                    // link or, at the deepest level, the last link.
                    IStorageProvider found = this.source.GetOwner().GetItem(this.chain.names[this.depth]);
                    if ((found != null)) {
                        this.state = PropertyChain.ResolvingState.Found;
                        this.chain.links[(this.linkIndex + 1)].Attach(found);
                    } else {
                        // On a miss the link listens to that list; Bind later unsubscribes when a
                        // match shows up.
                        this.Subscribe(this.source.GetOwner());
                        this.state = PropertyChain.ResolvingState.Missing;
                    }
                }
            }
            /// <summary>
            /// The argument is read before Attach's Release clears the field, so the same source is
            /// looked up again.
            /// </summary>
            public override void Refresh() {
                this.Attach(source);
            }
            public override void Release() {
                if ((this.state != PropertyChain.ResolvingState.Empty)) {
                    if ((this.depth > 0)) {
                        this.owner = null;
                        source.RemoveDetached(new global::System.EventHandler(this.OnOwnerChanged));
                        source.RemoveCommitted(new ValueHandler(this.OnNameCommitted));
                    }
                    // Only Found and Missing are expected once attached; Ready or any other state
                    // throws InvalidOperationException.
                    switch (this.state) {
                        case PropertyChain.ResolvingState.Found:
                            this.source = null;
                            this.state = PropertyChain.ResolvingState.Empty;
                            this.chain.links[(this.linkIndex + 1)].Release();
                            break;
                        case PropertyChain.ResolvingState.Missing:
                            this.Unsubscribe(this.source.GetOwner());
                            this.source = null;
                            this.state = PropertyChain.ResolvingState.Empty;
                            break;
                        default:
                            throw new global::System.InvalidOperationException();
                    }
                }
            }
            /// <summary>
            /// If the list supports both interfaces only the listener events are used; if it
            /// supports neither, the link stays Missing with no way to be notified.
            /// </summary>
            private void Subscribe(IRecordList records) {
                global::Nodes.IStorageListener listener = (records as global::Nodes.IStorageListener);
                global::Nodes.INodeCollection collection = (records as global::Nodes.INodeCollection);
                if ((listener != null)) {
                    listener.AddItemAdded(new ItemAddedHandler(this.OnItemAppeared));
                    listener.AddRecordRemoved(new RecordRemovedHandler(this.OnItemAppeared));
                    listener.AddStored(new ValueHandler(this.OnNameChanging));
                    listener.AddPurged(new ValueHandler(this.OnNameChanged));
                } else if ((collection != null)) {
                    collection.AddAttached(new ItemChangedHandler(this.OnItemAppeared));
                    collection.AddInserted(new StorageEventHandler(this.OnNameChanging));
                    collection.AddRemoved(new StorageEventHandler(this.OnNameChanged));
                }
            }
            private void Unsubscribe(IRecordList records) {
                global::Nodes.IStorageListener listener = (records as global::Nodes.IStorageListener);
                global::Nodes.INodeCollection collection = (records as global::Nodes.INodeCollection);
                if ((listener != null)) {
                    listener.RemoveItemAdded(new ItemAddedHandler(this.OnItemAppeared));
                    listener.RemoveRecordRemoved(new RecordRemovedHandler(this.OnItemAppeared));
                    listener.RemoveStored(new ValueHandler(this.OnNameChanging));
                    listener.RemovePurged(new ValueHandler(this.OnNameChanged));
                } else if ((collection != null)) {
                    collection.RemoveAttached(new ItemChangedHandler(this.OnItemAppeared));
                    collection.RemoveInserted(new StorageEventHandler(this.OnNameChanging));
                    collection.RemoveRemoved(new StorageEventHandler(this.OnNameChanged));
                }
            }
            /// <summary>
            /// The owner field is not updated here; refreshing the previous link re-resolves the
            /// chain, and a fresh Attach of this link records the new owner.
            /// </summary>
            private void OnOwnerChanged(object sender, global::System.EventArgs e) {
                if ((source.Owner() != owner)) {
                    this.chain.links[(this.linkIndex - 1)].Refresh();
                }
            }
            /// <summary>
            /// The source is the node named names[depth-1], so its committed rename updates that
            /// slot and republishes Items.
            /// </summary>
            private void OnNameCommitted(object sender, global::Nodes.NameChangedArgs e) {
                if ((this.chain.items != null)) {
                    this.chain.names[(this.depth - 1)] = e.NewName();
                    this.chain.CommitNames();
                }
            }
            /// <summary>
            /// These overloads adapt the different event argument types to one match check;
            /// removals are routed through the same check.
            /// </summary>
            private void OnItemAppeared(object sender, global::Nodes.IndexedItem e) {
                this.CheckNode(((NodeEventArgs)e).Node());
            }
            private void OnItemAppeared(object sender, NodeEventArgs e) {
                this.CheckNode(e.Node());
            }
            private void OnItemAppeared(object sender, CollectionEventArgs e) {
                this.CheckNodes(e.Items);
            }
            /// <summary>
            /// Stored and purged events are mapped onto the changing and changed steps of a rename.
            /// </summary>
            private void OnNameChanging(object sender, global::Wrappers.PairedLayout e) {
                this.OnNameChanging(e.GetSecond());
            }
            private void OnNameChanged(object sender, global::Wrappers.PairedLayout e) {
                this.OnNameChanged(((NodeEventArgs)e).Node());
            }
            private void OnNameChanging(object sender, global::Nodes.NameChangedArgs e) {
                this.OnNameChanging(e.NewName());
            }
            private void OnNameChanged(object sender, global::Nodes.NameChangedArgs e) {
                this.OnNameChanged(((NodeEventArgs)e).Node());
            }
            /// <summary>
            /// A name that becomes names[depth] marks the link Ready; binding waits for the changed
            /// step so the node is complete.
            /// </summary>
            private void OnNameChanging(VersionedName name) {
                this.EnterNameChange();
                if ((name == this.chain.names[this.depth])) {
                    this.state = PropertyChain.ResolvingState.Ready;
                    this.chain.OnChainChanged();
                }
            }
            /// <summary>
            /// Binding happens only when the changing step marked a match; the counter is balanced
            /// first either way.
            /// </summary>
            private void OnNameChanged(IStorageProvider node) {
                this.LeaveNameChange();
                if ((this.state == PropertyChain.ResolvingState.Ready)) {
                    this.Bind(node);
                    this.chain.OnRootChanged(node);
                }
            }
            /// <summary>
            /// Together with LeaveNameChange this demands strict alternation: a second changing
            /// before changed, or a changed without changing, throws.
            /// </summary>
            private void EnterNameChange() {
                if ((this.nameChangeDepth++ != 0)) {
                    throw new global::System.InvalidOperationException(NameEventMismatch);
                }
            }
            private void LeaveNameChange() {
                if ((--this.nameChangeDepth != 0)) {
                    throw new global::System.InvalidOperationException(NameEventMismatch);
                }
            }
            private void CheckNode(IStorageProvider node) {
                if (this.Matches(node)) {
                    this.Bind(node);
                }
            }
            /// <summary>
            /// Stops at the first match, because Bind unsubscribes and attaches the next link,
            /// which must happen once.
            /// </summary>
            private void CheckNodes(global::System.Collections.ICollection nodes) {
                foreach (IStorageProvider node in nodes) {
                    if (this.Matches(node)) {
                        this.Bind(node);
                        break;
                    }
                }
            }
            /// <summary>
            /// Unsubscribing first keeps further list events from binding again once the state is
            /// Found.
            /// </summary>
            private void Bind(IStorageProvider node) {
                this.Unsubscribe(this.source.GetOwner());
                this.state = PropertyChain.ResolvingState.Found;
                this.chain.links[(this.linkIndex + 1)].Attach(node);
            }
            /// <summary>
            /// Compares the node's name with names[depth] using VersionedName's == operator.
            /// </summary>
            private bool Matches(IStorageProvider node) {
                VersionedName name = node.Name();
                return (name == this.chain.names[this.depth]);
            }
        }
        /// <summary>
        /// Holds the node at the end of the path, pushes it into chain.resolved, and watches it for
        /// renames and moves.
        /// </summary>
        protected class RootLink : PropertyChain.ChainLink {
            private IStorageProvider target;
            private IStorageProvider targetOwner;
            public RootLink(PropertyChain chain, int linkIndex, int depth) : 
                    base(chain, linkIndex, depth) {
            }
            /// <summary>
            /// Re-attaching the same node is a no-op, so no hooks are duplicated and no value
            /// events fire.
            /// </summary>
            public override void Attach(IStorageProvider node) {
                if (target != node) {
                    if ((this.target != null)) {
                        this.target.RemoveDetached(new global::System.EventHandler(this.OnOwnerChanged));
                        this.target.RemoveCommitted(new ValueHandler(this.OnNameCommitted));
                        this.target = null;
                        this.targetOwner = null;
                    }
                    if ((node != null)) {
                        this.target = node;
                        this.targetOwner = node.Owner();
                        this.target.AddCommitted(new ValueHandler(this.OnNameCommitted));
                        this.target.AddDetached(new global::System.EventHandler(this.OnOwnerChanged));
                    }
                    // While activity is open only resolved is updated; EndActivity publishes it
                    // later.
                    if (chain.resolved != node) {
                        this.chain.resolved = node;
                        if ((this.chain.activity == 0)) {
                            this.chain.CommitCurrent();
                        }
                    }
                }
            }
            /// <summary>
            /// Nothing is downstream of this link, so there is nothing to refresh.
            /// </summary>
            public override void Refresh() {
            }
            /// <summary>
            /// Releasing with no target does nothing; otherwise resolved is cleared and, when
            /// inactive, null is published.
            /// </summary>
            public override void Release() {
                if ((this.target != null)) {
                    this.target.RemoveDetached(new global::System.EventHandler(this.OnOwnerChanged));
                    this.target.RemoveCommitted(new ValueHandler(this.OnNameCommitted));
                    this.target = null;
                    this.targetOwner = null;
                    if ((this.chain.resolved != null)) {
                        this.chain.resolved = null;
                        if ((this.chain.activity == 0)) {
                            this.chain.CommitCurrent();
                        }
                    }
                }
            }
            /// <summary>
            /// A committed rename of the target rewrites the last name in place and republishes
            /// Items without rebuilding links.
            /// </summary>
            private void OnNameCommitted(object sender, global::Nodes.NameChangedArgs e) {
                if ((this.chain.resolved != null)) {
                    this.chain.names[this.depth] = e.NewName();
                    this.chain.CommitNames();
                }
            }
            /// <summary>
            /// The owner is recorded before refreshing, so a later event with the same owner is
            /// ignored; the refresh re-runs the previous resolving link's lookup.
            /// </summary>
            private void OnOwnerChanged(object sender, global::System.EventArgs e) {
                if ((this.target.Owner() != targetOwner)) {
                    this.targetOwner = this.target.Owner();
                    this.chain.links[(this.linkIndex - 1)].Refresh();
                }
            }
        }
        /// <summary>
        /// Climbs one owner step per link from the root; at depth 0 with no owner it checks the
        /// node's own name against names[0].
        /// </summary>
        protected class ForwardingLink : PropertyChain.ChainLink {
            private PropertyChain.ForwardingState state;
            private IStorageProvider node;
            private IStorageProvider owner;
            public ForwardingLink(PropertyChain chain, int linkIndex, int depth) : 
                    base(chain, linkIndex, depth) {
            }
            /// <summary>
            /// After Release the state is Inactive, so a null node leaves the link unattached.
            /// </summary>
            public override void Attach(IStorageProvider node) {
                this.Release();
                this.node = node;
                if ((this.node != null)) {
                    this.owner = this.node.Owner();
                    this.node.AddRenamed(new ValueHandler(this.OnRenamed));
                    this.node.AddCommitted(new ValueHandler(this.OnRenameCommitted));
                    this.node.AddDetached(new global::System.EventHandler(this.OnOwnerChanged));
                    this.Resolve();
                }
            }
            /// <summary>
            /// The argument is read before Release clears node, so the same node is re-resolved.
            /// </summary>
            public override void Refresh() {
                this.Attach(this.node);
            }
            public override void Release() {
                if ((this.state != PropertyChain.ForwardingState.Inactive)) {
                    this.node.RemoveRenamed(new ValueHandler(this.OnRenamed));
                    this.node.RemoveCommitted(new ValueHandler(this.OnRenameCommitted));
                    this.node.RemoveDetached(new global::System.EventHandler(this.OnOwnerChanged));
                    this.node = null;
                    this.owner = null;
                    this.Transition(PropertyChain.ForwardingState.Inactive);
                }
            }
            /// <summary>
            /// Forwarding attached the next link and Pending may have attached the one two ahead,
            /// so the state decides which downstream link to release; other states throw.
            /// </summary>
            private void Transition(PropertyChain.ForwardingState next) {
                if ((this.state == PropertyChain.ForwardingState.Forwarding)) {
                    this.state = next;
                    this.chain.links[(this.linkIndex + 1)].Release();
                } else if ((this.state == PropertyChain.ForwardingState.Pending)) {
                    this.state = next;
                    this.chain.links[(this.linkIndex + 2)].Release();
                } else {
                    throw new global::System.InvalidOperationException();
                }
            }
            /// <summary>
            /// With 3 names, links[1] (depth 0) holding a node X with no owner goes Pending and, if
            /// X is named names[0], attaches links[3] (depth 1) to X directly, skipping links[2].
            /// If X has an owner, links[2] gets that owner instead.
            /// </summary>
            private void Resolve() {
                if (((this.node.Owner() == null) && (this.depth == 0))) {
                    this.state = PropertyChain.ForwardingState.Pending;
                    if ((this.node.Name() == this.chain.names[0])) {
                        this.chain.links[(this.linkIndex + 2)].Attach(this.node);
                    }
                } else {
                    this.state = PropertyChain.ForwardingState.Forwarding;
                    if ((this.node.Owner() != null)) {
                        this.chain.links[(this.linkIndex + 1)].Attach(this.node.Owner());
                    }
                }
            }
            /// <summary>
            /// Bound is set only for the moment between releasing the old downstream links and
            /// Resolve picking Pending or Forwarding again.
            /// </summary>
            private void OnOwnerChanged(object sender, global::System.EventArgs e) {
                if ((this.node.Owner() != owner)) {
                    this.owner = this.node.Owner();
                    this.Transition(PropertyChain.ForwardingState.Bound);
                    this.Resolve();
                }
            }
            /// <summary>
            /// In Pending, a rename to names[0] is only announced here; the resolving link is
            /// attached when the rename is committed.
            /// </summary>
            private void OnRenamed(object sender, global::Nodes.NameChangedArgs e) {
                if (((this.state == PropertyChain.ForwardingState.Pending) && !(e.Node() == this.chain.names[0]) && (e.NewName() == this.chain.names[0]))) {
                    this.state = PropertyChain.ForwardingState.Matched;
                    this.chain.OnChainChanged();
                }
            }
            /// <summary>
            /// Returns to Pending and attaches the link two ahead to this node, matching the
            /// first-attach path in Resolve.
            /// </summary>
            private void OnRenameCommitted(object sender, global::Nodes.NameChangedArgs e) {
                if ((this.state == PropertyChain.ForwardingState.Matched)) {
                    this.state = PropertyChain.ForwardingState.Pending;
                    IStorageProvider matched = this.node;
                    this.chain.links[(this.linkIndex + 2)].Attach(matched);
                    this.chain.OnRootChanged(matched);
                }
            }
        }
        /// <summary>
        /// Inactive: no node; Forwarding: next link given the owner; Pending: at the top at depth
        /// 0; Bound: brief step during an owner change; Matched: rename to names[0] awaiting
        /// commit.
        /// </summary>
        protected enum ForwardingState : int {
            Inactive = 0,
            Forwarding = 1,
            Pending = 2,
            Bound = 3,
            Matched = 4,
        }
        /// <summary>
        /// Empty: no source; Found: next link attached; Missing: listening for the name; Ready:
        /// matching name announced, waiting for the changed event.
        /// </summary>
        protected enum ResolvingState : int {
            Empty = 0,
            Found = 1,
            Missing = 2,
            Ready = 3,
        }
    }
}
