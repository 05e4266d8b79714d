using System;
using Microsoft.FSharp.Core;

namespace XmlParsing
{
    internal static partial class AsyncHelpers
    {
        internal sealed partial class CatchContinuation<T>
        {
            /// <summary>
            /// The error goes to the binder, and the step it gives runs with the caller's
            /// continuations; an exception thrown by the binder goes to the error continuation.
            /// </summary>
            public override Unit Invoke(Exception error)
            {
                global::App.Contracts.ObservableSource<T> handler;
                try
                {
                    handler = this.Binder.Invoke(error);
                }
                catch (Exception ex)
                {
                    return this.Continuations.Item2.Invoke(ex);
                }
                return handler.fb.Invoke(this.Continuations);
            }
        }
    }
}

namespace XmlParsing
{
    internal static partial class AsyncHelpers
    {
        /// <summary>
        /// A loop step: the condition is checked before each pass and the body runs while it holds;
        /// an error of the body ends the loop through the error continuation.
        /// </summary>
        internal static global::App.Contracts.ObservableSource<Unit> Apply(FSharpFunc<Unit, bool> condition, global::App.Contracts.ObservableSource<Unit> body)
        {
            return global::App.Contracts.ObservableSource<Unit>.fc(new WhileClosure(condition, body));
        }

        internal sealed class WhileClosure : FSharpFunc<Tuple<FSharpFunc<Unit, Unit>, FSharpFunc<Exception, Unit>>, Unit>
        {
            public FSharpFunc<Unit, bool> Condition;
            public global::App.Contracts.ObservableSource<Unit> Body;

            internal WhileClosure(FSharpFunc<Unit, bool> condition, global::App.Contracts.ObservableSource<Unit> body)
            {
                this.Condition = condition;
                this.Body = body;
            }

            public override Unit Invoke(Tuple<FSharpFunc<Unit, Unit>, FSharpFunc<Exception, Unit>> continuations)
            {
                bool holds;
                try
                {
                    holds = this.Condition.Invoke(null);
                }
                catch (Exception ex)
                {
                    return continuations.Item2.Invoke(ex);
                }
                if (!holds)
                {
                    return continuations.Item1.Invoke(null);
                }
                return this.Body.fb.Invoke(new Tuple<FSharpFunc<Unit, Unit>, FSharpFunc<Exception, Unit>>(new WhileNext(this, continuations), continuations.Item2));
            }
        }

        internal sealed class WhileNext : FSharpFunc<Unit, Unit>
        {
            public WhileClosure Loop;
            public Tuple<FSharpFunc<Unit, Unit>, FSharpFunc<Exception, Unit>> Continuations;

            internal WhileNext(WhileClosure loop, Tuple<FSharpFunc<Unit, Unit>, FSharpFunc<Exception, Unit>> continuations)
            {
                this.Loop = loop;
                this.Continuations = continuations;
            }

            public override Unit Invoke(Unit unit)
            {
                return this.Loop.Invoke(this.Continuations);
            }
        }
    }
}
