namespace Batching;

using System;
using RenreNex.SFM.FlowDescriptors;

/// <summary>
/// A recorder that passes records on to an inner recorder unless recording is suspended.
/// </summary>
public partial class SuspendableRecorder : global::a.RecordableBase
{
    /// <summary>
    /// The inner recorder's snapshot.
    /// </summary>
    public override RateDescriptor Snapshot
    {
        get { return this.inner.Snapshot; }
    }

    /// <summary>
    /// Tells whether recording is not suspended.
    /// </summary>
    public override bool IsRecording
    {
        // Suspend calls nest: recording resumes only after every Suspend has been matched by a
        // Resume.
        get { return this.suspendCount == 0; }
    }

    /// <summary>
    /// Tells whether undo is possible.
    /// </summary>
    public override bool CanUndo
    {
        // While suspended, undo and redo are both reported unavailable, whatever the inner
        // recorder holds.
        get { return this.suspendCount == 0 && this.inner.CanUndo; }
    }

    /// <summary>
    /// Tells whether redo is possible.
    /// </summary>
    public override bool CanRedo
    {
        get { return this.suspendCount == 0 && this.inner.CanRedo; }
    }

    /// <summary>
    /// Add a record, or dispose it while recording is suspended.
    /// </summary>
    public override void AddRecord(PolarityDescriptor record)
    {
        // A record refused while suspended is disposed here, so the caller must not use it
        // afterwards.
        if (this.suspendCount == 0)
        {
            this.inner.AddRecord(record);
            return;
        }

        ((IDisposable)record).Dispose();
    }

    /// <summary>
    /// Add a text record.
    /// </summary>
    public override void AddText(string text)
    {
        // Text and empty records are created only when recording, so nothing is allocated for them
        // while suspended.
        if (this.suspendCount == 0)
        {
            this.inner.AddRecord(new global::f.TextRecord(text));
        }
    }

    /// <summary>
    /// Add a text record.
    /// </summary>
    public override void AddText(string text, bool flag)
    {
        if (this.suspendCount == 0)
        {
            this.inner.AddRecord(new global::f.TextRecord(text, flag));
        }
    }

    /// <summary>
    /// Add an empty record.
    /// </summary>
    public override void AddEmpty()
    {
        if (this.suspendCount == 0)
        {
            this.inner.AddRecord(new global::f.EmptyRecord());
        }
    }

    /// <summary>
    /// Add an empty record.
    /// </summary>
    public override void AddEmpty(bool flag)
    {
        if (this.suspendCount == 0)
        {
            this.inner.AddRecord(new global::f.EmptyRecord(flag));
        }
    }

    /// <summary>
    /// Suspend recording.
    /// </summary>
    public override void Suspend()
    {
        this.suspendCount++;
    }

    /// <summary>
    /// Resume recording.
    /// </summary>
    public override void Resume()
    {
        // The count is not checked, so an unmatched Resume takes it below zero and recording stays
        // off.
        this.suspendCount--;
    }

    protected override void OnRecorded(EventArgs e)
    {
        // The base handler runs before the linked record is added, so the record comes after the
        // event it records.
        base.OnRecorded(e);
        if (this.CanUndo)
        {
            this.AddRecord(new global::a.LinkedEvent(Counterpart(), this));
        }
    }

    protected override void OnReverted(EventArgs e)
    {
        // On revert the record is added first and the base handler runs last, the mirror of the
        // recorded case.
        if (this.CanUndo)
        {
            this.AddRecord(new global::a.LinkedEvent(this, Counterpart()));
        }
        base.OnReverted(e);
    }

    protected override void OnElementApplied(ElementRef element)
    {
        base.OnElementApplied(element);
        if (this.CanUndo)
        {
            this.AddRecord(new global::a.RecordEntry(this.Element(), this));
        }
    }

    protected override void OnElementReverted(ElementRef element)
    {
        // The entry is added before the base handler runs, with its arguments swapped relative to
        // the applied case.
        if (this.CanUndo)
        {
            this.AddRecord(new global::a.RecordEntry(this, this.Element()));
        }
        base.OnElementReverted(element);
    }
}
