/*
 * Splits a toggle into a primary and a secondary state group. Each group reads its enabled flags,
 * its shared setting and its state from the owning toggle, keyed by its kind. Text, title and
 * reset calls go to both the owner and the group's base class. Every child state change
 * invalidates the owner with the group's state flag plus Modified. The two subclasses differ only
 * in which owner methods receive attached and detached values.
 */
using App.Kinds;
using App.Toggles;

namespace App.Definitions
{
    /// <summary>
    /// The base toggle with a primary and a secondary state group.
    /// </summary>
    public abstract partial class ToggleBase : ToggleParent
    {
        private abstract class ToggleStateBase : ChildGroupBase
        {
            protected ToggleBase owner;
            private ToggleKind kind;
            private StateFlag flag;

            public ToggleStateBase(ToggleBase owner, ToggleKind kind)
                : base(3)
            {
                this.owner = owner;
                this.kind = kind;
                // The flag is derived from the kind once, here, and reused on every child state
                // change.
                flag = ToggleBase.ToStateFlag(kind);
            }

            public override bool IsLeftEnabled()
            {
                return owner.IsLeftEnabled(kind);
            }

            public override bool IsRightEnabled()
            {
                return owner.IsRightEnabled(kind);
            }

            protected override bool IsShared()
            {
                return owner.IsShared();
            }

            protected override ChildState GetState()
            {
                return owner.GetState(kind);
            }

            protected override void SetText(string text, bool flag)
            {
                // The owner is updated before the base group; Reset below runs in the opposite
                // order, base first.
                owner.SetText(text, flag);
                base.SetText(text, flag);
            }

            protected override void SetTitle(string title)
            {
                owner.SetTitle(title);
                base.SetTitle(title);
            }

            protected override void Reset()
            {
                base.Reset();
                owner.Reset();
            }

            protected override void OnChildStateChanged(ChildItem child, ChildState oldState, ChildState newState)
            {
                base.OnChildStateChanged(child, oldState, newState);
                // Example: for the primary group this passes the flag that ToStateFlag gives for
                // Primary, combined with Modified.
                owner.Invalidate(flag | StateFlag.Modified);
            }

            /// <summary>
            /// Internal wrappers let other code in the assembly raise the protected enabled-changed
            /// notifications of this group.
            /// </summary>
            internal void RaiseLeftEnabledChanged()
            {
                OnLeftEnabledChanged();
            }

            internal void RaiseRightEnabledChanged()
            {
                OnRightEnabledChanged();
            }
        }

        private class PrimaryToggle : ToggleStateBase
        {
            public PrimaryToggle(ToggleBase owner)
                : base(owner, ToggleKind.Primary)
            {
            }

            protected override void OnValueAttached(object value, ValueKind kind)
            {
                // Values attached to the primary group go to the owner's primary handlers, and
                // SecondaryToggle routes its values to the secondary ones.
                owner.AttachPrimaryValue(value, kind);
            }

            protected override void OnValueDetached(object value, ValueKind kind)
            {
                owner.DetachPrimaryValue(value, kind);
            }
        }

        private class SecondaryToggle : ToggleStateBase
        {
            public SecondaryToggle(ToggleBase owner)
                : base(owner, ToggleKind.Secondary)
            {
            }

            protected override void OnValueAttached(object value, ValueKind kind)
            {
                owner.AttachSecondaryValue(value, kind);
            }

            protected override void OnValueDetached(object value, ValueKind kind)
            {
                owner.DetachSecondaryValue(value, kind);
            }
        }
    }
}
