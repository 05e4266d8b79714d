/*
 * Two ways of combining observables, built from closures that share F# reference cells. Connect
 * and Disconnect keep a subscriber count in one cell and the single source subscription in
 * another, so one subscription to the source serves every subscriber. The switch classes share a
 * cell for the current inner subscription and a done flag. The outer observer hands each new inner
 * stream to SwitchOuterHandler, which drops the old one and subscribes the new one; the inner
 * observer forwards values, and it completes the target only once the outer stream is done.
 */
using System;
using Microsoft.FSharp.Core;

namespace XmlParsing
{
    public static partial class ObservableModule
    {
        /// <summary>
        /// Subscribes the shared stream to its source when the first subscriber comes.
        /// </summary>
        internal static void Connect<T>(IObservable<T> source, FSharpRef<FSharpOption<IDisposable>> inner, FSharpRef<int> count, FSharpFunc<T, Unit> onNext, Unit unit)
        {
            // The count goes up before the test, so only the first subscriber sees 1. For example,
            // three calls give 1, 2 and 3, and only the first call subscribes.
            count.contents = count.contents + 1;
            if (count.contents == 1)
            {
                // Later subscribers only raise the count and share this one subscription.
                inner.contents = FSharpOption<IDisposable>.Some(source.Subscribe(new ForwardObserver<T>(onNext)));
            }
        }

        /// <summary>
        /// Drops the subscription to the source when the last subscriber leaves.
        /// </summary>
        internal static void Disconnect(FSharpRef<FSharpOption<IDisposable>> inner, FSharpRef<int> count, Unit unit)
        {
            // For example, after three Connect calls, the third Disconnect brings the count to 0
            // and disposes the subscription.
            count.contents = count.contents - 1;
            if (count.contents == 0 && inner.contents != null)
            {
                // The cell is cleared before Dispose, so it already holds None even if Dispose
                // throws.
                IDisposable subscription = inner.contents.Value;
                inner.contents = null;
                subscription.Dispose();
            }
        }

        /// <summary>
        /// Only values are passed on; errors and completion from the source are dropped.
        /// </summary>
        internal sealed class ForwardObserver<T> : IObserver<T>
        {
            public FSharpFunc<T, Unit> OnNextValue;

            internal ForwardObserver(FSharpFunc<T, Unit> onNext)
            {
                OnNextValue = onNext;
            }

            void IObserver<T>.OnNext(T value)
            {
                OnNextValue.Invoke(value);
            }

            void IObserver<T>.OnError(Exception error)
            {
            }

            void IObserver<T>.OnCompleted()
            {
            }
        }

        internal sealed partial class SwitchObservable<T>
        {
            internal SwitchObservable(IObservable<IObservable<T>> sources)
            {
                Sources = sources;
            }
        }

        internal sealed partial class SwitchOuterHandler<T>
        {
            /// <summary>
            /// Drops the current inner stream; with Some, the new stream becomes the inner one
            /// unless the outer stream is done.
            /// </summary>
            public override Unit Invoke(FSharpOption<IObservable<T>> next)
            {
                // The cell is taken and cleared before disposing, so only one inner subscription
                // is ever held.
                FSharpOption<IDisposable> current = InnerSubscription.contents;
                InnerSubscription.contents = null;
                if (current != null)
                {
                    current.Value.Dispose();
                }
                // None only drops the current stream; Some is ignored once the outer stream has
                // finished or failed.
                if (next != null && !OuterDone.contents)
                {
                    InnerSubscription.contents = FSharpOption<IDisposable>.Some(next.Value.Subscribe(Observer));
                }
                return null;
            }
        }

        internal sealed partial class SwitchInnerObserver<T>
        {
            internal SwitchInnerObserver(IObserver<T> target, FSharpRef<bool> done, FSharpFunc<FSharpOption<IObservable<T>>, Unit> cleanup)
            {
                Target = target;
                Done = done;
                Cleanup = cleanup;
            }

            void IObserver<T>.OnNext(T value)
            {
                Target.OnNext(value);
            }

            void IObserver<T>.OnError(Exception error)
            {
                // The inner subscription is dropped first, and then the error goes to the target.
                Cleanup.Invoke(null);
                Target.OnError(error);
            }

            /// <summary>
            /// An inner stream that ends completes the whole only after the outer stream has.
            /// </summary>
            void IObserver<T>.OnCompleted()
            {
                if (Done.contents)
                {
                    Target.OnCompleted();
                }
            }
        }

        internal sealed partial class SwitchOuterObserver<T>
        {
            internal SwitchOuterObserver(IObserver<T> target, FSharpRef<bool> done, FSharpFunc<FSharpOption<IObservable<T>>, Unit> cleanup)
            {
                Target = target;
                Done = done;
                Cleanup = cleanup;
            }

            void IObserver<IObservable<T>>.OnNext(IObservable<T> value)
            {
                // Each new inner stream replaces the previous one, so only values from the latest
                // stream reach the target.
                Cleanup.Invoke(FSharpOption<IObservable<T>>.Some(value));
            }

            void IObserver<IObservable<T>>.OnError(Exception error)
            {
                // The flag is set before cleanup, so no later inner stream is subscribed after the
                // error.
                Done.contents = true;
                Cleanup.Invoke(null);
                Target.OnError(error);
            }

            void IObserver<IObservable<T>>.OnCompleted()
            {
                // The target completes right away; setting the flag stops any later inner stream
                // from being subscribed.
                Done.contents = true;
                Target.OnCompleted();
            }
        }

        internal sealed partial class SwitchSubscription<T>
        {
            internal SwitchSubscription(FSharpFunc<FSharpOption<IObservable<T>>, Unit> closeInner, IDisposable outerSubscription)
            {
                CloseInner = closeInner;
                OuterSubscription = outerSubscription;
            }
        }

        internal sealed partial class ShareObservable<T>
        {
            internal ShareObservable(IObservable<T> source, Microsoft.FSharp.Control.FSharpEvent<T> publisher, FSharpRef<FSharpOption<IDisposable>> currentInner, FSharpRef<int> subscriberCount, FSharpFunc<T, Unit> onNext)
            {
                Source = source;
                Publisher = publisher;
                CurrentInner = currentInner;
                SubscriberCount = subscriberCount;
                OnNext = onNext;
            }
        }

        internal sealed partial class ShareSubscription
        {
            internal ShareSubscription(FSharpRef<FSharpOption<IDisposable>> inner, FSharpRef<int> count, IDisposable subscription)
            {
                Inner = inner;
                Count = count;
                Subscription = subscription;
            }
        }
    }
}
