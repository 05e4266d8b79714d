/*
 * Forwards KindChanged notifications from an IChangeTarget to three adapters that read
 * IntegerValue, Flag and Counter. Attach and Detach hook and unhook OnKindChanged after the base
 * call, and only while none of the three adapters is suspended. Integer, Flag and Counter each
 * raise a single adapter, and other kinds are ignored. The adapters discard handlers added to
 * Changed and are always supported; only the integer adapter overrides a setter.
 */
using System;
using App.Definitions;

namespace Switching
{
    /// <summary>
    /// Routes the target's change notifications to its adapters.
    /// </summary>
    public partial class ChangeSwitcher : SwitchBase
    {
        public void Subscribe(NodeKind kind)
        {
        }

        public void Unsubscribe(NodeKind kind)
        {
        }

        private void OnKindChanged(IChangeTarget target, NodeKind kind)
        {
            // Each of Integer, Flag and Counter raises exactly one adapter; any other kind returns
            // at default.
            switch (kind)
            {
                default:
                    return;
                case NodeKind.Integer:
                    integerAdapter.RaiseChanged();
                    return;
                case NodeKind.Flag:
                    flagAdapter.RaiseChanged();
                    return;
                case NodeKind.Counter:
                    counterAdapter.RaiseChanged();
                    return;
            }
        }

        protected override void Attach()
        {
            base.Attach();
            // Hooking is skipped while any adapter is suspended; Detach makes the same test before
            // it unhooks.
            if (!this.HasSuspendedAdapters)
            {
                ((IChangeTarget)target).KindChanged += new StateChangeHandler(this.OnKindChanged);
            }
        }

        protected override void Detach()
        {
            base.Detach();
            if (!this.HasSuspendedAdapters)
            {
                ((IChangeTarget)target).KindChanged -= new StateChangeHandler(this.OnKindChanged);
            }
        }

        private bool HasSuspendedAdapters
        {
            // True when at least one of the three adapters reports IsSuspended.
            get { return integerAdapter.IsSuspended || flagAdapter.IsSuspended || counterAdapter.IsSuspended; }
        }

        protected abstract class ChangeAdapterBase : SwitchBase.AdapterBase
        {
            protected ChangeAdapterBase(ChangeSwitcher owner) : base(owner)
            {
            }

            protected IChangeTarget GetState()
            {
                // Casts the base target to IChangeTarget. A target of any other type makes this
                // throw InvalidCastException.
                return (IChangeTarget)base.GetTarget();
            }
        }

        protected class IntegerAdapter : ChangeAdapterBase
        {
            public IntegerAdapter(ChangeSwitcher owner) : base(owner)
            {
            }

            /// <summary>
            /// The empty accessors throw away any handler, so a subscriber to this adapter's
            /// Changed is never called through it.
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
                get { return this.GetState().IntegerValue; }
                // Unboxing requires a boxed int, so a long, any other type or null fails here.
                set { this.GetState().IntegerValue = (int)value; }
            }
        }

        protected class FlagAdapter : ChangeAdapterBase
        {
            public FlagAdapter(ChangeSwitcher owner) : base(owner)
            {
            }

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
                // The target is read on every get; nothing is cached.
                get { return this.GetState().Flag; }
            }
        }

        protected class CounterAdapter : ChangeAdapterBase
        {
            public CounterAdapter(ChangeSwitcher owner) : base(owner)
            {
            }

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
                get { return this.GetState().Counter; }
            }
        }
    }
}
