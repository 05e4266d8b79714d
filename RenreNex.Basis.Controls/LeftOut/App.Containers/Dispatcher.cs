/*
 * Routes change notifications from a DispatchState to six adapters: one for the node, three for
 * the selection (index, value, item) and two for the toggle (state, count). OnStateChanged maps
 * each DispatchKind to the adapters it affects. A broad Selection or Toggling change resets a
 * whole group, while a narrow kind raises a change on one adapter. Attach and Detach hook the
 * handler to the state's Changed event only when no adapter is suspended; that test also caches
 * the suspended adapter it finds. Without a selection, the selection adapters report unsupported
 * and return null; the toggle adapters do the same without a toggle.
 */
using System;
using App.Definitions;

namespace App.Containers
{
    /// <summary>
    /// Routes the dispatch state's change notifications to its adapters.
    /// </summary>
    public partial class Dispatcher : SwitchBase
    {
        public void SubscribeKind(DispatchKind kind)
        {
        }

        public void UnsubscribeKind(DispatchKind kind)
        {
        }

        /// <summary>
        /// For example, Selection produces three resets and Index produces one change. Unknown
        /// kinds return at default, and placing default first does not affect which case matches.
        /// </summary>
        private void OnStateChanged(DispatchState state, DispatchKind kind)
        {
            switch (kind)
            {
                default:
                    return;
                case DispatchKind.Node:
                    nodeAdapter.RaiseChanged();
                    return;
                // Resets all three adapters whose IsSupported and Value depend on HasSelection.
                case DispatchKind.Selection:
                    indexAdapter.RaiseReset();
                    valueAdapter.RaiseReset();
                    itemAdapter.RaiseReset();
                    return;
                case DispatchKind.Index:
                    indexAdapter.RaiseChanged();
                    return;
                case DispatchKind.Value:
                    valueAdapter.RaiseChanged();
                    return;
                case DispatchKind.Item:
                    itemAdapter.RaiseChanged();
                    return;
                // Resets both adapters whose IsSupported and Value depend on HasToggle.
                case DispatchKind.Toggling:
                    toggleAdapter.RaiseReset();
                    countAdapter.RaiseReset();
                    return;
                case DispatchKind.Toggle:
                    toggleAdapter.RaiseChanged();
                    return;
                case DispatchKind.Count:
                    countAdapter.RaiseChanged();
                    return;
            }
        }

        protected override void Attach()
        {
            base.Attach();
            // The handler is hooked only while no adapter is suspended; Detach makes the same test
            // before it unhooks.
            if (!this.HasSuspendedAdapter)
            {
                ((DispatchState)target).Changed += new DispatchChangeHandler(this.OnStateChanged);
            }
        }

        protected override void Detach()
        {
            base.Detach();
            if (!this.HasSuspendedAdapter)
            {
                ((DispatchState)target).Changed -= new DispatchChangeHandler(this.OnStateChanged);
            }
        }

        /// <summary>
        /// Reading this property has a side effect: it remembers the first suspended adapter in
        /// suspendedAdapter, so a later read can answer from it without a scan.
        /// </summary>
        private bool HasSuspendedAdapter
        {
            get
            {
                // If the cached adapter is still suspended, the answer is true at once; otherwise
                // the cache is cleared and a full scan follows.
                if (suspendedAdapter != null)
                {
                    if (suspendedAdapter.IsSuspended)
                    {
                        return true;
                    }
                    suspendedAdapter = null;
                }
                // The scan order is node, index, value, item, toggle, count, and the first
                // suspended adapter is cached. For example, with index and item both suspended,
                // index is cached. Once index resumes, the next read clears the cache, scans again
                // and caches item.
                if (nodeAdapter.IsSuspended)
                {
                    suspendedAdapter = nodeAdapter;
                    return true;
                }
                if (indexAdapter.IsSuspended)
                {
                    suspendedAdapter = indexAdapter;
                    return true;
                }
                if (valueAdapter.IsSuspended)
                {
                    suspendedAdapter = valueAdapter;
                    return true;
                }
                if (itemAdapter.IsSuspended)
                {
                    suspendedAdapter = itemAdapter;
                    return true;
                }
                if (toggleAdapter.IsSuspended)
                {
                    suspendedAdapter = toggleAdapter;
                    return true;
                }
                if (countAdapter.IsSuspended)
                {
                    suspendedAdapter = countAdapter;
                    return true;
                }
                // When no adapter is suspended, the cache is left empty.
                suspendedAdapter = null;
                return false;
            }
        }

