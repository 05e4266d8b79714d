/*
 * Builds XML parsers out of small function objects that each take an XmlReader and return a
 * ParseResult, and chains them with bind, resource disposal, exception handling and loops. The
 * wrapper classes only store their arguments and pass them to the static ParserCombinators methods
 * when invoked. A loop over a sequence is assembled in layers: SequenceParser disposes the
 * enumerator around a WhileParser. That WhileParser calls MoveNext through MoveNextFunction before
 * each pass, then runs the mapper's parser for Current through CurrentElementFunction. Each parser
 * receives the same XmlReader, so one parser's reads move the position for the next. Clock and
 * Identifiers give Unix-epoch milliseconds and lowercase GUID strings.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using App.Contracts;
using Microsoft.FSharp.Core;
using System.Xml;
namespace XmlParsing
{
    /// <summary>
    /// Static implementations behind the parser wrapper classes; each takes the XmlReader last and
    /// passes that same reader to every parser it runs.
    /// </summary>
    internal static class ParserCombinators
    {
        /// <summary>
        /// Runs parser, then always runs the continuation's parser on the same reader when the
        /// first result is a Success or a Failure; any other result becomes Empty without calling
        /// the continuation.
        /// </summary>
        internal static ParseResult<TResult> Bind<T, TResult>(FSharpFunc<XmlReader, ParseResult<T>> parser, FSharpFunc<T, FSharpFunc<XmlReader, ParseResult<TResult>>> continuation, XmlReader reader)
        {
            ParseResult<T> result = parser.Invoke(reader);
            if (result is ParseResult<T>.Success success)
            {
                // The continuation's result is returned unchanged, so a Success followed by a
                // Failure yields that Failure.
                return FSharpFunc<T, XmlReader>.InvokeFast(continuation, success.FirstItem, reader);
            }
            if (result is ParseResult<T>.Failure failure)
            {
                // A Failure still feeds its SecondItem to the continuation, and parsing goes on
                // from where the reader now stands.
                ParseResult<TResult> next = FSharpFunc<T, XmlReader>.InvokeFast(continuation, failure.SecondItem, reader);
                if (next is ParseResult<TResult>.Success nextSuccess)
                {
                    // A successful continuation after a Failure is rewrapped with SecondOf, so the
                    // chain does not report a plain Success.
                    return ParseResult<TResult>.SecondOf(nextSuccess.FirstItem);
                }
                if (next is ParseResult<TResult>.Failure)
                {
                    return next;
                }
                // A continuation result that is neither Success nor Failure collapses to Empty.
                return ParseResult<TResult>.Empty;
            }
            return ParseResult<TResult>.Empty;
        }

        /// <summary>
        /// Runs body with resource and the reader, then disposes resource in the finally block, so
        /// disposal also happens when body throws and the exception keeps propagating.
        /// </summary>
        internal static ParseResult<TResult> Using<TResource, TResult>(TResource resource, FSharpFunc<TResource, FSharpFunc<XmlReader, ParseResult<TResult>>> body, XmlReader reader) where TResource : global::System.IDisposable
        {
            ParseResult<TResult> result;
            try
            {
                result = FSharpFunc<TResource, XmlReader>.InvokeFast(body, resource, reader);
            }
            finally
            {
                // Each call disposes the resource it was given, so a wrapper that stores one
                // resource disposes that same object again on every Invoke.
                TResource disposable = resource;
                disposable.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Runs parser and converts any thrown exception into a result by invoking handler with the
        /// exception and the same reader; exceptions thrown by handler itself are not caught.
        /// </summary>
        internal static ParseResult<T> TryWith<T>(FSharpFunc<Exception, FSharpFunc<XmlReader, ParseResult<T>>> handler, FSharpFunc<XmlReader, ParseResult<T>> parser, XmlReader reader)
        {
            ParseResult<T> result;
            try
            {
                result = parser.Invoke(reader);
            }
            catch (Exception caught)
            {
                // A non-Exception object thrown by other code arrives wrapped in
                // RuntimeWrappedException; the wrapped object is passed to handler in its place.
                Exception error = caught is RuntimeWrappedException ? (Exception)((RuntimeWrappedException)caught).WrappedException : caught;
                result = FSharpFunc<Exception, XmlReader>.InvokeFast(handler, error, reader);
            }
            return result;
        }

        /// <summary>
        /// Repeats body while condition holds and the state is not Empty, carrying the last result
        /// forward; the final state is returned, so zero passes return a Success.
        /// </summary>
        internal static ParseResult<Unit> While(FSharpFunc<Unit, bool> condition, FSharpFunc<XmlReader, ParseResult<Unit>> body, XmlReader reader)
        {
            // Starts as a Success so that the first pass runs body directly.
            FSharpRef<ParseResult<Unit>> state = (new FSharpRef<ParseResult<Unit>>(ParseResult<Unit>.FirstOf(null)));
            // Because of short-circuiting, condition is not evaluated once the state is Empty;
            // this matters when condition has side effects such as advancing an enumerator.
            while (!state.contents.Equals(ParseResult<Unit>.Empty, LanguagePrimitives.GenericEqualityComparer) && condition.Invoke(null))
            {
                ParseResult<Unit> current = state.contents;
                if (current is ParseResult<Unit>.Success)
                {
                    // From a Success state, whatever body returns becomes the new state, including
                    // Empty, which ends the loop.
                    state.contents = body.Invoke(reader);
                }
                else if (current is ParseResult<Unit>.Failure)
                {
                    // From a Failure state, a later successful body run is stored as
                    // SecondOf(null), so once a pass fails the loop's result never returns to a
                    // plain Success.
                    ParseResult<Unit> next = body.Invoke(reader);
                    if (next is ParseResult<Unit>.Success)
                    {
                        state.contents = ParseResult<Unit>.SecondOf(null);
                    }
                    else if (next is ParseResult<Unit>.Failure)
                    {
                        state.contents = next;
                    }
                    else
                    {
                        // A body result other than Success or Failure after a Failure stops the
                        // loop with an exception instead of a result.
                        throw new XmlException("Invalid input data");
                    }
                }
                else
                {
                    // Any other state becomes Empty, which ends the loop on the next check.
                    state.contents = ParseResult<Unit>.Empty;
                }
            }
            return state.contents;
        }
        /// <summary>
        /// Sequences a Unit-returning parser with a continuation through Bind when invoked.
        /// </summary>
        internal sealed class ParseBind<T> : FSharpFunc<XmlReader, ParseResult<T>>
        {
            public FSharpFunc<XmlReader, ParseResult<Unit>> Source;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<T>>> Continuation;
            [DebuggerNonUserCode]
            internal ParseBind(FSharpFunc<XmlReader, ParseResult<Unit>> source, FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<T>>> continuation)
            {
                Source = source;
                Continuation = continuation;
            }
            public override ParseResult<T> Invoke(XmlReader reader)
            {
                return ParserCombinators.Bind(Source, Continuation, reader);
            }
        }
        /// <summary>
        /// Ignores its Unit argument and hands back the same stored parser each time, so that
        /// parser is created once, not per call.
        /// </summary>
        internal sealed class DelayedParser<T> : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<T>>>
        {
            public FSharpFunc<XmlReader, ParseResult<T>> Value;
            [DebuggerNonUserCode]
            internal DelayedParser(FSharpFunc<XmlReader, ParseResult<T>> value)
            {
                Value = value;
            }
            public override FSharpFunc<XmlReader, ParseResult<T>> Invoke(Unit unit)
            {
                return Value;
            }
        }
        /// <summary>
        /// Runs Continuation with the stored enumerator through Using, so the enumerator is
        /// disposed once the loop finishes or throws.
        /// </summary>
        internal sealed class SequenceParser<T> : FSharpFunc<XmlReader, ParseResult<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<T> Enumerator;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<IEnumerator<T>, FSharpFunc<XmlReader, ParseResult<Unit>>> Continuation;
            [DebuggerNonUserCode]
            internal SequenceParser(IEnumerator<T> enumerator, FSharpFunc<IEnumerator<T>, FSharpFunc<XmlReader, ParseResult<Unit>>> continuation)
            {
                Enumerator = enumerator;
                Continuation = continuation;
            }
            public override ParseResult<Unit> Invoke(XmlReader reader)
            {
                return ParserCombinators.Using(Enumerator, Continuation, reader);
            }
        }
        /// <summary>
        /// Turns an enumerator into a loop parser that runs Mapper's parser for each element in
        /// order.
        /// </summary>
        internal sealed class EnumerationParser<T> : FSharpFunc<IEnumerator<T>, FSharpFunc<XmlReader, ParseResult<Unit>>>
        {
            public FSharpFunc<T, FSharpFunc<XmlReader, ParseResult<Unit>>> Mapper;
            [DebuggerNonUserCode]
            internal EnumerationParser(FSharpFunc<T, FSharpFunc<XmlReader, ParseResult<Unit>>> mapper)
            {
                Mapper = mapper;
            }
            public override FSharpFunc<XmlReader, ParseResult<Unit>> Invoke(IEnumerator<T> enumerator)
            {
                // MoveNextFunction and CurrentElementFunction share this enumerator: While calls
                // MoveNext before each pass, so Current is read only after it has advanced.
                FSharpFunc<Unit, bool> hasNext = new MoveNextFunction<T>(enumerator);
                FSharpFunc<XmlReader, ParseResult<Unit>> next;
                FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<Unit>>> step = new CurrentElementFunction<T>(Mapper, enumerator);
                // ForceParser calls the step on each pass, so Mapper is applied to the element
                // current at that moment rather than once up front.
                next = new ForceParser(step);
                // Yields a Success when the enumerator is empty, because While never runs the body
                // in that case.
                return new WhileParser(hasNext, next);
            }
        }
        /// <summary>
        /// Loop parser whose Invoke runs While with HasNext as the condition and Next as the body.
        /// </summary>
        internal sealed class WhileParser : FSharpFunc<XmlReader, ParseResult<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, bool> HasNext;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<XmlReader, ParseResult<Unit>> Next;
            [DebuggerNonUserCode]
            internal WhileParser(FSharpFunc<Unit, bool> hasNext, FSharpFunc<XmlReader, ParseResult<Unit>> next)
            {
                HasNext = hasNext;
                Next = next;
            }
            public override ParseResult<Unit> Invoke(XmlReader reader)
            {
                return ParserCombinators.While(HasNext, Next, reader);
            }
        }
        /// <summary>
        /// Loop condition that advances the enumerator as a side effect of each check.
        /// </summary>
        internal sealed class MoveNextFunction<T> : FSharpFunc<Unit, bool>
        {
            public IEnumerator<T> Enumerator;
            [DebuggerNonUserCode]
            internal MoveNextFunction(IEnumerator<T> enumerator)
            {
                Enumerator = enumerator;
            }
            public override bool Invoke(Unit unit)
            {
                return Enumerator.MoveNext();
            }
        }
        /// <summary>
        /// Builds its parser from Step on every Invoke, passing a null Unit, then runs it on the
        /// reader.
        /// </summary>
        internal sealed class ForceParser : FSharpFunc<XmlReader, ParseResult<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<Unit>>> Step;
            [DebuggerNonUserCode]
            internal ForceParser(FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<Unit>>> step)
            {
                Step = step;
            }
            public override ParseResult<Unit> Invoke(XmlReader reader)
            {
                return FSharpFunc<Unit, XmlReader>.InvokeFast(Step, null, reader);
            }
        }
        /// <summary>
        /// Maps the enumerator's current element to a parser, so it must only be called after
        /// MoveNext has returned true.
        /// </summary>
        internal sealed class CurrentElementFunction<T> : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<Unit>>>
        {
            public FSharpFunc<T, FSharpFunc<XmlReader, ParseResult<Unit>>> Mapper;
            public IEnumerator<T> Enumerator;
            [DebuggerNonUserCode]
            internal CurrentElementFunction(FSharpFunc<T, FSharpFunc<XmlReader, ParseResult<Unit>>> mapper, IEnumerator<T> enumerator)
            {
                Mapper = mapper;
                Enumerator = enumerator;
            }
            public override FSharpFunc<XmlReader, ParseResult<Unit>> Invoke(Unit unit)
            {
                return Mapper.Invoke(Enumerator.Current);
            }
        }
    }
    /// <summary>
    /// Shared parser values plus small wrapper classes that connect user code to the
    /// ParserCombinators methods.
    /// </summary>
    internal static class ReaderParsers
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly static ElementReader Empty2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never), CompiledName("Reader")]
        internal readonly static FSharpFunc<XmlReader, ParseResult<XmlReader>> Reader;
        [DebuggerBrowsable(DebuggerBrowsableState.Never), CompiledName("InnerXml")]
        internal readonly static FSharpFunc<XmlReader, ParseResult<string>> InnerXml;
        [DebuggerBrowsable(DebuggerBrowsableState.Never), CompiledName("OuterXml")]
        internal readonly static FSharpFunc<XmlReader, ParseResult<string>> OuterXml;
        [DebuggerBrowsable(DebuggerBrowsableState.Never), CompiledName("Text")]
        internal readonly static FSharpFunc<XmlReader, ParseResult<string>> Text2;
        /// <summary>
        /// Stores a new ElementReader and the shared instances of the reader, inner XML, outer XML
        /// and text parsers once per process.
        /// </summary>
        static ReaderParsers()
        {
            Empty2 = new ElementReader();
            Reader = XmlParser.IdentityReader.Instance;
            InnerXml = XmlParser.InnerXmlReader.Instance;
            OuterXml = XmlParser.OuterXmlReader.Instance;
            Text2 = XmlParser.ElementTextReader.Instance;
        }
        /// <summary>
        /// Ignores the reader and always succeeds with the stored value.
        /// </summary>
        internal sealed class ReturnValueParser<T> : FSharpFunc<XmlReader, ParseResult<T>>
        {
            public T Value;
            [DebuggerNonUserCode]
            internal ReturnValueParser(T value)
            {
                Value = value;
            }
            public override ParseResult<T> Invoke(XmlReader reader)
            {
                return ParseResult<T>.FirstOf(Value);
            }
        }
        /// <summary>
        /// Same sequencing as ParseBind, but the first parser may return any type.
        /// </summary>
        internal sealed class BindParser<T, TResult> : FSharpFunc<XmlReader, ParseResult<TResult>>
        {
            public FSharpFunc<XmlReader, ParseResult<T>> First;
            public FSharpFunc<T, FSharpFunc<XmlReader, ParseResult<TResult>>> Continuation;
            [DebuggerNonUserCode]
            internal BindParser(FSharpFunc<XmlReader, ParseResult<T>> first, FSharpFunc<T, FSharpFunc<XmlReader, ParseResult<TResult>>> continuation)
            {
                First = first;
                Continuation = continuation;
            }
            public override ParseResult<TResult> Invoke(XmlReader reader)
            {
                return ParserCombinators.Bind(First, Continuation, reader);
            }
        }
        /// <summary>
        /// Obtains a parser from Inner with a null Unit on every Invoke, so the parser is rebuilt
        /// each time it runs.
        /// </summary>
        internal sealed class ThunkParser<T> : FSharpFunc<XmlReader, ParseResult<T>>
        {
            public FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<T>>> Inner;
            [DebuggerNonUserCode]
            internal ThunkParser(FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<T>>> inner)
            {
                Inner = inner;
            }
            public override ParseResult<T> Invoke(XmlReader reader)
            {
                return FSharpFunc<Unit, XmlReader>.InvokeFast(Inner, null, reader);
            }
        }
        /// <summary>
        /// Shared parser that always succeeds with no value and leaves the reader where it is.
        /// </summary>
        internal sealed class UnitParser : FSharpFunc<XmlReader, ParseResult<Unit>>
        {
            internal readonly static UnitParser Instance = new UnitParser();
            [DebuggerNonUserCode]
            internal UnitParser()
            {
            }
            public override ParseResult<Unit> Invoke(XmlReader reader)
            {
                return ParseResult<Unit>.FirstOf(null);
            }
        }
        /// <summary>
        /// Runs Body with the stored resource through Using, which disposes that resource on each
        /// Invoke.
        /// </summary>
        internal sealed class UsingParser<TResource, TResult> : FSharpFunc<XmlReader, ParseResult<TResult>> where TResource : global::System.IDisposable
        {
            public TResource Resource;
            public FSharpFunc<TResource, FSharpFunc<XmlReader, ParseResult<TResult>>> Body;
            [DebuggerNonUserCode]
            internal UsingParser(TResource resource, FSharpFunc<TResource, FSharpFunc<XmlReader, ParseResult<TResult>>> body)
            {
                Resource = resource;
                Body = body;
            }
            public override ParseResult<TResult> Invoke(XmlReader reader)
            {
                return ParserCombinators.Using(Resource, Body, reader);
            }
        }
        /// <summary>
        /// Runs Inner and then Finalizer on every Invoke, even when Inner throws.
        /// </summary>
        internal sealed class FinallyParser<T> : FSharpFunc<XmlReader, ParseResult<T>>
        {
            public FSharpFunc<XmlReader, ParseResult<T>> Inner;
            public FSharpFunc<Unit, Unit> Finalizer;
            [DebuggerNonUserCode]
            internal FinallyParser(FSharpFunc<XmlReader, ParseResult<T>> inner, FSharpFunc<Unit, Unit> finalizer)
            {
                Inner = inner;
                Finalizer = finalizer;
            }
            public override ParseResult<T> Invoke(XmlReader reader)
            {
                ParseResult<T> result;
                try
                {
                    result = Inner.Invoke(reader);
                }
                finally
                {
                    // If Finalizer throws, its exception replaces the result or any exception from
                    // Inner.
                    Finalizer.Invoke(null);
                }
                return result;
            }
        }
        /// <summary>
        /// Delegates to TryWith so that exceptions thrown by Inner become the handler's result on
        /// the same reader.
        /// </summary>
        internal sealed class CatchParser<T> : FSharpFunc<XmlReader, ParseResult<T>>
        {
            public FSharpFunc<XmlReader, ParseResult<T>> Inner;
            public FSharpFunc<Exception, FSharpFunc<XmlReader, ParseResult<T>>> Handler;
            [DebuggerNonUserCode]
            internal CatchParser(FSharpFunc<XmlReader, ParseResult<T>> inner, FSharpFunc<Exception, FSharpFunc<XmlReader, ParseResult<T>>> handler)
            {
                Inner = inner;
                Handler = handler;
            }
            public override ParseResult<T> Invoke(XmlReader reader)
            {
                return ParserCombinators.TryWith<T>(Handler, Inner, reader);
            }
        }
        /// <summary>
        /// Loop parser with the same behaviour as WhileParser, running While with Predicate as the
        /// condition.
        /// </summary>
        internal sealed class RepeatParser : FSharpFunc<XmlReader, ParseResult<Unit>>
        {
            public FSharpFunc<Unit, bool> Predicate;
            public FSharpFunc<XmlReader, ParseResult<Unit>> Body;
            [DebuggerNonUserCode]
            internal RepeatParser(FSharpFunc<Unit, bool> predicate, FSharpFunc<XmlReader, ParseResult<Unit>> body)
            {
                Predicate = predicate;
                Body = body;
            }
            public override ParseResult<Unit> Invoke(XmlReader reader)
            {
                return ParserCombinators.While(Predicate, Body, reader);
            }
        }
    }
}
namespace XmlParsing
{
    /// <summary>
    /// Time helpers measured from the Unix epoch in UTC.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class Clock
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        public static DateTime Epoch
        {
            get
            {
                return UnixEpochHolder.UnixEpoch;
            }
        }
        /// <summary>
        /// Milliseconds elapsed since the Unix epoch according to the UTC system clock.
        /// </summary>
        public static long UnixTimeMilliseconds()
        {
            // Using UtcNow against a UTC epoch keeps the local time zone out of the difference.
            TimeSpan elapsed = DateTime.UtcNow - Epoch;
            // The cast drops the fractional part toward zero: 1500.9 ms becomes 1500, and a clock
            // set before the epoch gives a negative count.
            return (long)(elapsed.TotalMilliseconds);
        }
    }
    /// <summary>
    /// Holds the epoch value that Clock.Epoch returns, set once by the static constructor.
    /// </summary>
    internal static class UnixEpochHolder
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly static DateTime UnixEpoch;
        static UnixEpochHolder()
        {
            // DateTimeKind.Utc marks the value as UTC so that subtracting it from UtcNow compares
            // like with like.
            UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }
    }
    /// <summary>
    /// Generates random identifiers as strings.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class Identifiers
    {
        [CompilationSourceName("gen")]
        public static string Generate()
        {
            Guid id = Guid.NewGuid();
            // The default Guid format is 32 hex digits in five groups separated by hyphens, 36
            // characters in all; ToLower keeps the hex letters lowercase.
            return id.ToString().ToLower();
        }
    }
}
