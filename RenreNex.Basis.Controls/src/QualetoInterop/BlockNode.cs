/*
 * Holds one boxed block whose input and output are both transacts carrying a string-keyed property
 * map. Create and Of build the same wrapper, and Value and InnerBlock both return the stored
 * block, which cannot change after construction.
 */
using System;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    /// <summary>
    /// A block value that passes the transact on: one block or an array of blocks.
    /// </summary>
    [Serializable]
    public sealed class BlockNode
    {
        /// <summary>
        /// Readonly, so the block is fixed for the life of the node.
        /// </summary>
        internal readonly Boxed<Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>> block;

        internal BlockNode(Boxed<Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>> x)
        {
            block = x;
        }

        public static BlockNode Create(Boxed<Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>> x) => new BlockNode(x);

        public static BlockNode Of(Boxed<Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>> x) => new BlockNode(x);

        public Boxed<Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>> Value => block;

        public Boxed<Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>> InnerBlock => block;
    }
}
