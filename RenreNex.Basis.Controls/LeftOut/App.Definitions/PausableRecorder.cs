/*
 * Wraps an inner recorder and forwards entries to it while pauseCount is zero, so pauses nest as a
 * counter rather than a flag. Each Write method builds a record and passes it to inner.WriteEntry
 * only when recording is not paused. The lifecycle and item overrides log an event through
 * WriteEntry when IsEnabled is true, which needs no pause and an enabled inner recorder.
 */
using System;
using App.Kinds;
using Listening;

namespace App.Definitions
{
    /// <summary>
    /// Passes entries to an inner recorder unless recording is paused.
    /// </summary>
    public partial class PausableRecorder : RecorderBase
    {
        public override AuxiliaryKind GetSink()
        {
            return inner.GetSink();
        }

        public override bool IsActive
        {
            // IsActive checks only the pause count; IsEnabled and IsReady also depend on the inner
            // recorder.
            get { return pauseCount == 0; }
        }

        public override bool IsEnabled
        {
            get { return pauseCount == 0 && inner.IsEnabled; }
        }

        public override bool IsReady
        {
            get { return pauseCount == 0 && inner.IsReady; }
        }

        public override void WriteEntry(SubdomainsLogger entry)
        {
            // While paused, the entry is disposed instead of forwarded, so every entry passed in
            // is either handed to inner or disposed here.
            if (pauseCount == 0)
            {
                inner.WriteEntry(entry);
                return;
            }
            ((IDisposable)entry).Dispose();
        }

        public override void WriteText(string text)
        {
            if (pauseCount == 0)
            {
                inner.WriteEntry(new TextRecord(text));
            }
        }

        public override void WriteFlaggedText(string text, bool flag)
        {
            if (pauseCount == 0)
            {
                inner.WriteEntry(new TextRecord(text, flag));
            }
        }

        public override void WriteEmpty()
        {
            if (pauseCount == 0)
            {
                inner.WriteEntry(new EmptyRecord());
            }
        }

        public override void WriteBool(bool value)
        {
            if (pauseCount == 0)
            {
                inner.WriteEntry(new EmptyRecord(value));
            }
        }

        /// <summary>
        /// Pauses the recording.
        /// </summary>
        public override void Pause()
        {
            // Pauses nest. Pause, Pause, Resume leaves pauseCount at 1, so recording is still
            // paused; a second Resume brings it to 0 and recording restarts.
            pauseCount++;
        }

        /// <summary>
        /// Resumes the recording.
        /// </summary>
        public override void Resume()
        {
            // The count has no lower bound. A Resume without a matching Pause takes it to -1, and
            // because every check here tests for exactly zero, that also counts as paused.
            pauseCount--;
        }

        protected override void OnStarted(EventArgs e)
        {
            base.OnStarted(e);
            // The start event is written after the base start handling, and the stopping event
            // before the base stopping handling. The two events pass the session and this recorder
            // in opposite argument order.
            if (this.IsEnabled)
            {
                this.WriteEntry(new ItemAddedEvent(GetSession(), this));
            }
        }

        protected override void OnStopping(EventArgs e)
        {
            if (this.IsEnabled)
            {
                this.WriteEntry(new ItemAddedEvent(this, GetSession()));
            }
            base.OnStopping(e);
        }

        protected override void OnItemAdded(SfmLinkDescriptor item)
        {
            base.OnItemAdded(item);
            // Added items are logged after the base call and removed items before it, with the
            // ItemChangeEvent arguments reversed between the two in the same way.
            if (this.IsEnabled)
            {
                this.WriteEntry(new ItemChangeEvent(this.GetItem(), this));
            }
        }

        protected override void OnItemRemoved(SfmLinkDescriptor item)
        {
            if (this.IsEnabled)
            {
                this.WriteEntry(new ItemChangeEvent(this, this.GetItem()));
            }
            base.OnItemRemoved(item);
        }
    }
}
