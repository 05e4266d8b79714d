/*
 * Function objects that turn a document's change events into unit-valued notifications for F#
 * observable pipelines. StateFromArgs ignores its event arguments and passes the document
 * currently held by its stored source through EventMerging.A. The selector classes take a
 * document, combine pairs of its added and removed events with ObservableModule.Merge, and map
 * each change to a call on A.Invoke. Each call carries a fresh read of RemovedEntries() or
 * Selection(). The pass-through classes call A.Invoke once with the document's current value and
 * return the same document unchanged.
 */
namespace Bindings
{
    using System;
    using System.Diagnostics;
    using Microsoft.FSharp.Control;
    using Microsoft.FSharp.Core;
    using StateSource = Interaction.ParentDescriptor;

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class EventMerging
    {
        /// <summary>
        /// Adapter from any EventArgs to a document: each Invoke calls Source.Document() again, so
        /// the result reflects the source at event time rather than at construction.
        /// </summary>
        [Serializable]
        internal sealed class StateFromArgs : FSharpFunc<EventArgs, global::Documents.Document>
        {
            /// <summary>
            /// Read on every Invoke, so assigning a different source here redirects all later
            /// calls.
            /// </summary>
            public StateSource Source;

            [DebuggerNonUserCode]
            internal StateFromArgs(StateSource source)
            {
                this.Source = source;
            }

            public override global::Documents.Document Invoke(EventArgs parms)
            {
                // The argument is never read, so any event, including EventArgs.Empty or null,
                // leads to the same lookup.
                return EventMerging.A(this.Source.Document());
            }
        }

        [Serializable]
        internal sealed partial class PassThroughState : FSharpFunc<global::Documents.Document, global::Documents.Document>
        {
            /// <summary>
            /// Side effect followed by identity: A.Invoke receives n's current RemovedEntries()
            /// value and n is returned as-is, so a map over documents keeps the same documents.
            /// </summary>
            public override global::Documents.Document Invoke(global::Documents.Document n)
            {
                this.A.Invoke(n.RemovedEntries());
                return n;
            }
        }

        [Serializable]
        internal sealed partial class StateSubscriber : FSharpFunc<global::Models.StateChange, Unit>
        {
            /// <summary>
            /// Set from the document passed to MergedEventsSelector; every notification re-reads
            /// RemovedEntries() from this same document.
            /// </summary>
            public global::Documents.Document State;

            public override Unit Invoke(global::Models.StateChange parms)
            {
                // The StateChange payload is discarded, so A.Invoke gets a fresh RemovedEntries()
                // read and cannot tell an addition from a removal.
                return this.A.Invoke(this.State.RemovedEntries());
            }
        }

        [Serializable]
        internal sealed partial class MergedEventsSelector : FSharpFunc<global::Documents.Document, IObservable<Unit>>
        {
            public override IObservable<Unit> Invoke(global::Documents.Document n)
            {
                IEvent<global::Models.ChangeDelegate, global::Models.StateChange> p = n.RemovedEntryAdded();
                IEvent<global::Models.ChangeDelegate, global::Models.StateChange> q = n.RemovedEntryRemoved();
                // Example: an added entry followed by a removed one produces two notifications,
                // each reading RemovedEntries() at the moment its event fires; each document gets
                // its own StateSubscriber bound to it.
                return ObservableModule.Map<global::Models.StateChange, Unit>(new StateSubscriber(this.A, n), ObservableModule.Merge<global::Models.StateChange>(p, q));
            }
        }

        [Serializable]
        internal sealed partial class ForwardAltState : FSharpFunc<global::Documents.Document, global::Documents.Document>
        {
            /// <summary>
            /// Same side-effect-then-identity pattern as PassThroughState, but forwarding
            /// cc.Selection() instead of removed entries.
            /// </summary>
            public override global::Documents.Document Invoke(global::Documents.Document cc)
            {
                this.A.Invoke(cc.Selection());
                return cc;
            }
        }

        [Serializable]
        internal sealed partial class AltStateSubscriber : FSharpFunc<global::Models.StateChange, Unit>
        {
            public global::Documents.Document State;

            public override Unit Invoke(global::Models.StateChange parms)
            {
                // The change payload is ignored here too; only the current Selection() of State is
                // forwarded.
                return this.A.Invoke(this.State.Selection());
            }
        }

        [Serializable]
        internal sealed partial class MergedAltEventsSelector : FSharpFunc<global::Documents.Document, IObservable<Unit>>
        {
            public override IObservable<Unit> Invoke(global::Documents.Document cc)
            {
                IEvent<global::Models.ChangeDelegate, global::Models.StateChange> p = cc.SelectionAdded();
                IEvent<global::Models.ChangeDelegate, global::Models.StateChange> q = cc.SelectionRemoved();
                // Selection added and removed events share one stream, so either kind triggers
                // exactly one call with the whole current selection.
                return ObservableModule.Map<global::Models.StateChange, Unit>(new AltStateSubscriber(this.A, cc), ObservableModule.Merge<global::Models.StateChange>(p, q));
            }
        }

        [Serializable]
        internal sealed partial class MergedAllEventsSelector : FSharpFunc<global::Documents.Document, IObservable<Unit>>
        {
            public override IObservable<Unit> Invoke(global::Documents.Document cc)
            {
                IEvent<global::Models.ChangeDelegate, global::Models.StateChange> p = cc.RemovedEntryAdded();
                IEvent<global::Models.ChangeDelegate, global::Models.StateChange> q = cc.RemovedEntryRemoved();
                IEvent<global::Models.ChangeDelegate, global::Models.StateChange> r = cc.SelectionAdded();
                IEvent<global::Models.ChangeDelegate, global::Models.StateChange> s = cc.SelectionRemoved();
                // Removed-entry and selection events are merged in two pairs and then merged
                // again, so any of the four events yields one notification; the grouping does not
                // change delivery order.
                IObservable<global::Models.StateChange> p2 = ObservableModule.Merge<global::Models.StateChange>(p, q);
                IObservable<global::Models.StateChange> q2 = ObservableModule.Merge<global::Models.StateChange>(r, s);
                // AllEventsSubscriber is built with the same A and document, tying every
                // notification from this stream to cc.
                return ObservableModule.Map<global::Models.StateChange, Unit>(new AllEventsSubscriber(this.A, cc), ObservableModule.Merge<global::Models.StateChange>(p2, q2));
            }
        }
    }
}
