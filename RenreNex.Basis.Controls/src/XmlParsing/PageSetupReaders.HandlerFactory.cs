/*
 * Converts a curried F# handler, which takes the sender and then the event arguments, into a
 * standard EventHandler<EventArgs> delegate.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace XmlParsing;

internal static partial class PageSetupReaders
{
    [Serializable]
    internal sealed class HandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler<EventArgs>>
    {
        [DebuggerNonUserCode]
        internal HandlerFactory() : base()
        {
            
        }

        /// <summary>
        /// Each call creates a new EventInvoker around the handler, so every returned delegate is a
        /// separate object bound to that invoker's Dispatch.
        /// </summary>
        public sealed override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> aa)
        {
            return new EventHandler<EventArgs>(new EventInvoker(aa).Dispatch);
        }

        internal static readonly HandlerFactory Instance = new HandlerFactory();
    }
}
