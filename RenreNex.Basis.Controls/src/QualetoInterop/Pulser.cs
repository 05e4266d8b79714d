/*
 * Static helpers that read the block cell held by each BlockSourceNode and pass it to
 * ClosureFactory, either wrapping the result as a new BlockSourceNode or returning a Cell<int> or
 * an int. The methods keep no state of their own, so they can be called in any order.
 */
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
  // -------------------------
  // Block Translation Logic
  // -------------------------

  [RequireQualifiedAccess]
  public static class Pulser
  {
    /// <summary>
    /// Получить соответствующий блок.
    /// </summary>
    public static Cell<Block<Transact<FSharpMap<string, object>>, Unit>> GetBlock(BlockSourceNode x)
    {
      return x.block;
    }

    /// <summary>
    /// Собрать массив элементов.
    /// </summary>
    public static BlockSourceNode Sequence(int x, BlockSourceNode[] y)
    {
      // Sequence rejects an empty array before any ClosureFactory call, so ReduceChoiceArray never
      // receives zero blocks; a null array fails here on Length.
      if (y.Length == 0)
      {
        throw new NumericException("The array has zero length.");
      }
      // Each node is projected to its block cell in input order, so three nodes yield a
      // three-element cell array passed along with x.
      return BlockSourceNode.Create(ClosureFactory.ReduceChoiceArray(x, y.Select(node => node.block).ToArray()));
    }

    public static BlockSourceNode Attach(BlockSourceNode x, Cell<int> y)
    {
      Cell<Block<Transact<FSharpMap<string, object>>, Unit>> z = x.block;
      // The cell is turned into a block with ToBlock and rebuilt as a cell with FromBlock before
      // ApplyAll uses it.
      Cell<Block<Transact<FSharpMap<string, object>>, Unit>> aa = Cell<Block<Transact<FSharpMap<string, object>>, Unit>>.FromBlock(ClosureFactory.ToBlock(z));
      // Attach(x, c) behaves the same as AttachAll(x, new[]{c}).
      return BlockSourceNode.Create(ClosureFactory.ApplyAll(aa, new Cell<int>[]{y}));
    }

    public static BlockSourceNode AttachAll(BlockSourceNode x, Cell<int>[] y)
    {
      Cell<Block<Transact<FSharpMap<string, object>>, Unit>> z = x.block;
      Cell<Block<Transact<FSharpMap<string, object>>, Unit>> aa = Cell<Block<Transact<FSharpMap<string, object>>, Unit>>.FromBlock(ClosureFactory.ToBlock(z));
      // Unlike Sequence, no length check is made on y here.
      return BlockSourceNode.Create(ClosureFactory.ApplyAll(aa, y));
    }

    public static Cell<int> CountOf(BlockSourceNode x)
    {
      return ClosureFactory.CaseIndex(x.block);
    }

    public static Cell<int> TakeFirst(BlockSourceNode x, int y)
    {
      return ClosureFactory.ApplyIndexed(x.block, y);
    }

    public static Cell<int> Status(BlockSourceNode x)
    {
      return ClosureFactory.EvaluateToInt(x.block);
    }

    public static Cell<int> Skip(BlockSourceNode x, int y)
    {
      return ClosureFactory.ApplyIndexedDeferred(x.block, y);
    }

    public static Cell<int> IndexOf(BlockSourceNode x)
    {
      return ClosureFactory.EvaluateToIntLazy(x.block);
    }

    public static Cell<int> Priority(BlockSourceNode x, int y)
    {
      return ClosureFactory.ApplyIndexedLazy(x.block, y);
    }

    public static int Mode(BlockSourceNode x)
    {
      // Mode is the only method here returning a plain int rather than a Cell<int>.
      return ClosureFactory.ExtractValue(x.block);
    }
  }
}
