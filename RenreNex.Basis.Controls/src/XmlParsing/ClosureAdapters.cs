/*
 * Wraps F# function values and captured state so that F# code can be driven from .NET events, and
 * .NET event registration can be driven from F# code. Curried string adapters peel one double
 * argument per call and wrap the remaining function in the next smaller adapter until a string
 * comes back. The three sequence classes store an ObservableList, comparer and bounds, and follow
 * the GeneratedSequenceBase state protocol: 0 is fresh, 3 is finished, and any other value means
 * an int enumerator may be open. The handler classes capture a Matcher, TrackedCollection or
 * ObservableList and react to Cursor and notifier events by flushing, locking or removing items.
 * The Action and Converter pairs turn an F# two-argument handler into an EventHandler and attach
 * it to, or detach it from, one of three Cursor events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using App.Contracts;
using App.Bases;
using Cursor = ConnectorDragging.Cursor;
using Context = ConnectorDragging.Context;

namespace XmlParsing {
internal static partial class ClosureAdapters
{
    /// <summary>
    /// One-argument endpoint of the CurriedStringFunc chain: it forwards the double to the wrapped
    /// function and returns that function's string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class DelegatingStringFunc : FSharpFunc<double, string>
    {
        /// <summary>
        /// Hidden from debugger variable windows, so a maintainer inspecting a chain must expand it
        /// through Invoke calls rather than the watch view.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, string> Function;
        [DebuggerNonUserCode()]
        internal DelegatingStringFunc(FSharpFunc<double, string> function)
        {
            this.Function = function;
        }

        /// <summary>
        /// Adds no logic, so any exception or null string from Function reaches the caller as is.
        /// </summary>
        public override string Invoke(double x)
        {
            return this.Function.Invoke(x);
        }
    }

    /// <summary>
    /// Takes a two-argument curried function and re-exposes it one argument at a time. Calling it
    /// with 1.0 and then 2.0 yields Inner(1.0)(2.0).
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFunc : FSharpFunc<double, FSharpFunc<double, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, FSharpFunc<double, string>> Inner;
        [DebuggerNonUserCode()]
        internal CurriedStringFunc(FSharpFunc<double, FSharpFunc<double, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Each call allocates a fresh DelegatingStringFunc, so partially applying the same first
        /// argument twice gives two distinct objects around equal inner functions.
        /// </summary>
        public override FSharpFunc<double, string> Invoke(double x)
        {
            // The first argument is applied immediately, so any work Inner does for x runs now and
            // not when the second argument arrives.
            FSharpFunc<double, string> next = this.Inner.Invoke(x);
            return new ClosureAdapters.DelegatingStringFunc(next);
        }
    }

    /// <summary>
    /// Final stage of CurriedForwardingStringFunc. Its behaviour is the same as
    /// DelegatingStringFunc; only the type identity differs.
    /// </summary>
    [Serializable]
    internal sealed class ForwardingStringFunc : FSharpFunc<double, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, string> Inner;
        [DebuggerNonUserCode()]
        internal ForwardingStringFunc(FSharpFunc<double, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(double x)
        {
            return this.Inner.Invoke(x);
        }
    }

    /// <summary>
    /// Same shape as CurriedStringFunc, but it ends in ForwardingStringFunc. Code that checks for a
    /// concrete adapter type will see a different class here.
    /// </summary>
    [Serializable]
    internal sealed class CurriedForwardingStringFunc : FSharpFunc<double, FSharpFunc<double, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, FSharpFunc<double, string>> Inner;
        [DebuggerNonUserCode()]
        internal CurriedForwardingStringFunc(FSharpFunc<double, FSharpFunc<double, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// After x is applied, the one-argument remainder is wrapped so that the second call still
        /// goes through an adapter.
        /// </summary>
        public override FSharpFunc<double, string> Invoke(double x)
        {
            FSharpFunc<double, string> next = this.Inner.Invoke(x);
            return new ClosureAdapters.ForwardingStringFunc(next);
        }
    }

    /// <summary>
    /// Innermost stage of the four-argument chain rooted at Curried4StringFunc. It passes the
    /// fourth double straight to Inner.
    /// </summary>
    [Serializable]
    internal sealed class WrappedStringFunc : FSharpFunc<double, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, string> Inner;
        [DebuggerNonUserCode()]
        internal WrappedStringFunc(FSharpFunc<double, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(double x)
        {
            return this.Inner.Invoke(x);
        }
    }

    /// <summary>
    /// Third stage of the Curried4StringFunc chain. It applies one argument and hands the rest to
    /// WrappedStringFunc.
    /// </summary>
    [Serializable]
    internal sealed class CurriedWrappedStringFunc : FSharpFunc<double, FSharpFunc<double, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, FSharpFunc<double, string>> Inner;
        [DebuggerNonUserCode()]
        internal CurriedWrappedStringFunc(FSharpFunc<double, FSharpFunc<double, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Example: if Inner is g, then Invoke(3.0) returns a WrappedStringFunc whose Invoke(4.0)
        /// evaluates g(3.0)(4.0).
        /// </summary>
        public override FSharpFunc<double, string> Invoke(double x)
        {
            FSharpFunc<double, string> next = this.Inner.Invoke(x);
            return new ClosureAdapters.WrappedStringFunc(next);
        }
    }

    /// <summary>
    /// Second stage of the four-argument chain. It turns a three-argument curried function into an
    /// adapter whose next step is CurriedWrappedStringFunc.
    /// </summary>
    [Serializable]
    internal sealed class Curried3StringFunc : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> Inner;
        [DebuggerNonUserCode()]
        internal Curried3StringFunc(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Argument order is kept: the double given here is the first one Inner sees, and later
        /// arguments follow in call order.
        /// </summary>
        public override FSharpFunc<double, FSharpFunc<double, string>> Invoke(double x)
        {
            FSharpFunc<double, FSharpFunc<double, string>> next = this.Inner.Invoke(x);
            return new ClosureAdapters.CurriedWrappedStringFunc(next);
        }
    }

    /// <summary>
    /// Entry point for a four-double curried function. Trace with f: Invoke(a) gives
    /// Curried3StringFunc(f a), then CurriedWrappedStringFunc(f a b), then WrappedStringFunc(f a b
    /// c), and the last Invoke(d) returns f a b c d.
    /// </summary>
    [Serializable]
    internal sealed class Curried4StringFunc : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> Inner;
        [DebuggerNonUserCode()]
        internal Curried4StringFunc(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Every step applies one argument and allocates one adapter, so a full four-argument call
        /// creates three adapter objects.
        /// </summary>
        public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> Invoke(double x)
        {
            FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> next = this.Inner.Invoke(x);
            return new ClosureAdapters.Curried3StringFunc(next);
        }
    }

    /// <summary>
    /// Innermost stage of the chain rooted at Curried4ForwardFunc. It forwards its double to Inner
    /// unchanged.
    /// </summary>
    [Serializable]
    internal sealed class PassThroughStringFunc : FSharpFunc<double, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, string> Inner;
        [DebuggerNonUserCode()]
        internal PassThroughStringFunc(FSharpFunc<double, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(double x)
        {
            return this.Inner.Invoke(x);
        }
    }

    /// <summary>
    /// Third stage of the Curried4ForwardFunc chain. It applies one double and wraps the remainder
    /// in PassThroughStringFunc.
    /// </summary>
    [Serializable]
    internal sealed class CurriedPassThroughStringFunc : FSharpFunc<double, FSharpFunc<double, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, FSharpFunc<double, string>> Inner;
        [DebuggerNonUserCode()]
        internal CurriedPassThroughStringFunc(FSharpFunc<double, FSharpFunc<double, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// The remainder returned by Inner is wrapped as is; a null remainder only fails later,
        /// when the wrapper is invoked.
        /// </summary>
        public override FSharpFunc<double, string> Invoke(double x)
        {
            FSharpFunc<double, string> next = this.Inner.Invoke(x);
            return new ClosureAdapters.PassThroughStringFunc(next);
        }
    }

    /// <summary>
    /// Second stage of the Curried4ForwardFunc chain. It mirrors Curried3StringFunc but leads into
    /// the PassThrough adapters.
    /// </summary>
    [Serializable]
    internal sealed class Curried3ForwardFunc : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> Inner;
        [DebuggerNonUserCode()]
        internal Curried3ForwardFunc(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Applying x here leaves two arguments outstanding, which CurriedPassThroughStringFunc
        /// collects one per call.
        /// </summary>
        public override FSharpFunc<double, FSharpFunc<double, string>> Invoke(double x)
        {
            FSharpFunc<double, FSharpFunc<double, string>> next = this.Inner.Invoke(x);
            return new ClosureAdapters.CurriedPassThroughStringFunc(next);
        }
    }

    /// <summary>
    /// Parallel entry point to Curried4StringFunc for four-double curried functions. It ends in
    /// PassThroughStringFunc rather than WrappedStringFunc, and the results are identical.
    /// </summary>
    [Serializable]
    internal sealed class Curried4ForwardFunc : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> Inner;
        [DebuggerNonUserCode()]
        internal Curried4ForwardFunc(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Trace: Invoke(a) then b, c, d visits Curried3ForwardFunc, CurriedPassThroughStringFunc
        /// and PassThroughStringFunc in that order before the string is produced.
        /// </summary>
        public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> Invoke(double x)
        {
            FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> next = this.Inner.Invoke(x);
            return new ClosureAdapters.Curried3ForwardFunc(next);
        }
    }

    /// <summary>
    /// Event handler bound to one ObservableList. When an item raises the event, it removes that
    /// item from the list.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ListItemRemover<T> where T : IChangeContext
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ObservableList<T> List;
        public ListItemRemover(ObservableList<T> list)
        {
            this.List = list;
        }

        /// <summary>
        /// Matches the EventHandler signature, so it can be attached directly to an item's event,
        /// with the item itself as sender.
        /// </summary>
        internal void HandleRemove(object sender, EventArgs e)
        {
            // The sender is unboxed to T, so a sender of another type throws instead of being
            // skipped. IndexOf uses the default equality for T and finds the first match.
            int index = this.List.Items.IndexOf(LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<T>(sender));
            // IndexOf gives -1 when the sender is no longer in Items, for example after an earlier
            // removal, so a repeated event changes nothing.
            if (index >= 0)
            {
                this.List.B(index);
                return;
            }
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed partial class FilteredSequence<T> : GeneratedSequenceBase<T> where T : IChangeContext
    {
        /// <summary>
        /// Source, Selector, Comparer, StartIndex and Position are the captured inputs;
        /// GetFreshEnumerator copies them into each new enumerator.
        /// </summary>
        public ObservableList<T> Source;
        public Box Selector;
        public ItemComparer Comparer;
        public int StartIndex;
        public int Position;
        /// <summary>
        /// Enumerator, State and Current belong to a single iteration and are reset in every fresh
        /// enumerator.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerator<int> Enumerator;
        /// <summary>
        /// 0 means not started and 3 means finished; Close and CheckClose treat every other value
        /// as possibly holding an open Enumerator.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int State;
        /// <summary>
        /// Value returned by LastGenerated. Close resets it to default(T) so the last item is not
        /// kept alive after iteration ends.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public T Current;
        /// <summary>
        /// Takes all eight fields positionally. GetFreshEnumerator passes null, 0 and default(T)
        /// for the per-iteration ones.
        /// </summary>
        public FilteredSequence(ObservableList<T> source, Box selector, ItemComparer comparer, int startIndex, int position, IEnumerator<int> enumerator, int state, T current)
        {
            this.Source = source;
            this.Selector = selector;
            this.Comparer = comparer;
            this.StartIndex = startIndex;
            this.Position = position;
            this.Enumerator = enumerator;
            this.State = state;
            this.Current = current;
        }

        /// <summary>
        /// Idempotent: once State is 3 the loop is skipped and nothing is disposed twice.
        /// </summary>
        public override void Close()
        {
            Exception error = null;
            // The loop stops after one pass even if Dispose throws, because State becomes 3 before
            // Dispose is called.
            while (this.State != 3)
            {
                try
                {
                    // In state 0 no int enumerator has been obtained yet, so disposal is skipped.
                    if (this.State != 0)
                    {
                        // State is set before Dispose so that a throwing Dispose cannot cause a
                        // second disposal attempt on the next loop check.
                        this.State = 3;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.Enumerator);
                    }
                    // Reached only when Dispose succeeds or was skipped; after a throw, Current
                    // keeps its last value.
                    this.State = 3;
                    this.Current = default(T);
                }
                catch (Exception ex)
                {
                    // A non-Exception throw arrives wrapped in RuntimeWrappedException; it is
                    // unwrapped so callers see the thrown object when it is an Exception.
                    error = (ex is RuntimeWrappedException) ? (Exception)((RuntimeWrappedException)ex).WrappedException : ex;
                }
            }
            // The error is rethrown only after State is 3, so the sequence is already marked
            // closed when the caller sees the failure.
            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// The base class can use this to decide whether Close has work to do: false for fresh (0)
        /// or finished (3), true otherwise.
        /// </summary>
        public override bool CheckClose
        {
            get
            {
                // Only 0 and 3 are named here; every other value falls to default and reports that
                // cleanup is needed.
                switch (this.State)
                {
                    case 0:
                    case 3:
                        return false;
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// Returns whatever was last stored in Current, which is default(T) before the first item
        /// and after Close.
        /// </summary>
        public override T LastGenerated
        {
            [DebuggerNonUserCode()]
            get
            {
                return this.Current;
            }
        }

        /// <summary>
        /// Gives each enumeration its own state, so two loops over the same sequence do not share
        /// Enumerator, State or Current.
        /// </summary>
        [DebuggerNonUserCode()]
        public override IEnumerator<T> GetFreshEnumerator()
        {
            ObservableList<T> source = this.Source;
            Box selector = this.Selector;
            ItemComparer comparer = this.Comparer;
            int startIndex = this.StartIndex;
            int position = this.Position;
            // Resetting these three fields lets a sequence that has been partly run, or closed,
            // still produce a complete new iteration.
            IEnumerator<int> enumerator = null;
            int state = 0;
            T current = default(T);
            // Captured inputs are copied by reference for Source, Selector and Comparer, so
            // changes to the list between enumerations are visible to later iterations.
            return new ClosureAdapters.FilteredSequence<T>(source, selector, comparer, startIndex, position, enumerator, state, current);
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed partial class MappedSequence<T> : GeneratedSequenceBase<T> where T : IChangeContext
    {
        /// <summary>
        /// Captured inputs copied into every fresh enumerator; the per-iteration fields below
        /// follow the same 0/3 protocol as FilteredSequence.
        /// </summary>
        public ObservableList<T> Source;
        /// <summary>
        /// Mapper has type Point and is carried unchanged into each new enumerator.
        /// </summary>
        public Point Mapper;
        public ItemComparer Comparer;
        public int StartIndex;
        public int Position;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerator<int> Enumerator;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int State;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public T Current;
        public MappedSequence(ObservableList<T> source, Point mapper, ItemComparer comparer, int startIndex, int position, IEnumerator<int> enumerator, int state, T current)
        {
            this.Source = source;
            this.Mapper = mapper;
            this.Comparer = comparer;
            this.StartIndex = startIndex;
            this.Position = position;
            this.Enumerator = enumerator;
            this.State = state;
            this.Current = current;
        }

        /// <summary>
        /// Same cleanup contract as FilteredSequence.Close: it sets state 3 before disposing,
        /// unwraps a RuntimeWrappedException and rethrows after the loop.
        /// </summary>
        public override void Close()
        {
            Exception error = null;
            while (this.State != 3)
            {
                try
                {
                    if (this.State != 0)
                    {
                        this.State = 3;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.Enumerator);
                    }
                    this.State = 3;
                    this.Current = default(T);
                }
                catch (Exception ex)
                {
                    error = (ex is RuntimeWrappedException) ? (Exception)((RuntimeWrappedException)ex).WrappedException : ex;
                }
            }
            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// True only while State is neither 0 nor 3, the window in which an int enumerator may need
        /// disposing.
        /// </summary>
        public override bool CheckClose
        {
            get
            {
                switch (this.State)
                {
                    case 0:
                    case 3:
                        return false;
                    default:
                        return true;
                }
            }
        }

        public override T LastGenerated
        {
            [DebuggerNonUserCode()]
            get
            {
                return this.Current;
            }
        }

        /// <summary>
        /// A new enumerator with the same Source, Mapper, Comparer, StartIndex and Position, and
        /// with State 0, a null Enumerator and Current set to default.
        /// </summary>
        [DebuggerNonUserCode()]
        public override IEnumerator<T> GetFreshEnumerator()
        {
            ObservableList<T> source = this.Source;
            Point mapper = this.Mapper;
            ItemComparer comparer = this.Comparer;
            int startIndex = this.StartIndex;
            int position = this.Position;
            IEnumerator<int> enumerator = null;
            int state = 0;
            T current = default(T);
            return new ClosureAdapters.MappedSequence<T>(source, mapper, comparer, startIndex, position, enumerator, state, current);
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed partial class RangeSequence<T> : GeneratedSequenceBase<T> where T : IChangeContext
    {
        /// <summary>
        /// Captured inputs of this sequence: two doubles, a comparer and two int bounds, all copied
        /// into each fresh enumerator.
        /// </summary>
        public ObservableList<T> Source;
        public double Offset;
        public double Step;
        public ItemComparer Comparer;
        /// <summary>
        /// Low and High are stored and copied as given; nothing in this class checks that Low is at
        /// most High.
        /// </summary>
        public int Low;
        public int High;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerator<int> Enumerator;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int State;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public T Current;
        public RangeSequence(ObservableList<T> source, double offset, double step, ItemComparer comparer, int low, int high, IEnumerator<int> enumerator, int state, T current)
        {
            this.Source = source;
            this.Offset = offset;
            this.Step = step;
            this.Comparer = comparer;
            this.Low = low;
            this.High = high;
            this.Enumerator = enumerator;
            this.State = state;
            this.Current = current;
        }

        /// <summary>
        /// Follows the same closing order as the other two sequences: state to 3, dispose if it was
        /// started, clear Current, rethrow any failure last.
        /// </summary>
        public override void Close()
        {
            Exception error = null;
            while (this.State != 3)
            {
                try
                {
                    if (this.State != 0)
                    {
                        this.State = 3;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.Enumerator);
                    }
                    this.State = 3;
                    this.Current = default(T);
                }
                catch (Exception ex)
                {
                    error = (ex is RuntimeWrappedException) ? (Exception)((RuntimeWrappedException)ex).WrappedException : ex;
                }
            }
            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Reports pending cleanup for every state other than 0 and 3.
        /// </summary>
        public override bool CheckClose
        {
            get
            {
                switch (this.State)
                {
                    case 0:
                    case 3:
                        return false;
                    default:
                        return true;
                }
            }
        }

        public override T LastGenerated
        {
            [DebuggerNonUserCode()]
            get
            {
                return this.Current;
            }
        }

        /// <summary>
        /// Offset, Step, Low and High are copied by value, so each enumerator starts from the
        /// bounds this instance was built with.
        /// </summary>
        [DebuggerNonUserCode()]
        public override IEnumerator<T> GetFreshEnumerator()
        {
            ObservableList<T> source = this.Source;
            double offset = this.Offset;
            double step = this.Step;
            ItemComparer comparer = this.Comparer;
            int low = this.Low;
            int high = this.High;
            IEnumerator<int> enumerator = null;
            int state = 0;
            T current = default(T);
            return new ClosureAdapters.RangeSequence<T>(source, offset, step, comparer, low, high, enumerator, state, current);
        }
    }

    /// <summary>
    /// Holds a TrackedCollection reference and nothing else; no behaviour is defined in this class.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ObservableHolder<T> where T : IChangeContext
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TrackedCollection<T> Source;
        public ObservableHolder(TrackedCollection<T> source)
        {
            this.Source = source;
        }
    }

    /// <summary>
    /// Reacts to change notifications by either incrementing a lock on the captured
    /// TrackedCollection or calling its hi method, depending on the notifier owner's tag.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class StateChangeHandler<T> where T : IChangeContext
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TrackedCollection<T> Source;
        public StateChangeHandler(TrackedCollection<T> source)
        {
            this.Source = source;
        }

        /// <summary>
        /// Usable as an EventHandler; the EventArgs are ignored and only the sender decides the
        /// action.
        /// </summary>
        internal void OnStateChanged(object sender, EventArgs e)
        {
            // The sender must be an IChangeNotifier or the unbox throws. The owner's Tag selects
            // the branch below.
            IChangeNotifier notifier = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<IChangeNotifier>(sender);
            // Owner() is called once per event, and its Tag is compared as an int.
            switch (notifier.Owner().Tag)
            {
                // Tag 3 increments the lock on Source.
                case 3:
                    this.Source.IncrementLock();
                    break;
                // Tag 4 calls hi on Source.
                case 4:
                    this.Source.hi();
                    break;
                // Every other tag is ignored, so new owner kinds do nothing until a case is added
                // here.
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Flushes the captured Matcher every time the event fires, whatever the sender or arguments.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ClearHandler<T> where T : IChangeContext
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Matcher<T> Owner;
        public ClearHandler(Matcher<T> owner)
        {
            this.Owner = owner;
        }

        /// <summary>
        /// Both parameters are unused; the handler exists only to connect an event to Flush.
        /// </summary>
        internal void OnRaised(object sender, EventArgs e)
        {
            this.Owner.Flush();
        }
    }

    /// <summary>
    /// On a Cursor event, keeps the Matcher's pending edge only while it still matches the cursor's
    /// area, and flushes it otherwise.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class FilterHandler<T> where T : IChangeContext
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Matcher<T> Owner;
        public FilterHandler(Matcher<T> owner)
        {
            this.Owner = owner;
        }

        /// <summary>
        /// Attach only to events raised by a Cursor, because the sender is cast directly below.
        /// </summary>
        internal void OnFilter(object sender, EventArgs e)
        {
            // The direct cast throws InvalidCastException for any sender that is not a Cursor.
            Cursor cursor = (Cursor)sender;
            // Both options are read once at the start. An F# None option is null, so the null
            // checks below are the None checks.
            FSharpOption<Cursor> currentCursor = this.Owner.pendingVertex;
            FSharpOption<Context> currentContext = this.Owner.pendingEdge;
            // Only the presence of a pending vertex matters here; its value is not read.
            if (currentCursor != null)
            {
                if (currentContext != null)
                {
                    // The 'as' cast gives null when the pending edge value does not implement
                    // IChangeContext, and that case leaves the Matcher untouched.
                    IChangeContext context = (object)currentContext.Value as IChangeContext;
                    if (context != null)
                    {
                        // The cursor's RectangleF area is turned into a Box and tested against the
                        // context. If it still matches, nothing is flushed.
                        if (context.Matches(Box.FromRectangleF(cursor.GetArea())))
                        {
                            return;
                        }
                        // The pending edge no longer matches the cursor area, so the Matcher's
                        // pending state is cleared.
                        this.Owner.Flush();
                        return;
                    }
                }
            }
            // Reached when either option is None; the event then has no effect.
            return;
        }
    }

    /// <summary>
    /// Recomputes the Matcher's match for a Cursor: it flushes first, then searches nodes under the
    /// cursor's area.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class RefreshHandler<T> where T : IChangeContext
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Matcher<T> Owner;
        public RefreshHandler(Matcher<T> owner)
        {
            this.Owner = owner;
        }

        /// <summary>
        /// The sender must be a Cursor; it supplies both the search area and the cursor passed to
        /// FindMatchingNode.
        /// </summary>
        internal void OnRefresh(object sender, EventArgs e)
        {
            // Flush runs before the query, so pending state from the previous position is cleared
            // even if the search finds nothing or throws.
            this.Owner.Flush();
            Cursor cursor = (Cursor)sender;
            // Queries the Matcher's inner store for the cursor area, ordered by
            // ItemComparer.Vertical, and hands the enumerator to FindMatchingNode. T is used as
            // the item type on both sides.
            NodeFinder.FindMatchingNode<T, T>(this.Owner, cursor, this.Owner.inner.Query(Box.FromRectangleF(cursor.GetArea()), ItemComparer.Vertical).GetEnumerator());
            return;
        }
    }

    /// <summary>
    /// A generic F# function value bound to a Matcher and a Cursor. Specializing it for an item
    /// type gives a function that runs FindMatchingNode over an enumerator of that type.
    /// </summary>
    [Serializable]
    internal sealed class RefreshClosure<T> : FSharpTypeFunc where T : IChangeContext
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Matcher<T> Owner;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Cursor Command;
        [DebuggerNonUserCode()]
        internal RefreshClosure(Matcher<T> owner, Cursor command)
        {
            this.Owner = owner;
            this.Command = command;
        }

        /// <summary>
        /// Each call creates a new RefreshInvoker for TItem, which carries this instance as well as
        /// copies of Owner and Command.
        /// </summary>
        [DebuggerNonUserCode()]
        public override object Specialize<TItem>()
        {
            return new RefreshInvoker<T, TItem>(this.Owner, this.Command, this);
        }
    }

    /// <summary>
    /// Concrete form of RefreshClosure for one item type. It takes an enumerator of TItem and
    /// returns unit.
    /// </summary>
    [Serializable]
    internal sealed class RefreshInvoker<T, TItem> : FSharpFunc<IEnumerator<TItem>, Unit>
        where T : IChangeContext
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Matcher<T> Owner;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Cursor Command;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RefreshClosure<T> Closure;
        [DebuggerNonUserCode()]
        internal RefreshInvoker(Matcher<T> owner, Cursor command, RefreshClosure<T> closure)
        {
            this.Owner = owner;
            this.Command = command;
            this.Closure = closure;
        }

        /// <summary>
        /// Owner and Command are read through the parent closure, not through this instance's own
        /// fields, so a change to the closure's fields affects existing invokers.
        /// </summary>
        public override Unit Invoke(IEnumerator<TItem> enumerator)
        {
            // The closure was passed in at Specialize time; a null here would throw on the next
            // line.
            RefreshClosure<T> closure = this.Closure;
            NodeFinder.FindMatchingNode<T, TItem>(closure.Owner, closure.Command, enumerator);
            // Unit has a single value, represented as null, so the null return is the normal unit
            // result.
            return null;
        }
    }

    /// <summary>
    /// As an F# function, subscribes a given EventHandler to the target Cursor's attached event.
    /// RemoveHandlerAction undoes it.
    /// </summary>
    [Serializable]
    internal sealed class AddHandlerAction : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public Cursor Target;
        [DebuggerNonUserCode()]
        internal AddHandlerAction(Cursor target)
        {
            this.Target = target;
        }

        /// <summary>
        /// Passes the delegate through unchanged; the Cursor method decides how duplicates are
        /// handled.
        /// </summary>
        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            this.Target.AddAttachedHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Counterpart of AddHandlerAction. It must receive the same delegate instance that was added,
    /// or the handler stays attached.
    /// </summary>
    [Serializable]
    internal sealed class RemoveHandlerAction : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public Cursor Target;
        [DebuggerNonUserCode()]
        internal RemoveHandlerAction(Cursor target)
        {
            this.Target = target;
        }

        /// <summary>
        /// Unsubscribing uses delegate equality, and delegates made by separate HandlerConverter
        /// calls are never equal because their target adapters differ.
        /// </summary>
        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            this.Target.RemoveAttachedHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Holds an F# curried handler so it can be exposed as an EventHandler method.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class HandlerAdapter
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
        public HandlerAdapter(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            this.Handler = handler;
        }

        /// <summary>
        /// Signature matches EventHandler of EventArgs, so a delegate can be bound to it directly.
        /// </summary>
        internal void Dispatch(object sender, EventArgs e)
        {
            // InvokeFast applies sender and e in one call rather than building an intermediate
            // partial application; the unit result is discarded.
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(this.Handler, sender, e);
        }
    }

    /// <summary>
    /// Stateless converter from a curried F# handler to an EventHandler; it is shared through
    /// Instance.
    /// </summary>
    [Serializable]
    internal sealed class HandlerConverter : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        [DebuggerNonUserCode()]
        internal HandlerConverter()
        {
        }

        /// <summary>
        /// Allocates a new adapter on every call. Converting the same F# function twice gives two
        /// delegates that are not equal to each other.
        /// </summary>
        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            // The delegate's target is the new adapter, which keeps the F# handler reachable for
            // as long as the delegate is subscribed.
            return new EventHandler<EventArgs>(new ClosureAdapters.HandlerAdapter(handler).Dispatch);
        }

        /// <summary>
        /// A single shared instance is enough because the converter holds no state.
        /// </summary>
        internal static readonly ClosureAdapters.HandlerConverter Instance = new ClosureAdapters.HandlerConverter();
    }

    /// <summary>
    /// Subscribes a given delegate to the Cursor's moved event; EndAction is its removal
    /// counterpart.
    /// </summary>
    [Serializable]
    internal sealed class ChangedAction : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public Cursor Target;
        [DebuggerNonUserCode()]
        internal ChangedAction(Cursor target)
        {
            this.Target = target;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            this.Target.AddMovedHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Counterpart of ChangedAction. It removes a moved-event handler and works only with the same
    /// delegate instance that was added.
    /// </summary>
    [Serializable]
    internal sealed class EndAction : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public Cursor Target;
        [DebuggerNonUserCode()]
        internal EndAction(Cursor target)
        {
            this.Target = target;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            this.Target.RemoveMovedHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Same dispatch as HandlerAdapter: it applies the held curried handler to sender and e in one
    /// call. A separate type backs each converter.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class SecondHandlerAdapter
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
        public SecondHandlerAdapter(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            this.Handler = handler;
        }

        internal void Dispatch(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(this.Handler, sender, e);
        }
    }

    /// <summary>
    /// Turns a curried F# handler into an EventHandler through SecondHandlerAdapter, with one new
    /// adapter per call.
    /// </summary>
    [Serializable]
    internal sealed class SecondHandlerConverter : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        [DebuggerNonUserCode()]
        internal SecondHandlerConverter()
        {
        }

        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            return new EventHandler<EventArgs>(new ClosureAdapters.SecondHandlerAdapter(handler).Dispatch);
        }

        /// <summary>
        /// Shared stateless instance of the second converter.
        /// </summary>
        internal static readonly ClosureAdapters.SecondHandlerConverter Instance = new ClosureAdapters.SecondHandlerConverter();
    }

    /// <summary>
    /// Subscribes a given delegate to the Cursor's detached event; ClearAction removes it.
    /// </summary>
    [Serializable]
    internal sealed class ResetAction : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public Cursor Target;
        [DebuggerNonUserCode()]
        internal ResetAction(Cursor target)
        {
            this.Target = target;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            this.Target.AddDetachedHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Counterpart of ResetAction for the detached event; the same delegate instance is required
    /// for removal.
    /// </summary>
    [Serializable]
    internal sealed class ClearAction : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public Cursor Target;
        [DebuggerNonUserCode()]
        internal ClearAction(Cursor target)
        {
            this.Target = target;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            this.Target.RemoveDetachedHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Third copy of the curried-handler dispatch; it behaves the same as HandlerAdapter.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ThirdHandlerAdapter
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
        public ThirdHandlerAdapter(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            this.Handler = handler;
        }

        internal void Dispatch(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(this.Handler, sender, e);
        }
    }

    /// <summary>
    /// Produces EventHandler delegates bound to new ThirdHandlerAdapter instances, one per
    /// conversion.
    /// </summary>
    [Serializable]
    internal sealed class ThirdHandlerConverter : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        [DebuggerNonUserCode()]
        internal ThirdHandlerConverter()
        {
        }

        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            return new EventHandler<EventArgs>(new ClosureAdapters.ThirdHandlerAdapter(handler).Dispatch);
        }

        internal static readonly ClosureAdapters.ThirdHandlerConverter Instance = new ClosureAdapters.ThirdHandlerConverter();
    }

    /// <summary>
    /// Adds to the same attached event as AddHandlerAction. Either action can be paired with
    /// StopAction or RemoveHandlerAction, provided the delegate is the same.
    /// </summary>
    [Serializable]
    internal sealed class StartAction : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public Cursor Target;
        [DebuggerNonUserCode()]
        internal StartAction(Cursor target)
        {
            this.Target = target;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            this.Target.AddAttachedHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Removes from the attached event, the same operation as RemoveHandlerAction.
    /// </summary>
    [Serializable]
    internal sealed class StopAction : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public Cursor Target;
        [DebuggerNonUserCode()]
        internal StopAction(Cursor target)
        {
            this.Target = target;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            this.Target.RemoveAttachedHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Fourth copy of the curried-handler dispatch, bound by FourthHandlerConverter.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class FourthHandlerAdapter
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
        public FourthHandlerAdapter(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            this.Handler = handler;
        }

        internal void Dispatch(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(this.Handler, sender, e);
        }
    }

    /// <summary>
    /// Each Invoke wraps the handler in a new FourthHandlerAdapter, so the returned delegate must
    /// be kept if it is to be removed later.
    /// </summary>
    [Serializable]
    internal sealed class FourthHandlerConverter : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        [DebuggerNonUserCode()]
        internal FourthHandlerConverter()
        {
        }

        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            return new EventHandler<EventArgs>(new ClosureAdapters.FourthHandlerAdapter(handler).Dispatch);
        }

        internal static readonly ClosureAdapters.FourthHandlerConverter Instance = new ClosureAdapters.FourthHandlerConverter();
    }

    /// <summary>
    /// Subscribes to the moved event, the same as ChangedAction; ResumeAction removes it.
    /// </summary>
    [Serializable]
    internal sealed class PauseAction : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public Cursor Target;
        [DebuggerNonUserCode()]
        internal PauseAction(Cursor target)
        {
            this.Target = target;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            this.Target.AddMovedHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Removes a moved-event handler, the same as EndAction; the delegate must be the one that was
    /// added.
    /// </summary>
    [Serializable]
    internal sealed class ResumeAction : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public Cursor Target;
        [DebuggerNonUserCode()]
        internal ResumeAction(Cursor target)
        {
            this.Target = target;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            this.Target.RemoveMovedHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Fifth copy of the curried-handler dispatch, used by FifthHandlerConverter.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class FifthHandlerAdapter
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
        public FifthHandlerAdapter(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            this.Handler = handler;
        }

        internal void Dispatch(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(this.Handler, sender, e);
        }
    }

    /// <summary>
    /// Wraps a curried F# handler in a new FifthHandlerAdapter and returns its Dispatch as an
    /// EventHandler.
    /// </summary>
    [Serializable]
    internal sealed class FifthHandlerConverter : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        [DebuggerNonUserCode()]
        internal FifthHandlerConverter()
        {
        }

        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            return new EventHandler<EventArgs>(new ClosureAdapters.FifthHandlerAdapter(handler).Dispatch);
        }

        internal static readonly ClosureAdapters.FifthHandlerConverter Instance = new ClosureAdapters.FifthHandlerConverter();
    }

    /// <summary>
    /// Subscribes to the detached event, the same as ResetAction; HideAction is its counterpart.
    /// </summary>
    [Serializable]
    internal sealed class ShowAction : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public Cursor Target;
        [DebuggerNonUserCode()]
        internal ShowAction(Cursor target)
        {
            this.Target = target;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            this.Target.AddDetachedHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Removes a detached-event handler, the same as ClearAction.
    /// </summary>
    [Serializable]
    internal sealed class HideAction : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public Cursor Target;
        [DebuggerNonUserCode()]
        internal HideAction(Cursor target)
        {
            this.Target = target;
        }

        public override Unit Invoke(EventHandler<EventArgs> handler)
        {
            this.Target.RemoveDetachedHandler(handler);
            return null;
        }
    }

    /// <summary>
    /// Sixth copy of the curried-handler dispatch, bound by SixthHandlerConverter.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class SixthHandlerAdapter
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;
        public SixthHandlerAdapter(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            this.Handler = handler;
        }

        internal void Dispatch(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(this.Handler, sender, e);
        }
    }

    /// <summary>
    /// Last of the converter variants; like the others, it returns a delegate whose identity is
    /// unique per call.
    /// </summary>
    [Serializable]
    internal sealed class SixthHandlerConverter : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        [DebuggerNonUserCode()]
        internal SixthHandlerConverter()
        {
        }

        public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> handler)
        {
            return new EventHandler<EventArgs>(new ClosureAdapters.SixthHandlerAdapter(handler).Dispatch);
        }

        /// <summary>
        /// Shared stateless instance; reusing it is enough because each conversion allocates its
        /// own adapter.
        /// </summary>
        internal static readonly ClosureAdapters.SixthHandlerConverter Instance = new ClosureAdapters.SixthHandlerConverter();
    }
}
}
