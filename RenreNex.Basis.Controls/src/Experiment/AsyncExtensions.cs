/*
 * Wraps F# async try-with and try-finally as continuation functions that take an AsyncActivation
 * and return an AsyncReturn. TryWithContinuation hands its body to AsyncPrimitives.TryWith and
 * wraps its stored exception handler in ExceptionToSomeHandler, which turns the handler into the
 * option-returning filter TryWith expects. TryFinallyContinuation hands its body and finalizer
 * straight to AsyncPrimitives.TryFinally. Both keep their inputs in public fields set once by the
 * constructor.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Experiment
{
    [RequireQualifiedAccess]
    [CompilationRepresentation(CompilationRepresentationFlags.ModuleSuffix)]
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class AsyncExtensions
    {
        [Serializable]
        internal sealed class ExceptionToSomeHandler<T> : FSharpFunc<Exception, FSharpOption<FSharpAsync<T>>>
        {
            public FSharpFunc<Exception, FSharpAsync<T>> Handler;

            [DebuggerNonUserCode]
            internal ExceptionToSomeHandler(FSharpFunc<Exception, FSharpAsync<T>> handler)
            {
                this.Handler = handler;
            }

            /// <summary>
            /// Returns Some for every exception, so the handler's async is chosen for all of them
            /// and none is passed over.
            /// </summary>
            public override FSharpOption<FSharpAsync<T>> Invoke(Exception x)
            {
                return FSharpOption<FSharpAsync<T>>.Some(this.Handler.Invoke(x));
            }
        }

        [Serializable]
        internal sealed class TryWithContinuation<T> : FSharpFunc<AsyncActivation<T>, AsyncReturn>
        {
            public FSharpAsync<T> Body;

            public FSharpFunc<Exception, FSharpAsync<T>> ExceptionHandler;

            [DebuggerNonUserCode]
            internal TryWithContinuation(FSharpAsync<T> body, FSharpFunc<Exception, FSharpAsync<T>> exceptionHandler)
            {
                this.Body = body;
                this.ExceptionHandler = exceptionHandler;
            }

            public override AsyncReturn Invoke(AsyncActivation<T> x)
            {
                // A new filter wrapper is made on each call, around whatever handler the field
                // holds at that moment.
                return AsyncPrimitives.TryWith<T>(x, this.Body, new ExceptionToSomeHandler<T>(this.ExceptionHandler));
            }
        }

        [Serializable]
        internal sealed class TryFinallyContinuation<T> : FSharpFunc<AsyncActivation<T>, AsyncReturn>
        {
            public FSharpAsync<T> Body;

            public FSharpFunc<Unit, Unit> Finalizer;

            [DebuggerNonUserCode]
            internal TryFinallyContinuation(FSharpAsync<T> body, FSharpFunc<Unit, Unit> finalizer)
            {
                this.Body = body;
                this.Finalizer = finalizer;
            }

            public override AsyncReturn Invoke(AsyncActivation<T> x)
            {
                return AsyncPrimitives.TryFinally<T>(x, this.Body, this.Finalizer);
            }
        }
    }
}
