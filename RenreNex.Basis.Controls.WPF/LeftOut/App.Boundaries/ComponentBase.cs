using System;
using a;
using Channels;
using Conditions;

namespace App.Boundaries
{
    /// <summary>
    /// The base component that keeps the reference nickname up to date.
    /// </summary>
    public abstract partial class ComponentBase : App.Arrows.EditableTextBase
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="name">The name of the control.</param>
        public ComponentBase(string name) : base(name)
        {
            // The flag starts set, so the first update pass is always treated as required.
            this.isUpdateRequired = true;
        }

        private void ResetPending()
        {
            if (this.isPending)
            {
                this.isPending = false;
            }
        }

        private void RequestEditing()
        {
            StartEditing();
        }

        private void ApplyDefaultNickname()
        {
            ChangeNickname(GetNameBuilder().Build(GetKey()));
        }

        private void ApplyQualifiedNickname()
        {
            ChangeNickname(GetQualifiedNameBuilder().Build(GetKey(), GetQualifier()));
        }

        private void ChangeNickname(string name)
        {
            // Comparing first skips the notification, the nickname set and the redraw when the
            // nickname already matches.
            if (name != GetReference().GetNickname())
            {
                Notify("Changing the reference nickname", true);

                // While the depth is above zero, ApplyChange and ApplyUpdate neither start nor
                // stop editing, even if they run during this set.
                this.updateDepth++;
                GetReference().SetNickname(name);
                this.updateDepth--;

                Invalidate();
            }
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            var item = GetTarget() as SizedItem;
            this.notifier = new Notifier(this);
            // Targets that are not a SizedItem, or are always true, count as having no condition;
            // only those get the default nickname in OnHostEvent.
            this.hasCondition = item != null && !item.IsAlwaysTrue();
        }

        /// <summary>
        /// Handles an event of the host.
        /// </summary>
        public override void OnHostEvent(EventArgs e)
        {
            base.OnHostEvent(e);

            // This runs after the base handler, which skips its display refresh here because
            // editing is never allowed.
            if (!this.hasCondition && IsActive() && IsReady())
            {
                ApplyDefaultNickname();
            }
        }

        /// <summary>
        /// Returns a value indicating whether editing is allowed.
        /// </summary>
        protected override bool IsEditingAllowed
        {
            get
            {
                // Because this is false, the base OnHostEvent never refreshes the display for this
                // component.
                return false;
            }
        }

        /// <summary>
        /// Applies the change of the specified mode.
        /// </summary>
        protected override void ApplyChange(ChannelMode mode)
        {
            base.ApplyChange(mode);

            if (mode == ChannelMode.Default && this.updateDepth == 0 && IsTracking())
            {
                StartEditing();
            }
        }

        /// <summary>
        /// Applies the update of the specified mode.
        /// </summary>
        protected override void ApplyUpdate(ChannelMode mode)
        {
            base.ApplyUpdate(mode);

            if (mode == ChannelMode.Default && this.updateDepth == 0 && IsTracking())
            {
                StopEditing();
            }
        }
    }
}
