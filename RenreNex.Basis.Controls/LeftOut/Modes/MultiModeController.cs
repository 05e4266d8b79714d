/*
 * Exposes four values of an ItemTable as binder states and routes the table's mode-change callback
 * to them by selection. A Data selection calls d() on beta, gamma and delta, and a Mode selection
 * calls d() on alpha. Any other selection does nothing. Gamma and Delta override SetValue as well
 * as GetValue, while Alpha and Beta only read. OnModeChanged is registered with bqv under the same
 * rule as in ModeController: only when no state's c() is true, checked after the base enable or
 * disable handler.
 */
using System;

namespace Modes
{
    public partial class MultiModeController : global::SubDomains.ModeBinder
    {
        /// <summary>
        /// Alpha follows the Mode selection, and beta, gamma and delta follow Data.
        /// </summary>
        private readonly AlphaState alpha;
        private readonly BetaState beta;
        private readonly GammaState gamma;
        private readonly DeltaState delta;

        public MultiModeController(global::ItemTable table)
            : base(table)
        {
            alpha = new AlphaState(this);
            beta = new BetaState(this);
            gamma = new GammaState(this);
            delta = new DeltaState(this);
        }

        public void SubscribeMode(global::Domains.ModeSelection handler)
        {
        }

        public void UnsubscribeMode(global::Domains.ModeSelection handler)
        {
        }

        private void OnModeChanged(global::ItemTable table, global::Domains.ModeSelection selection)
        {
            // There is no default branch, so selections other than Data and Mode leave the switch
            // without effect.
            switch (selection)
            {
                case global::Domains.ModeSelection.Data:
                    // The Data-bound states get d() in the order beta, gamma, delta.
                    beta.d();
                    gamma.d();
                    delta.d();
                    return;
                case global::Domains.ModeSelection.Mode:
                    alpha.d();
                    return;
            }
        }

        protected override void OnEnabled()
        {
            base.OnEnabled();
            // Registration happens only while no state reports c() as true, checked after the base
            // handler.
            if (!IsAnyAttached())
            {
                ((global::ItemTable)bqv).B(new global::Domains.ModeChangeHandler(OnModeChanged));
            }
        }

        protected override void OnDisabled()
        {
            base.OnDisabled();
            // Uses the same test as OnEnabled but unregisters through b().
            if (!IsAnyAttached())
            {
                ((global::ItemTable)bqv).b(new global::Domains.ModeChangeHandler(OnModeChanged));
            }
        }

        private bool IsAnyAttached()
        {
            // Checks alpha, beta, gamma and delta in that order and stops at the first true
            // result.
            return alpha.c() || beta.c() || gamma.c() || delta.c();
        }

        protected abstract class MultiModeStateBase : global::SubDomains.ModeBinder.ModeBinderState
        {
            protected MultiModeStateBase(MultiModeController owner)
                : base(owner)
            {
            }

            protected global::ItemTable GetContext()
            {
                // Throws InvalidCastException if the base's B() result is not an ItemTable.
                return (global::ItemTable)base.B();
            }
        }

        protected class AlphaState : MultiModeStateBase
        {
            public AlphaState(MultiModeController owner)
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
                // All four states report ready without checking the table.
                return true;
            }

            public override object GetValue()
            {
                return GetContext().k();
            }
        }

        /// <summary>
        /// Read-only, unlike Gamma and Delta: there is no SetValue override.
        /// </summary>
        protected class BetaState : MultiModeStateBase
        {
            public BetaState(MultiModeController owner)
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
                return GetContext().A();
            }
        }

        protected partial class GammaState : MultiModeStateBase
        {
            public GammaState(MultiModeController owner)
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
                // ReadValue is static and takes the table as a parameter, so derived code can
                // perform the same read without a state instance.
                return ReadValue(GetContext());
            }

            public override void SetValue(object value)
            {
                // The table is fetched again through GetContext on each call rather than being
                // stored.
                WriteValue(GetContext(), value);
            }

            protected static object ReadValue(global::ItemTable table)
            {
                // Gamma and Delta both read from the table's A() result: Gamma calls A() on it and
                // Delta calls a().
                return table.A().A();
            }
        }

        protected partial class DeltaState : MultiModeStateBase
        {
            public DeltaState(MultiModeController owner)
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
                return ReadRawValue(GetContext());
            }

            public override void SetValue(object value)
            {
                WriteRawValue(GetContext(), value);
            }

            protected static object ReadRawValue(global::ItemTable table)
            {
                return table.A().a();
            }
        }
    }
}
