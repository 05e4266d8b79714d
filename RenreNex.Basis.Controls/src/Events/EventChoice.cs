/*
 * Turns two or three observable sources into one F# async that completes with the value of
 * whichever source fires first, tagged by its position as a choice case. Each await call
 * subscribes to every source and routes their values through one shared Once. Once disposes all
 * the subscriptions before it hands that first value to the success continuation, and it drops any
 * later values.
 */
using System;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Events
{
  /// <summary>
  /// Waits for the first of several events and gives it as a choice; every source is let go as
  /// soon as one of them fires.
  /// </summary>
  public static class EventChoice
  {
    public static FSharpAsync<FSharpChoice<T1, T2>> Await<T1, T2>(IObservable<T1> first, IObservable<T2> second)
    {
      // FromContinuations passes the success, error and cancel continuations as a tuple; only
      // Item1, the success one, is used here, and the null that is returned is the F# unit value.
      return FSharpAsync.FromContinuations<FSharpChoice<T1, T2>>(FSharpFunc<Tuple<FSharpFunc<FSharpChoice<T1, T2>, Unit>, FSharpFunc<Exception, Unit>, FSharpFunc<OperationCanceledException, Unit>>, Unit>.FromConverter(k =>
        {
          var once = new Once();
          // If a source fires while Subscribe is still running, Fire runs before Add, so Add sees
          // the flag already set and disposes that subscription at once.
          once.Add(first.Subscribe(new Observer<T1>(v => once.Fire(() => k.Item1.Invoke(FSharpChoice<T1, T2>.NewChoice1Of2(v))))));
          once.Add(second.Subscribe(new Observer<T2>(v => once.Fire(() => k.Item1.Invoke(FSharpChoice<T1, T2>.NewChoice2Of2(v))))));
          return null;
        }));
    }

    public static FSharpAsync<FSharpChoice<T1, T2, T3>> Await<T1, T2, T3>(IObservable<T1> first, IObservable<T2> second, IObservable<T3> third)
    {
      return FSharpAsync.FromContinuations<FSharpChoice<T1, T2, T3>>(FSharpFunc<Tuple<FSharpFunc<FSharpChoice<T1, T2, T3>, Unit>, FSharpFunc<Exception, Unit>, FSharpFunc<OperationCanceledException, Unit>>, Unit>.FromConverter(k =>
        {
          var once = new Once();
          once.Add(first.Subscribe(new Observer<T1>(v => once.Fire(() => k.Item1.Invoke(FSharpChoice<T1, T2, T3>.NewChoice1Of3(v))))));
          once.Add(second.Subscribe(new Observer<T2>(v => once.Fire(() => k.Item1.Invoke(FSharpChoice<T1, T2, T3>.NewChoice2Of3(v))))));
          once.Add(third.Subscribe(new Observer<T3>(v => once.Fire(() => k.Item1.Invoke(FSharpChoice<T1, T2, T3>.NewChoice3Of3(v))))));
          return null;
        }));
    }

    /// <summary>
    /// Lets the first firing through, after every subscription has been disposed.
    /// </summary>
    private sealed class Once
    {
      private readonly System.Collections.Generic.List<IDisposable> subscriptions = new System.Collections.Generic.List<IDisposable>();
      private bool fired;

      internal void Add(IDisposable subscription)
      {
        if (this.fired)
          {
            subscription.Dispose();
          }
        else
          {
            this.subscriptions.Add(subscription);
          }
      }

      /// <summary>
      /// The flag is set before the subscriptions are disposed, so a value that arrives during
      /// disposal returns early; the continuation runs last, after the list is cleared.
      /// </summary>
      internal void Fire(Action continuation)
      {
        if (this.fired)
          {
            return;
          }

        this.fired = true;
        foreach (IDisposable subscription in this.subscriptions)
          {
            subscription.Dispose();
          }

        this.subscriptions.Clear();
        continuation();
      }
    }

    private sealed class Observer<T> : IObserver<T>
    {
      private readonly Action<T> onNext;

      internal Observer(Action<T> onNext)
      {
        this.onNext = onNext;
      }

      public void OnNext(T value)
      {
        this.onNext(value);
      }

      /// <summary>
      /// Errors and completion of a source are not passed on, so the await keeps waiting for the
      /// other sources.
      /// </summary>
      public void OnError(Exception error)
      {
      }

      public void OnCompleted()
      {
      }
    }
  }
}
