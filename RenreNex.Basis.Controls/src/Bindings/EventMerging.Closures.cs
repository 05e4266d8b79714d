/*
 * Routes state changes to F# callbacks that take either an entry set or a whole document. Each
 * closure class keeps its target function in field A. The subscriber kinds also keep a document
 * captured when they are built, so a later call can hand that document on without looking it up.
 * AllEventsSubscriber is the only closure here that can be invoked: any StateChange it receives
 * reaches A only as its stored document.
 */
namespace Bindings
{
    using System;
    using Documents;
    using Microsoft.FSharp.Core;

    public static partial class EventMerging
    {
        /// <summary>
        /// Gets the document of an option; None throws.
        /// </summary>
        internal static Document A(FSharpOption<Document> document)
        {
            // The unwrap has no fallback, so callers must already know the option holds a
            // document.
            return OptionModule.GetValue(document);
        }

        internal sealed partial class PassThroughState
        {
            public FSharpFunc<EntrySet, Unit> A;

            internal PassThroughState(FSharpFunc<EntrySet, Unit> a)
            {
                this.A = a;
            }
        }

        internal sealed partial class StateSubscriber
        {
            public FSharpFunc<EntrySet, Unit> A;

            /// <summary>
            /// The document is captured once, here, so later calls work with this same object even
            /// if another document becomes current.
            /// </summary>
            internal StateSubscriber(FSharpFunc<EntrySet, Unit> a, Document state)
            {
                this.A = a;
                this.State = state;
            }
        }

        internal sealed partial class MergedEventsSelector
        {
            public FSharpFunc<EntrySet, Unit> A;

            internal MergedEventsSelector(FSharpFunc<EntrySet, Unit> a)
            {
                this.A = a;
            }
        }

        internal sealed partial class ForwardAltState
        {
            public FSharpFunc<EntrySet, Unit> A;

            internal ForwardAltState(FSharpFunc<EntrySet, Unit> a)
            {
                this.A = a;
            }
        }

        internal sealed partial class AltStateSubscriber
        {
            public FSharpFunc<EntrySet, Unit> A;

            /// <summary>
            /// Same pairing as StateSubscriber: callback and document are bound together for the
            /// alternate events.
            /// </summary>
            internal AltStateSubscriber(FSharpFunc<EntrySet, Unit> a, Document state)
            {
                this.A = a;
                this.State = state;
            }
        }

        internal sealed partial class MergedAltEventsSelector
        {
            public FSharpFunc<EntrySet, Unit> A;

            internal MergedAltEventsSelector(FSharpFunc<EntrySet, Unit> a)
            {
                this.A = a;
            }
        }

        internal sealed partial class MergedAllEventsSelector
        {
            public FSharpFunc<Document, Unit> A;

            internal MergedAllEventsSelector(FSharpFunc<Document, Unit> a)
            {
                this.A = a;
            }
        }

        /// <summary>
        /// Drops the change and passes the whole document on.
        /// </summary>
        [Serializable]
        internal sealed class AllEventsSubscriber : FSharpFunc<global::Models.StateChange, Unit>
        {
            public FSharpFunc<Document, Unit> A;
            /// <summary>
            /// Public and mutable, so Invoke passes whatever document it holds at the moment of the
            /// call.
            /// </summary>
            public Document State;

            internal AllEventsSubscriber(FSharpFunc<Document, Unit> a, Document state)
            {
                this.A = a;
                this.State = state;
            }

            /// <summary>
            /// The change itself is never read, so A learns only that something changed, not what.
            /// The Unit that A returns is passed straight back.
            /// </summary>
            public override Unit Invoke(global::Models.StateChange parms)
            {
                return this.A.Invoke(this.State);
            }
        }
    }
}
