/*
 * Forwards change notifications from an IChannelSource to four adapters, each of which reads one
 * part of the source: PrimaryValue, Settings, Settings.Mode or Settings.Level. Attach hooks
 * OnModeChanged to the source's ModeChanged event and Detach unhooks it; both act after the base
 * call and only while no adapter is suspended. A Settings change raises the three adapters that
 * read from Settings, and a Primary change raises only the primary one. The adapters discard
 * handlers added to their Changed event, so notifications reach them through the RaiseChanged
 * calls made here.
 */
using System;
using App.Definitions;
using Switching;

namespace App.Containers
{
    /// <summary>
    /// Routes the channel source's change notifications to its adapters.
    /// </summary>
    public partial class ChannelSwitcher : SwitchBase
    {
        public void SubscribeMode(ChannelMode mode)
        {
        }

        public void UnsubscribeMode(ChannelMode mode)
        {
        }

        private void OnModeChanged(IChannelSource source, ChannelMode mode)
        {
            // Any mode other than Settings or Primary falls out of the switch and raises nothing.
            switch (mode)
            {
                case ChannelMode.Settings:
                    secondaryAdapter.RaiseChanged();
                    tertiaryAdapter.RaiseChanged();
                    quaternaryAdapter.RaiseChanged();
                    return;
                case ChannelMode.Primary:
                    primaryAdapter.RaiseChanged();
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
                ((IChannelSource)target).ModeChanged += new ChannelChangeHandler(this.OnModeChanged);
            }
        }

        protected override void Detach()
        {
            base.Detach();
            if (!this.HasSuspendedAdapters)
            {
                ((IChannelSource)target).ModeChanged -= new ChannelChangeHandler(this.OnModeChanged);
            }
        }

        private bool HasSuspendedAdapters
        {
            get
            {
                // True when at least one of the four adapters reports IsSuspended.
                return primaryAdapter.IsSuspended || secondaryAdapter.IsSuspended ||
                    tertiaryAdapter.IsSuspended || quaternaryAdapter.IsSuspended;
            }
        }

        protected abstract class ChannelAdapterBase : SwitchBase.AdapterBase
        {
            protected ChannelAdapterBase(ChannelSwitcher owner) : base(owner)
            {
            }

            protected IChannelSource GetChannel()
            {
                // Casts the base target to IChannelSource. A target of any other type makes this
                // throw InvalidCastException.
                return (IChannelSource)base.GetTarget();
            }
        }

        protected class PrimaryAdapter : ChannelAdapterBase
        {
            public PrimaryAdapter(ChannelSwitcher owner) : base(owner)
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
                // The source is read on every get; nothing is cached.
                get { return this.GetChannel().PrimaryValue; }
            }
        }

        protected class SecondaryAdapter : ChannelAdapterBase
        {
            public SecondaryAdapter(ChannelSwitcher owner) : base(owner)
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
                // Returns the whole Settings object, which is why a Settings change raises this
                // adapter together with the Mode and Level adapters.
                get { return this.GetChannel().Settings; }
            }
        }

        protected partial class TertiaryAdapter : ChannelAdapterBase
        {
            public TertiaryAdapter(ChannelSwitcher owner) : base(owner)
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
                get { return ReadTertiaryValue(this.GetChannel()); }
                set { WriteTertiaryValue(this.GetChannel(), value); }
            }

            protected static object ReadTertiaryValue(IChannelSource source)
            {
                // Reads Mode from the current Settings each time it is called.
                return source.Settings.Mode;
            }
        }

        protected partial class QuaternaryAdapter : ChannelAdapterBase
        {
            public QuaternaryAdapter(ChannelSwitcher owner) : base(owner)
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
                get { return ReadQuaternaryValue(this.GetChannel()); }
                set { WriteQuaternaryValue(this.GetChannel(), value); }
            }

            protected static object ReadQuaternaryValue(IChannelSource source)
            {
                // Reads Level from the current Settings each time it is called.
                return source.Settings.Level;
            }
        }
    }
}
