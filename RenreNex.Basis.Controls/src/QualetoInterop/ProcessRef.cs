/*
 * Holds one boxed block whose transacts carry string-keyed maps and whose result is Unit. The
 * block is set once at construction and never replaced, because the field is readonly.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    /// <summary>
    /// A block value that ends the transact's way: one block or an array of blocks.
    /// </summary>
    [Serializable]
    public sealed class ProcessRef
    {
        internal readonly Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> block;

        internal ProcessRef(Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> x)
        {
            block = x;
        }

        /// <summary>
        /// Create and Of both just call the internal constructor, so either factory gives the same
        /// wrapper. The block is stored as given, with no null check.
        /// </summary>
        public static ProcessRef Create(Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> x) => new ProcessRef(x);

        public static ProcessRef Of(Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> x) => new ProcessRef(x);

        /// <summary>
        /// Value and the five properties below it all return the same stored field, so any of them
        /// can be used in place of another.
        /// </summary>
        public Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> Value => block;

        public Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> Block => block;

        public Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> BlockSlot => block;

        public Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> DeferredBlock => block;

        public Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> ExitBlock => block;

        public Boxed<Block<Transact<FSharpMap<string, object>>, Unit>> UnlinkBlock => block;
    }
}