        protected abstract class DispatchAdapterBase : SwitchBase.AdapterBase
        {
            protected DispatchAdapterBase(Dispatcher owner) : base(owner)
            {
            }

            protected DispatchState GetDispatchState()
            {
                // Casts the base target to DispatchState. A target of any other type makes this
                // throw InvalidCastException.
                return (DispatchState)base.GetTarget();
            }
        }

        protected class NodeAdapter : DispatchAdapterBase
        {
            public NodeAdapter(Dispatcher owner) : base(owner)
            {
            }

            /// <summary>
            /// This adapter alone discards handlers added to Changed; the other adapters here keep
            /// the base event.
            /// </summary>
            public override event EventHandler Changed
            {
                add { }
                remove { }
            }

            public override bool IsSupported
            {
                get { return true; }
            }

            public override object Value
            {
                get { return this.GetDispatchState().Node; }
                // The setter casts to NodeValue, so a value of any other type throws
                // InvalidCastException.
                set { this.GetDispatchState().Node = (NodeValue)value; }
            }
        }

        protected class IndexAdapter : DispatchAdapterBase
        {
            public IndexAdapter(Dispatcher owner) : base(owner)
            {
            }

            public override bool IsSupported
            {
                // Supported only while the state has a selection.
                get { return this.GetDispatchState().HasSelection; }
            }

            public override object Value
            {
                get { return ReadIndex(this.GetDispatchState()); }
                set { WriteIndex(this.GetDispatchState(), value); }
            }

            protected static object ReadIndex(DispatchState state)
            {
                // Without a selection, the value is null rather than an index.
                if (!state.HasSelection)
                {
                    return null;
                }
                return state.SelectedIndex;
            }

            protected static void WriteIndex(DispatchState state, object value)
            {
                // A write without a selection is dropped silently. With a selection, the value
                // must be a boxed int, because unboxing to int fails for any other type and for
                // null.
                if (state.HasSelection)
                {
                    state.SelectedIndex = (int)value;
                }
            }
        }

        protected partial class ValueAdapter : DispatchAdapterBase
        {
            public ValueAdapter(Dispatcher owner) : base(owner)
            {
            }

            public override bool IsSupported
            {
                get { return this.GetDispatchState().HasSelection; }
            }

            public override object Value
            {
                get { return ReadValue(this.GetDispatchState()); }
                set { WriteValue(this.GetDispatchState(), value); }
            }

            protected static object ReadValue(DispatchState state)
            {
                if (!state.HasSelection)
                {
                    return null;
                }
                return state.SelectedValue;
            }
        }

        protected partial class ItemAdapter : DispatchAdapterBase
        {
            public ItemAdapter(Dispatcher owner) : base(owner)
            {
            }

            public override bool IsSupported
            {
                get { return this.GetDispatchState().HasSelection; }
            }

            public override object Value
            {
                get { return ReadItem(this.GetDispatchState()); }
                set { WriteItem(this.GetDispatchState(), value); }
            }

            protected static object ReadItem(DispatchState state)
            {
                if (!state.HasSelection)
                {
                    return null;
                }
                return state.SelectedItem;
            }
        }

        protected partial class ToggleAdapter : DispatchAdapterBase
        {
            public ToggleAdapter(Dispatcher owner) : base(owner)
            {
            }

            public override bool IsSupported
            {
                // The toggle adapters follow HasToggle in the same way the selection adapters
                // follow HasSelection.
                get { return this.GetDispatchState().HasToggle; }
            }

            public override object Value
            {
                get { return ReadToggle(this.GetDispatchState()); }
                set { WriteToggle(this.GetDispatchState(), value); }
            }

            protected static object ReadToggle(DispatchState state)
            {
                // Without a toggle, the value is null.
                if (!state.HasToggle)
                {
                    return null;
                }
                return state.ToggleState;
            }
        }

        protected partial class CountAdapter : DispatchAdapterBase
        {
            public CountAdapter(Dispatcher owner) : base(owner)
            {
            }

            public override bool IsSupported
            {
                get { return this.GetDispatchState().HasToggle; }
            }

            public override object Value
            {
                get { return ReadCount(this.GetDispatchState()); }
                set { WriteCount(this.GetDispatchState(), value); }
            }

            protected static object ReadCount(DispatchState state)
            {
                if (!state.HasToggle)
                {
                    return null;
                }
                return state.ToggleCount;
            }
        }
    }
}
