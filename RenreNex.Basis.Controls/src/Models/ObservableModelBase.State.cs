/*
 * Holds part of an observable model's state: an optional state source of type
 * Interaction.ParentDescriptor (through the StateSource alias), seven F# events over EventArgs,
 * three flags and a cursor, all internal so other code in the assembly reads and sets them.
 */
namespace Models
{
    using System;
    using Avalonia.Input;
    using Microsoft.FSharp.Control;
    using Microsoft.FSharp.Core;
    using StateSource = Interaction.ParentDescriptor;

    public abstract partial class ObservableModelBase
    {
        /// <summary>
        /// Left unset it is null, which F# reads as None, so the model starts with no state source.
        /// </summary>
        internal FSharpOption<StateSource> ew;
        /// <summary>
        /// Each event object is made with the instance, so handlers can be added through its
        /// Publish before anything triggers it.
        /// </summary>
        internal FSharpEvent<EventHandler<EventArgs>, EventArgs> ex = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
        internal FSharpEvent<EventHandler<EventArgs>, EventArgs> ey = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
        internal FSharpEvent<EventHandler<EventArgs>, EventArgs> ez = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
        internal FSharpEvent<EventHandler<EventArgs>, EventArgs> fa = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
        internal FSharpEvent<EventHandler<EventArgs>, EventArgs> fb = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
        internal FSharpEvent<EventHandler<EventArgs>, EventArgs> fc = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
        internal FSharpEvent<EventHandler<EventArgs>, EventArgs> fd = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
        internal bool fe;
        /// <summary>
        /// These two flags start true, while fe starts false.
        /// </summary>
        internal bool ff = true;
        internal bool fg = true;
        internal Cursor fh;
    }
}
