/*
 * Builds IObservable values from small sealed classes. Never yields a source that ignores its
 * observer, Switch wires an outer stream of streams to one observer, and Share fans one upstream
 * source out to many observers through a single FSharpEvent. Mutable state lives in FSharpRef
 * cells, made once per Switch subscription or once per Share call, and every observer, handler and
 * subscription object built from that call holds the same cells. Disposing a returned subscription
 * first hands the shared state to its cleanup step (the handler or Disconnect) and only then
 * disposes the underlying subscription.
 */
using System;

using App.Contracts;

namespace XmlParsing
{
    public static partial class ObservableModule
    {
        public static IObservable<T> Never<T>() =>
            new NeverObservable<T>();

        /// <summary>
        /// Wraps sources without subscribing; each later Subscribe on the result builds its own set
        /// of state cells.
        /// </summary>
        public static IObservable<T> Switch<T>(IObservable<IObservable<T>> sources) =>
            new SwitchObservable<T>(sources);

        /// <summary>
        /// The four objects created here are shared by every subscriber of the returned observable:
        /// one publisher, one cell for the upstream subscription, one counter and one trigger that
        /// pushes values into the publisher. Two calls to Share give two independent sets.
        /// </summary>
        public static IObservable<T> Share<T>(IObservable<T> source)
        {
            var publisher = new Microsoft.FSharp.Control.FSharpEvent<T>();
            // Starts as null, which is how FSharpOption represents None, so no upstream
            // subscription is recorded before the first Subscribe.
            var currentInner = new Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<IDisposable>>(null);
            // Starts at 0 and reaches Connect and Disconnect through this one ref cell, so all
            // subscribers update the same count.
            var subscriberCount = new Microsoft.FSharp.Core.FSharpRef<int>(0);
            var onNext = new EventTrigger<T>(publisher);

            return new ShareObservable<T>(source, publisher, currentInner, subscriberCount, onNext);
        }

        [Serializable]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
        internal sealed class NeverObservable<T> : IObservable<T>
        {
            /// <summary>
            /// Returns a new NoOpDisposable and keeps no reference to the observer, so nothing here
            /// ever calls OnNext, OnError or OnCompleted.
            /// </summary>
            IDisposable IObservable<T>.Subscribe(IObserver<T> observer) =>
                new NoOpDisposable();
        }

        [Serializable]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
        internal sealed class NoOpDisposable : IDisposable
        {
            void IDisposable.Dispose()
            {
            }
        }

        [Serializable]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
        internal sealed partial class SwitchObservable<T> : IObservable<T>
        {
            public IObservable<IObservable<T>> Sources;

            IDisposable IObservable<T>.Subscribe(IObserver<T> observer)
            {
                // One flag per subscription, shared by the handler and both observers so they all
                // see the same done state.
                var done = new Microsoft.FSharp.Core.FSharpRef<bool>(false);
                // Holds the current inner subscription as an option; it is null (None) until one
                // is stored.
                var innerSubscription = new Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<IDisposable>>(null);
                Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<IObservable<T>>, Microsoft.FSharp.Core.Unit> cleanup;
                IObserver<T> innerObserver = default;
                // The handler and the inner observer each need a reference to the other, so the
                // handler is built first with a null observer.
                cleanup = new SwitchOuterHandler<T>(done, innerSubscription, innerObserver);

                innerObserver = new SwitchInnerObserver<T>(observer, done, cleanup);

                var outerHandler = (SwitchOuterHandler<T>)cleanup;
                // Closes the cycle; without this assignment the handler would keep the null
                // observer given to its constructor.
                outerHandler.Observer = innerObserver;

                var outerObserver = new SwitchOuterObserver<T>(observer, done, cleanup);
                // The outer source is subscribed last, after every cell and observer exists, so
                // anything it delivers during this call finds them already wired.
                var outerSubscription = Sources.Subscribe(outerObserver);
                return new SwitchSubscription<T>(cleanup, outerSubscription);
            }
        }

        [Serializable]
        internal sealed partial class SwitchOuterHandler<T> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<IObservable<T>>, Microsoft.FSharp.Core.Unit>
        {
            public Microsoft.FSharp.Core.FSharpRef<bool> OuterDone;
            public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<IDisposable>> InnerSubscription;
            /// <summary>
            /// Null right after construction; SwitchObservable.Subscribe replaces it with the inner
            /// observer.
            /// </summary>
            public IObserver<T> Observer;

