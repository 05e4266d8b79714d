/*
 * Builds continuation-passing computations over App.Contracts.ObservableSource<T>. Each
 * computation is a closure that receives a pair of continuations, one for a value and one for an
 * Exception, and reports its outcome by calling one of them rather than by returning it. Return,
 * Bind, Zero and the three Apply overloads wrap the nested closure classes through
 * ObservableSource<T>.fc, and a closure runs an inner source by invoking its fb with a freshly
 * built pair. Bind feeds one source into a binder, the first Apply overload delays a function call
 * until run time, the second runs a compensation after either outcome, and the third sends
 * failures to a handler. TryWith is the shared step that turns an exception thrown by user code
 * into a call of the error continuation.
 */
using System;
namespace XmlParsing
{
    internal static partial class AsyncHelpers
    {
        /// <summary>
        /// Runs body on argument and passes the outcome to one continuation: a returned result goes
        /// to onSuccess, a thrown exception goes to onError. Both continuations are called after
        /// the try block has ended, so an exception raised inside onSuccess or onError propagates
        /// to the caller instead of being fed back into onError. For example, if body throws
        /// InvalidOperationException, result stays default, onError receives that exception and
        /// onSuccess is never called.
        /// </summary>
        internal static TOut TryWith<T, TResult, TOut>(Microsoft.FSharp.Core.FSharpFunc<T, TResult> body, T argument, Microsoft.FSharp.Core.FSharpFunc<TResult, TOut> onSuccess, Microsoft.FSharp.Core.FSharpFunc<Exception, TOut> onError)
        {
            TResult result = default;
            // caught stays null unless the catch block runs, so after the try it alone tells the
            // two outcomes apart.
            Exception caught = null, error;
            try
            {
                result = body.Invoke(argument);
            }
            catch (Exception ex)
            {
                object wrapped = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
                error = (Exception)wrapped;
                caught = error;
            }
            error = caught;
            // A null error means body returned normally, and result then holds its value.
            if (error == null)
            {
                return onSuccess.Invoke(result);
            }
            return onError.Invoke(error);
        }
        /// <summary>
        /// Builds a source that, when run, immediately hands value to the success continuation and
        /// never touches the error continuation. For example, running Return(5) with the pair (k,
        /// e) calls k(5) synchronously.
        /// </summary>
        internal static global::App.Contracts.ObservableSource<T> Return<T>(T value)
        {
            return global::App.Contracts.ObservableSource<T>.fc(new ReturnClosure<T>(value));
        }
        /// <summary>
        /// Sequences source into binder. Running the result first runs source, feeds its value to
        /// binder, then runs the source that binder returned with the same outer continuations. A
        /// failure in source, or an exception thrown by binder, reaches the outer error
        /// continuation. Nothing runs until the returned source is itself run.
        /// </summary>
        internal static global::App.Contracts.ObservableSource<TResult> Bind<T, TResult>(global::App.Contracts.ObservableSource<T> source, Microsoft.FSharp.Core.FSharpFunc<T, global::App.Contracts.ObservableSource<TResult>> binder)
        {
            // source.fb is read here, when Bind is called, and the closure keeps that captured
            // function rather than looking it up at run time.
            Microsoft.FSharp.Core.FSharpFunc<Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>>, Microsoft.FSharp.Core.Unit> run = source.fb;
            return global::App.Contracts.ObservableSource<TResult>.fc(new BindClosure<T, TResult>(binder, run));
        }
        /// <summary>
        /// Defers calling body with argument until the returned source is run, so each run calls
        /// body again. An exception thrown by body goes to the error continuation; otherwise the
        /// source body returns is run with the caller's continuations.
        /// </summary>
        internal static global::App.Contracts.ObservableSource<TResult> Apply<T, TResult>(Microsoft.FSharp.Core.FSharpFunc<T, global::App.Contracts.ObservableSource<TResult>> body, T argument)
        {
            return global::App.Contracts.ObservableSource<TResult>.fc(new BindWithValue<T, TResult>(body, argument));
        }
        /// <summary>
        /// Returns the shared completed source from AsyncDefaults, which succeeds with the unit
        /// value null; every call yields that same instance.
        /// </summary>
        internal static global::App.Contracts.ObservableSource<Microsoft.FSharp.Core.Unit> Zero
        {
            get
            {
                return AsyncDefaults.ZeroAsync;
            }
        }
        /// <summary>
        /// Attaches compensation to source so that it runs after source finishes either way, before
        /// the outcome is passed on. If source succeeds with 3, compensation runs and then
        /// onSuccess(3) is called; if compensation throws, onError gets its exception instead. If
        /// source fails with exception A, compensation runs and onError(A) follows, unless
        /// compensation itself throws B, in which case onError receives B and A is dropped.
        /// </summary>
        internal static global::App.Contracts.ObservableSource<T> Apply<T>(Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> compensation, global::App.Contracts.ObservableSource<T> source)
        {
            return global::App.Contracts.ObservableSource<T>.fc(new BindWithHandlers<T>(compensation, source));
        }
        /// <summary>
        /// Sends failures of source to handler. Successes pass straight to the caller's success
        /// continuation, while the error continuation is replaced by a CatchContinuation that holds
        /// handler and the caller's original pair.
        /// </summary>
        internal static global::App.Contracts.ObservableSource<T> Apply<T>(Microsoft.FSharp.Core.FSharpFunc<Exception, global::App.Contracts.ObservableSource<T>> handler, global::App.Contracts.ObservableSource<T> source)
        {
            return global::App.Contracts.ObservableSource<T>.fc(new CatchClosure<T>(handler, source));
        }
        /// <summary>
        /// Closure behind Return; it holds the value to deliver each time it is invoked.
        /// </summary>
        [System.Serializable()]
        internal sealed class ReturnClosure<T> : Microsoft.FSharp.Core.FSharpFunc<Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>>, Microsoft.FSharp.Core.Unit>
        {
            public T Value;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal ReturnClosure(T value)
            {
                this.Value = value;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>> continuations)
            {
                // Only Item1 is used: delivering a stored value cannot fail, so the error
                // continuation is ignored.
                return continuations.Item1.Invoke(this.Value);
            }
        }
        /// <summary>
        /// Closure behind Bind, holding the binder and the captured run function of the first
        /// source.
        /// </summary>
        [System.Serializable()]
        internal sealed class BindClosure<T, TResult> : Microsoft.FSharp.Core.FSharpFunc<Tuple<Microsoft.FSharp.Core.FSharpFunc<TResult, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>>, Microsoft.FSharp.Core.Unit>
        {
            public Microsoft.FSharp.Core.FSharpFunc<T, global::App.Contracts.ObservableSource<TResult>> Binder;
            /// <summary>
            /// The first source's run function, typed over T, so it is invoked with continuations
            /// for T rather than for TResult.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>>, Microsoft.FSharp.Core.Unit> continuation;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal BindClosure(Microsoft.FSharp.Core.FSharpFunc<T, global::App.Contracts.ObservableSource<TResult>> binder, Microsoft.FSharp.Core.FSharpFunc<Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>>, Microsoft.FSharp.Core.Unit> continuation)
            {
                this.Binder = binder;
                this.continuation = continuation;
            }
            /// <summary>
            /// continuations is the outer pair for TResult. The first source is run with a new
            /// pair: the success side is a TryBindClosure, and the error side is the outer onError
            /// unchanged, so a failure of the first source skips binder entirely.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(Tuple<Microsoft.FSharp.Core.FSharpFunc<TResult, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>> continuations)
            {
                Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> onError = continuations.Item2;
                return this.continuation.Invoke(new Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>>(new TryBindClosure<T, TResult>(this.Binder, continuations, onError), onError));
            }
        }
        /// <summary>
        /// Success continuation for the first source in Bind. It calls Body on the delivered value
        /// under TryWith, then runs the produced source with the outer pair.
        /// </summary>
        [System.Serializable()]
        internal sealed class TryBindClosure<T, TResult> : Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>
        {
            public Microsoft.FSharp.Core.FSharpFunc<T, global::App.Contracts.ObservableSource<TResult>> Body;
            public Tuple<Microsoft.FSharp.Core.FSharpFunc<TResult, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>> continuations;
            /// <summary>
            /// The outer error continuation, used when Body throws; BindClosure passes the same
            /// object as continuations.Item2.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> exceptionContinuation;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal TryBindClosure(Microsoft.FSharp.Core.FSharpFunc<T, global::App.Contracts.ObservableSource<TResult>> body, Tuple<Microsoft.FSharp.Core.FSharpFunc<TResult, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>> continuations, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> exceptionContinuation)
            {
                this.Body = body;
                this.continuations = continuations;
                this.exceptionContinuation = exceptionContinuation;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(T argument)
            {
                // If Body throws, the exception goes to exceptionContinuation and the rest of the
                // chain is skipped; otherwise RunContinuation runs the returned source.
                return AsyncHelpers.TryWith<T, global::App.Contracts.ObservableSource<TResult>, Microsoft.FSharp.Core.Unit>(this.Body, argument, new RunContinuation<TResult>(continuations), exceptionContinuation);
            }
        }
        /// <summary>
        /// Runs a source it receives as a value with a stored continuation pair, linking the source
        /// a binder produced to the continuations of the outer computation.
        /// </summary>
        [System.Serializable()]
        internal sealed class RunContinuation<T> : Microsoft.FSharp.Core.FSharpFunc<global::App.Contracts.ObservableSource<T>, Microsoft.FSharp.Core.Unit>
        {
            public Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>> Continuations;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal RunContinuation(Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>> continuations)
            {
                this.Continuations = continuations;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(global::App.Contracts.ObservableSource<T> source)
            {
                Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit> onSuccess = this.Continuations.Item1;
                Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> onError = this.Continuations.Item2;
                // A new tuple is built from the stored items and passed to fb. No try surrounds
                // this call, and TryWith calls this continuation outside its own try, so a throw
                // here propagates to whoever ran the chain.
                return source.fb.Invoke(new Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>>(onSuccess, onError));
            }
        }
        /// <summary>
        /// Adapts a handler for any Exception to the narrower input type T, forwarding the
        /// exception unchanged through an implicit upcast.
        /// </summary>
        [System.Serializable()]
        internal sealed class ExceptionCastClosure<T> : Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit> where T : Exception
        {
            public Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> ExceptionHandler;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal ExceptionCastClosure(Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> exceptionHandler)
            {
                this.ExceptionHandler = exceptionHandler;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(T exception)
            {
                return this.ExceptionHandler.Invoke(exception);
            }
        }
        /// <summary>
        /// Closure behind Apply(body, argument): it holds the function and its argument until the
        /// source is run.
        /// </summary>
        [System.Serializable()]
        internal sealed class BindWithValue<T, TResult> : Microsoft.FSharp.Core.FSharpFunc<Tuple<Microsoft.FSharp.Core.FSharpFunc<TResult, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>>, Microsoft.FSharp.Core.Unit>
        {
            public Microsoft.FSharp.Core.FSharpFunc<T, global::App.Contracts.ObservableSource<TResult>> Body;
            public T Argument;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal BindWithValue(Microsoft.FSharp.Core.FSharpFunc<T, global::App.Contracts.ObservableSource<TResult>> body, T argument)
            {
                this.Body = body;
                Argument = argument;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Tuple<Microsoft.FSharp.Core.FSharpFunc<TResult, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>> continuations)
            {
                // Body runs inside TryWith, so a throw reaches Item2; a returned source is then
                // run with the same pair by ApplyContinuation.
                return AsyncHelpers.TryWith<T, global::App.Contracts.ObservableSource<TResult>, Microsoft.FSharp.Core.Unit>(this.Body, Argument, new ApplyContinuation<TResult>(continuations), continuations.Item2);
            }
        }
        /// <summary>
        /// Runs the source returned by Body with the caller's continuation pair, doing the same
        /// work as RunContinuation.
        /// </summary>
        [System.Serializable()]
        internal sealed class ApplyContinuation<T> : Microsoft.FSharp.Core.FSharpFunc<global::App.Contracts.ObservableSource<T>, Microsoft.FSharp.Core.Unit>
        {
            public Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>> Continuations;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal ApplyContinuation(Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>> continuations)
            {
                this.Continuations = continuations;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(global::App.Contracts.ObservableSource<T> source)
            {
                Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit> onSuccess = this.Continuations.Item1;
                Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> onError = this.Continuations.Item2;
                return source.fb.Invoke(new Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>>(onSuccess, onError));
            }
        }
        /// <summary>
        /// Closure behind the compensation overload of Apply: Prefix is the compensation and Async
        /// is the source it guards.
        /// </summary>
        [System.Serializable()]
        internal sealed class BindWithHandlers<T> : Microsoft.FSharp.Core.FSharpFunc<Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>>, Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// Compensation that runs after Async completes in either way; it takes and returns
            /// unit.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> Prefix;
            public global::App.Contracts.ObservableSource<T> Async;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal BindWithHandlers(Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> prefix, global::App.Contracts.ObservableSource<T> async)
            {
                this.Prefix = prefix;
                Async = async;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>> continuations)
            {
                Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> onError = continuations.Item2;
                Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit> onSuccess = continuations.Item1;
                // Wraps the success path so that Prefix runs before the value is passed on;
                // onError is supplied too, so a throw from Prefix has a continuation to go to.
                Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit> successHandler = new UnitContinuation<T>(this.Prefix, onError, onSuccess);
                // Wraps the error path so that Prefix runs before the original exception is
                // forwarded.
                Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> errorHandler = new ExceptionUnitClosure(this.Prefix, onError);
                // Async is run with only the wrapped pair, so no outcome can reach the caller's
                // continuations without first passing through Prefix.
                return Async.fb.Invoke(new Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>>(successHandler, errorHandler));
            }
        }
        /// <summary>
        /// Success wrapper for BindWithHandlers. On a value it runs Prefix under TryWith, then
        /// delivers the value to Continuation; a throw from Prefix goes to ExceptionHandler and the
        /// value is dropped.
        /// </summary>
        [System.Serializable()]
        internal sealed class UnitContinuation<T> : Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>
        {
            public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> Prefix;
            public Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> ExceptionHandler;
            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit> Continuation;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal UnitContinuation(Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> prefix, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> exceptionHandler, Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit> continuation)
            {
                this.Prefix = prefix;
                ExceptionHandler = exceptionHandler;
                Continuation = continuation;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(T value)
            {
                // Prefix receives the unit value null. ValueContinuation carries the value across
                // because TryWith hands its continuation only Prefix's unit result.
                return AsyncHelpers.TryWith<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>(this.Prefix, null, new ValueContinuation<T>(this.Continuation, value), this.ExceptionHandler);
            }
        }
        /// <summary>
        /// Ignores its unit input and calls Body with the stored Argument, turning a value
        /// continuation into one that fits the unit result of Prefix.
        /// </summary>
        [System.Serializable()]
        internal sealed class ValueContinuation<T> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
        {
            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit> Body;
            public T Argument;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal ValueContinuation(Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit> body, T argument)
            {
                this.Body = body;
                Argument = argument;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unit)
            {
                return this.Body.Invoke(Argument);
            }
        }
        /// <summary>
        /// Error wrapper for BindWithHandlers: it runs Prefix under TryWith and then forwards the
        /// original exception.
        /// </summary>
        [System.Serializable()]
        internal sealed class ExceptionUnitClosure : Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>
        {
            public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> Prefix;
            public Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> ExceptionHandler;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal ExceptionUnitClosure(Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> prefix, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> exceptionHandler)
            {
                this.Prefix = prefix;
                ExceptionHandler = exceptionHandler;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Exception exception)
            {
                // ExceptionHandler serves both outcomes. If Prefix succeeds, it later receives the
                // original exception through ExceptionValueClosure; if Prefix throws, it receives
                // that new exception instead.
                return AsyncHelpers.TryWith<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>(this.Prefix, null, new ExceptionValueClosure(ExceptionHandler, exception), ExceptionHandler);
            }
        }
        /// <summary>
        /// Unit continuation that ignores its input and passes the stored Exception to
        /// ExceptionHandler; it is used on the error path after Prefix succeeds.
        /// </summary>
        [System.Serializable()]
        internal sealed class ExceptionValueClosure : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
        {
            public Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> ExceptionHandler;
            public Exception Exception;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal ExceptionValueClosure(Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> exceptionHandler, Exception exception)
            {
                this.ExceptionHandler = exceptionHandler;
                this.Exception = exception;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unit)
            {
                return this.ExceptionHandler.Invoke(this.Exception);
            }
        }
        /// <summary>
        /// Closure behind the handler overload of Apply; Binder is the handler that maps an
        /// exception to a replacement source.
        /// </summary>
        [System.Serializable()]
        internal sealed class CatchClosure<T> : Microsoft.FSharp.Core.FSharpFunc<Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>>, Microsoft.FSharp.Core.Unit>
        {
            public Microsoft.FSharp.Core.FSharpFunc<Exception, global::App.Contracts.ObservableSource<T>> Binder;
            public global::App.Contracts.ObservableSource<T> Async;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal CatchClosure(Microsoft.FSharp.Core.FSharpFunc<Exception, global::App.Contracts.ObservableSource<T>> binder, global::App.Contracts.ObservableSource<T> async)
            {
                this.Binder = binder;
                Async = async;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>> continuations)
            {
                Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit> onSuccess = continuations.Item1;
                // Only the error side is replaced and Item1 is reused as is, so successful values
                // never touch Binder.
                Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> onError = new CatchContinuation<T>(this.Binder, continuations);
                return Async.fb.Invoke(new Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>>(onSuccess, onError));
            }
        }
        [System.Serializable()]
        internal sealed partial class CatchContinuation<T> : Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// The handler given to Apply, mapping the failing exception to a source.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<Exception, global::App.Contracts.ObservableSource<T>> Binder;
            /// <summary>
            /// The caller's original continuation pair, as captured by CatchClosure.
            /// </summary>
            public Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>> Continuations;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal CatchContinuation(Microsoft.FSharp.Core.FSharpFunc<Exception, global::App.Contracts.ObservableSource<T>> binder, Tuple<Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit>> continuations)
            {
                this.Binder = binder;
                Continuations = continuations;
            }
        }
        /// <summary>
        /// Unit function that disposes the stored resource and returns the unit value null.
        /// </summary>
        [System.Serializable()]
        internal sealed class DisposeClosure<T> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> where T : System.IDisposable
        {
            public T Resource;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal DisposeClosure(T resource)
            {
                this.Resource = resource;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unit)
            {
                T resource = this.Resource;
                resource.Dispose();
                return null;
            }
        }
        /// <summary>
        /// Holds a condition and a body source. Invoke ignores its unit input and hands both to an
        /// AsyncHelpers.Apply overload, building a new source on each call.
        /// </summary>
        [System.Serializable()]
        internal sealed class WhileLoopClosure : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, global::App.Contracts.ObservableSource<Microsoft.FSharp.Core.Unit>>
        {
            public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool> Condition;
            public global::App.Contracts.ObservableSource<Microsoft.FSharp.Core.Unit> Body;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal WhileLoopClosure(Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool> condition, global::App.Contracts.ObservableSource<Microsoft.FSharp.Core.Unit> body)
            {
                this.Condition = condition;
                Body = body;
            }
            public override global::App.Contracts.ObservableSource<Microsoft.FSharp.Core.Unit> Invoke(Microsoft.FSharp.Core.Unit unit)
            {
                return AsyncHelpers.Apply(this.Condition, Body);
            }
        }
        /// <summary>
        /// For a given enumerator, builds a source from a MoveNextClosure and a deferred
        /// ForEachBodyClosure that share that enumerator.
        /// </summary>
        [System.Serializable()]
        internal sealed class ForEachClosure<T> : Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.IEnumerator<T>, global::App.Contracts.ObservableSource<Microsoft.FSharp.Core.Unit>>
        {
            public Microsoft.FSharp.Core.FSharpFunc<T, global::App.Contracts.ObservableSource<Microsoft.FSharp.Core.Unit>> Body;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal ForEachClosure(Microsoft.FSharp.Core.FSharpFunc<T, global::App.Contracts.ObservableSource<Microsoft.FSharp.Core.Unit>> body)
            {
                this.Body = body;
            }
            public override global::App.Contracts.ObservableSource<Microsoft.FSharp.Core.Unit> Invoke(System.Collections.Generic.IEnumerator<T> enumerator)
            {
                // Apply<Unit, Unit> with a null argument defers the body: Body is not called on
                // Current until that inner source is run. MoveNext must therefore have advanced
                // the shared enumerator before then.
                return AsyncHelpers.Apply(new MoveNextClosure<T>(enumerator), AsyncHelpers.Apply<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>(new ForEachBodyClosure<T>(this.Body, enumerator), null));
            }
        }
        /// <summary>
        /// Unit-to-bool function that advances Enumerator by one step; its result is false once the
        /// sequence is exhausted.
        /// </summary>
        [System.Serializable()]
        internal sealed class MoveNextClosure<T> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, bool>
        {
            public System.Collections.Generic.IEnumerator<T> Enumerator;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal MoveNextClosure(System.Collections.Generic.IEnumerator<T> enumerator)
            {
                this.Enumerator = enumerator;
            }
            public override bool Invoke(Microsoft.FSharp.Core.Unit unit)
            {
                return Enumerator.MoveNext();
            }
        }
        [System.Serializable()]
        internal sealed class ForEachBodyClosure<T> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, global::App.Contracts.ObservableSource<Microsoft.FSharp.Core.Unit>>
        {
            public Microsoft.FSharp.Core.FSharpFunc<T, global::App.Contracts.ObservableSource<Microsoft.FSharp.Core.Unit>> Body;
            public System.Collections.Generic.IEnumerator<T> Enumerator;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal ForEachBodyClosure(Microsoft.FSharp.Core.FSharpFunc<T, global::App.Contracts.ObservableSource<Microsoft.FSharp.Core.Unit>> body, System.Collections.Generic.IEnumerator<T> enumerator)
            {
                this.Body = body;
                Enumerator = enumerator;
            }
            /// <summary>
            /// Reads Current when the closure is invoked, not when it is built, so the element is
            /// whichever one the shared enumerator points at by then.
            /// </summary>
            public override global::App.Contracts.ObservableSource<Microsoft.FSharp.Core.Unit> Invoke(Microsoft.FSharp.Core.Unit unit)
            {
                return this.Body.Invoke(Enumerator.Current);
            }
        }
        /// <summary>
        /// Unit function that ignores its input and returns the stored source, yielding the same
        /// instance on every call.
        /// </summary>
        [System.Serializable()]
        internal sealed class ReturnValueClosure<T> : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, global::App.Contracts.ObservableSource<T>>
        {
            public global::App.Contracts.ObservableSource<T> Result;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal ReturnValueClosure(global::App.Contracts.ObservableSource<T> result)
            {
                this.Result = result;
            }
            public override global::App.Contracts.ObservableSource<T> Invoke(Microsoft.FSharp.Core.Unit unit)
            {
                return this.Result;
            }
        }
    }


}
