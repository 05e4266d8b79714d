/*
 * Exposes three values of a ModeSource as binder states and sends the source's mode-change
 * callback on to the state for the reported kind. The three states are built in the constructor
 * after the base receives the source. Each state reads through GetContext, which casts the base's
 * B() result back to ModeSource. OnEnabled and OnDisabled register and unregister OnModeChanged on
 * bqv only while IsAnyAttached is false, and they check this after the base handler has run.
 */
using System;

namespace Modes
{
    public class ModeController : global::SubDomains.ModeBinder
    {
        /// <summary>
        /// Holds one state per ModeKind handled in OnModeChanged; all three are created once, in
        /// the constructor.
        /// </summary>
        private readonly ModeOneState modeOne;
        private readonly ModeTwoState modeTwo;
        private readonly ModeThreeState modeThree;

        public ModeController(global::ModeSource source)
            : base(source)
        {
            modeOne = new ModeOneState(this);
            modeTwo = new ModeTwoState(this);
            modeThree = new ModeThreeState(this);
        }

        public void SubscribeMode(global::Domains.ModeKind handler)
        {
        }

        public void UnsubscribeMode(global::Domains.ModeKind handler)
        {
        }

        private void OnModeChanged(global::ModeSource source, global::Domains.ModeKind kind)
        {
            // Kinds other than One, Two and Three are ignored.
            switch (kind)
            {
                case global::Domains.ModeKind.One:
                    modeOne.d();
                    return;
                case global::Domains.ModeKind.Two:
                    modeTwo.d();
                    return;
                case global::Domains.ModeKind.Three:
                    modeThree.d();
                    return;
                default:
                    return;
            }
        }

        protected override void OnEnabled()
        {
            base.OnEnabled();
            // The check runs after base.OnEnabled, so it sees the states as the base left them.
            if (!IsAnyAttached())
            {
                ((global::ModeSource)bqv).B(new global::Domains.ChangeCallback(OnModeChanged));
            }
        }

        protected override void OnDisabled()
        {
            base.OnDisabled();
            // Uses the same IsAnyAttached test as OnEnabled, also checked after the base handler,
            // but unregisters through b() instead of B().
            if (!IsAnyAttached())
            {
                ((global::ModeSource)bqv).b(new global::Domains.ChangeCallback(OnModeChanged));
            }
        }

        private bool IsAnyAttached()
        {
            // Stops at the first state whose c() is true.
            return modeOne.c() || modeTwo.c() || modeThree.c();
        }

        protected abstract class ModeStateBase : global::SubDomains.ModeBinder.ModeBinderState
        {
            protected ModeStateBase(ModeController owner)
                : base(owner)
            {
            }

            protected global::ModeSource GetContext()
            {
                // Throws InvalidCastException if the base's B() result is not a ModeSource.
                return (global::ModeSource)base.B();
            }
        }

        protected class ModeOneState : ModeStateBase
        {
            public ModeOneState(ModeController owner)
                : base(owner)
            {
            }

            public override void Subscribe(EventHandler handler)
            {
            }

            public override void Unsubscribe(EventHandler handler)
            {
            }

            /// <summary>
            /// Reports ready without checking the source, as the other two states do.
            /// </summary>
            public override bool IsReady()
            {
                return true;
            }

            public override object GetValue()
            {
                return GetContext().J();
            }

            public override void SetValue(object value)
            {
                // The value must be a boxed int: any other type throws InvalidCastException, and
                // null throws NullReferenceException.
                GetContext().A((int)value);
            }
        }

        /// <summary>
        /// Unlike ModeOneState, this state overrides only reading and not SetValue.
        /// </summary>
        protected class ModeTwoState : ModeStateBase
        {
            public ModeTwoState(ModeController owner)
                : base(owner)
            {
            }

            public override void Subscribe(EventHandler handler)
            {
            }

            public override void Unsubscribe(EventHandler handler)
            {
            }

            public override bool IsReady()
            {
                return true;
            }

            public override object GetValue()
            {
                return GetContext().j();
            }
        }

        /// <summary>
        /// Also overrides only reading, through K() on the source.
        /// </summary>
        protected class ModeThreeState : ModeStateBase
        {
            public ModeThreeState(ModeController owner)
                : base(owner)
            {
            }

            public override void Subscribe(EventHandler handler)
            {
            }

            public override void Unsubscribe(EventHandler handler)
            {
            }

            public override bool IsReady()
            {
                return true;
            }

            public override object GetValue()
            {
                return GetContext().K();
            }
        }
    }
}
