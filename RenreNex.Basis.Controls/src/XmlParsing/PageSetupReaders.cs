/*
 * F# closure classes that link event handlers to a SettingsControl: two of them pass a handler on
 * to a method of their target, and one adapts a curried function to the .NET sender-and-args
 * delegate shape.
 */
using App.Bases;
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace XmlParsing;

internal static partial class PageSetupReaders
{
    /// <summary>
    /// Passes the received handler unchanged to Target.C and returns unit as null.
    /// </summary>
    [Serializable]
    internal sealed class EventForwarder : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public SettingsControl Target;

        [DebuggerNonUserCode]
        internal EventForwarder(SettingsControl aa) : base()
        {
            Target = aa;
        }

        public override Unit Invoke(EventHandler<EventArgs> aa)
        {
            Target.C(aa);
            return null!;
        }
    }

    /// <summary>
    /// Same shape as EventForwarder, but it calls Target.c instead.
    /// </summary>
    [Serializable]
    internal sealed class DetachForwarder : FSharpFunc<EventHandler<EventArgs>, Unit>
    {
        public SettingsControl Target;

        [DebuggerNonUserCode]
        internal DetachForwarder(SettingsControl aa) : base()
        {
            Target = aa;
        }

        public override Unit Invoke(EventHandler<EventArgs> aa)
        {
            Target.c(aa);
            return null!;
        }
    }

    [Serializable]
    internal sealed class EventInvoker
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> Handler;

        public EventInvoker(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> aa) : base()
        {
            Handler = aa;
        }

        /// <summary>
        /// Calls the stored curried handler with the sender first and the arguments second, and
        /// discards its unit result.
        /// </summary>
        internal void Dispatch(object aa, EventArgs ab)
        {
            FSharpFunc<object, EventArgs>.InvokeFast(Handler, aa, ab);
        }
    }
}
