/*
 * Links a flow host to three hooks that read and drive its level, suspend state and resume state.
 * When started, it registers HandleFlowEvent as a change callback on the host, and each host event
 * is routed to the matching hook's Notify. Stop removes the callback again. The hooks share the
 * tracker's target, which they reach through TrackerHook.Tracker, cast to FlowHost.
 */
namespace Tracking;

using System;
using global::a;
using global::Batching;

/// <summary>
/// Tracks the value, suspend and resume events of a flow host.
/// </summary>
public partial class FlowTracker : ConnectorBase
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public FlowTracker(FlowHost host) : base(host)
    {
        // The hooks must exist before Start or Stop runs, because IsSuppressed calls into all
        // three.
        this.valueHook = new ValueHook(this);
        this.suspendHook = new SuspendHook(this);
        this.resumeHook = new ResumeHook(this);
    }

    public void Enter(FlowEvent flowEvent)
    {
    }

    public void Exit(FlowEvent flowEvent)
    {
    }

    /// <summary>
    /// Notify the hook that matches the event.
    /// </summary>
    private void HandleFlowEvent(FlowHost host, FlowEvent flowEvent)
    {
        // Each known event wakes exactly one hook; for example, Suspended notifies only
        // suspendHook, and any other event value is ignored.
        switch (flowEvent)
        {
            case FlowEvent.ValueChanged:
                this.valueHook.Notify();
                return;
            case FlowEvent.Suspended:
                this.suspendHook.Notify();
                return;
            case FlowEvent.Resumed:
                this.resumeHook.Notify();
                return;
            default:
                return;
        }
    }

    protected override void Start()
    {
        base.Start();
        // Registration is skipped while any hook reports suppression, and Stop applies the same
        // test before removing the callback.
        if (!this.IsSuppressed)
        {
            ((FlowHost)this.target).AddCallback(new ChangeCallback(this.HandleFlowEvent));
        }
    }

    protected override void Stop()
    {
        base.Stop();
        if (!this.IsSuppressed)
        {
            ((FlowHost)this.target).RemoveCallback(new ChangeCallback(this.HandleFlowEvent));
        }
    }

    private bool IsSuppressed
    {
        // True as soon as one hook is suppressed; the checks run value, suspend, resume and stop
        // at the first true.
        get { return this.valueHook.IsSuppressed() || this.suspendHook.IsSuppressed() || this.resumeHook.IsSuppressed(); }
    }

    /// <summary>
    /// A hook bound to the tracked flow host.
    /// </summary>
    protected abstract class TrackerHook : ConnectorBase.HookBase
    {
        protected TrackerHook(FlowTracker tracker) : base(tracker)
        {
        }

        /// <summary>
        /// Hides the base method so hooks get the target typed as FlowHost; the cast throws if the
        /// tracked object is not a FlowHost.
        /// </summary>
        protected new FlowHost Tracker()
        {
            return (FlowHost)base.Tracker();
        }
    }

    /// <summary>
    /// The hook for the flow value.
    /// </summary>
    protected class ValueHook : TrackerHook
    {
        public ValueHook(FlowTracker tracker) : base(tracker)
        {
        }

        public override void Subscribe(EventHandler handler)
        {
        }

        public override void Unsubscribe(EventHandler handler)
        {
        }

        public override bool IsReady
        {
            get { return true; }
        }

        public override object GetValue()
        {
            return this.Tracker().Level();
        }

        public override void SetValue(object value)
        {
            // The value must be a boxed int: a boxed 5 sets level 5, while a boxed 5L or 5.0
            // throws InvalidCastException.
            this.Tracker().SetLevel((int)value);
        }
    }

    /// <summary>
    /// The hook for suspending the flow.
    /// </summary>
    protected class SuspendHook : TrackerHook
    {
        public SuspendHook(FlowTracker tracker) : base(tracker)
        {
        }

        public override void Subscribe(EventHandler handler)
        {
        }

        public override void Unsubscribe(EventHandler handler)
        {
        }

        public override bool IsReady
        {
            get { return true; }
        }

        public override object Suspend()
        {
            // Hands the host's suspend state back to the caller as an untyped object.
            return this.Tracker().SuspendState();
        }
    }

    /// <summary>
    /// The hook for resuming the flow.
    /// </summary>
    protected class ResumeHook : TrackerHook
    {
        public ResumeHook(FlowTracker tracker) : base(tracker)
        {
        }

        public override void Subscribe(EventHandler handler)
        {
        }

        public override void Unsubscribe(EventHandler handler)
        {
        }

        public override bool IsReady
        {
            get { return true; }
        }

        public override object Resume()
        {
            return this.Tracker().ResumeState();
        }
    }
}
