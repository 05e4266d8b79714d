/*
 * Relays parameter-list changes to the owning style tracker's hooks. When recording applies, both
 * the list's own handling and the hook are wrapped in Suspend and BeginUpdate, so they run as one
 * update.
 */
using System;

using Collections;
using Diagrams.Styles;
using ShapeRendering;

namespace Diagrams.Parameters
{
    public partial class ParameterEditTracker : EditableStyle
    {
        private class ParameterEditHandler : ObservableParameterList
        {
            private readonly ParameterEditTracker owner;

            public ParameterEditHandler(ParameterEditTracker owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Since | binds tighter than &amp;&amp;, this reads (IsRecordingEnabled | recording)
            /// &amp;&amp; template set &amp;&amp; CanRecord: with recording off on the owner but
            /// the list recording, a template set and CanRecord true, it returns true; with no
            /// template it is false either way.
            /// </summary>
            private bool ShouldPostProcess(bool recording)
            {
                return owner.IsRecordingEnabled() | recording && owner.GetTemplate() != null && base.CanRecord();
            }

            protected override void OnAdded(IBindingSource source, int index)
            {
                if (ShouldPostProcess(base.IsRecording()))
                {
                    // The base handling runs inside the bracket here, and the bracket closes in
                    // reverse order; no transaction is opened.
                    owner.Suspend();
                    owner.BeginUpdate();
                    base.OnAdded(source, index);
                    owner.OnParameterAdded(source, index);
                    owner.EndUpdate();
                    owner.Resume();
                    return;
                }
                // Outside recording the same two calls run unbracketed, base first.
                base.OnAdded(source, index);
                owner.OnParameterAdded(source, index);
            }

            protected override void OnRemoved(IBindingSource source, int index)
            {
                if (ShouldPostProcess(base.IsRecording()))
                {
                    owner.Suspend();
                    owner.BeginUpdate();
                    base.OnRemoved(source, index);
                    owner.OnParameterRemoved(source, index);
                    owner.EndUpdate();
                    owner.Resume();
                    return;
                }
                base.OnRemoved(source, index);
                owner.OnParameterRemoved(source, index);
            }

            protected override void OnMoved(IBindingSource source, int oldIndex, int newIndex)
            {
                if (ShouldPostProcess(base.IsRecording()))
                {
                    owner.Suspend();
                    owner.BeginUpdate();
                    base.OnMoved(source, oldIndex, newIndex);
                    owner.OnParameterMoved(source, oldIndex, newIndex);
                    owner.EndUpdate();
                    owner.Resume();
                    return;
                }
                base.OnMoved(source, oldIndex, newIndex);
                owner.OnParameterMoved(source, oldIndex, newIndex);
            }

            /// <summary>
            /// Every list change also reaches OnParametersChanged after the base has handled it.
            /// </summary>
            protected override void OnChanged(EventArgs e)
            {
                base.OnChanged(e);
                owner.OnParametersChanged(e);
            }
        }
    }
}