            [System.Diagnostics.DebuggerNonUserCode]
            internal SwitchOuterHandler(Microsoft.FSharp.Core.FSharpRef<bool> outerDone, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<IDisposable>> innerSubscription, IObserver<T> observer)
            {
                OuterDone = outerDone;
                InnerSubscription = innerSubscription;
                Observer = observer;
            }
        }

        [Serializable]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
        internal sealed partial class SwitchSubscription<T> : IDisposable
        {
            /// <summary>
            /// The same SwitchOuterHandler instance built in Subscribe, held through its function
            /// type.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<IObservable<T>>, Microsoft.FSharp.Core.Unit> CloseInner;
            public IDisposable OuterSubscription;

            void IDisposable.Dispose()
            {
                // Passes None (null in FSharpOption's representation) to the handler before the
                // outer subscription is disposed.
                CloseInner.Invoke(null);
                OuterSubscription.Dispose();
            }
        }

        /// <summary>
        /// Adapts FSharpEvent.Trigger to an F# function so the publisher can be handed to Connect
        /// as the per-value callback.
        /// </summary>
        [Serializable]
        internal sealed class EventTrigger<T> : Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>
        {
            public Microsoft.FSharp.Control.FSharpEvent<T> Event;

            [System.Diagnostics.DebuggerNonUserCode]
            internal EventTrigger(Microsoft.FSharp.Control.FSharpEvent<T> ev)
            {
                Event = ev;
            }

            public override Microsoft.FSharp.Core.Unit Invoke(T value)
            {
                Event.Trigger(value);
                // null is the runtime value of F# unit.
                return null;
            }
        }

        [Serializable]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
        internal sealed partial class ShareObservable<T> : IObservable<T>
        {
            public IObservable<T> Source;
            public Microsoft.FSharp.Control.FSharpEvent<T> Publisher;
            public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<IDisposable>> CurrentInner;
            public Microsoft.FSharp.Core.FSharpRef<int> SubscriberCount;
            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit> OnNext;

            IDisposable IObservable<T>.Subscribe(IObserver<T> observer)
            {
                // The observer is attached to the publisher before Connect runs, so any value
                // triggered through OnNext while Connect executes already reaches it.
                IDisposable subscription = Publisher.Publish.Subscribe(observer);
                // Runs on every Subscribe, not only the first, with the shared cells and counter.
                Connect<T>(Source, CurrentInner, SubscriberCount, OnNext, null);
                return new ShareSubscription(CurrentInner, SubscriberCount, subscription);
            }
        }

        [Serializable]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
        internal sealed partial class ShareSubscription : IDisposable
        {
            public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<IDisposable>> Inner;
            public Microsoft.FSharp.Core.FSharpRef<int> Count;
            public IDisposable Subscription;

            void IDisposable.Dispose()
            {
                // Disconnect receives the shared cells before this observer's own publisher
                // subscription is removed.
                Disconnect(Inner, Count, null);
                Subscription.Dispose();
            }
        }

        [Serializable]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
        internal sealed partial class SwitchInnerObserver<T> : IObserver<T>
        {
            /// <summary>
            /// Target is the observer passed to SwitchObservable.Subscribe; Done and Cleanup are
            /// the per-subscription flag and handler shared with SwitchOuterObserver.
            /// </summary>
            public IObserver<T> Target;
            public Microsoft.FSharp.Core.FSharpRef<bool> Done;
            public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<IObservable<T>>, Microsoft.FSharp.Core.Unit> Cleanup;
        }

        [Serializable]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
        internal sealed partial class SwitchOuterObserver<T> : IObserver<IObservable<T>>
        {
            /// <summary>
            /// Receives the inner streams from Sources; Target, Done and Cleanup are the same
            /// objects given to the matching SwitchInnerObserver.
            /// </summary>
            public IObserver<T> Target;
            public Microsoft.FSharp.Core.FSharpRef<bool> Done;
            public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<IObservable<T>>, Microsoft.FSharp.Core.Unit> Cleanup;
        }
    }
}
