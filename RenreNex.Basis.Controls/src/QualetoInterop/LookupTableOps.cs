using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;

namespace QualetoInterop;

/// <summary>
/// Operations on a value that holds a lookup table or a stepwise lookup table.
/// </summary>
public static class LookupTableOps
{
    /// <summary>
    /// Gets the lookup table. Throws an error if the type is incompatible.
    /// </summary>
    public static Boxed<Table> AsLookupTable(Cell2 x)
    {
        if (x is Cell2.StepwiseLookupValue)
            throw new NumericException("Expected to see a lookup table.");
        else
            return ((Cell2.LookupTableValue)x).yi;
    }

    /// <summary>
    /// Gets the stepwise lookup table. Throws an error if the type is incompatible.
    /// </summary>
    public static Boxed<Table> AsStepwiseTable(Cell2 x)
    {
        if (x is Cell2.LookupTableValue)
            throw new NumericException("Expected to see a stepwise lookup table.");
        else
            return ((Cell2.StepwiseLookupValue)x).yj;
    }

    /// <summary>
    /// Combines the function values. Throws an error if the function types are incompatible.
    /// </summary>
    internal static Cell2 Combine(Cell2 x, Cell2 y)
    {
        // Anything that is not stepwise is treated as a plain lookup table, here and in the
        // methods below.
        if (x is Cell2.StepwiseLookupValue)
        {
            if (y is Cell2.StepwiseLookupValue)
                return x;
        }
        else
        {
            if (y is Cell2.LookupTableValue)
                return x;
        }

        // Reached only when exactly one argument is stepwise.
        throw new NumericException("Cannot combine values of different types.");
    }

    /// <summary>
    /// Gets the function value with the specified index.
    /// </summary>
    public static Cell2 Delay(Cell2 x, int i)
    {
        if (x is Cell2.StepwiseLookupValue)
        {
            Boxed<Table> table = ((Cell2.StepwiseLookupValue)x).yj;
            // The lower-case constructor rebuilds a stepwise value and the upper-case one below
            // rebuilds a lookup value, so indexing keeps the kind.
            return Cell2.NewStepwiseLookupValue(ArrayOps.GetElement<Table>(table, i));
        }
        else
        {
            Boxed<Table> table = ((Cell2.LookupTableValue)x).yi;
            return Cell2.Create(ArrayOps.GetElement<Table>(table, i));
        }
    }

    /// <summary>
    /// Gets the function value in the specified point.
    /// </summary>
    public static Cell<double> Interpolate(Cell2 x, Cell<double> xc)
    {
        if (x is Cell2.StepwiseLookupValue)
            return ClosureFactory.LookupTableStepwise(((Cell2.StepwiseLookupValue)x).yj, xc);
        else
            return ClosureFactory.LookupTableValue(((Cell2.LookupTableValue)x).yi, xc);
    }

    /// <summary>
    /// Gets the points count.
    /// </summary>
    public static int Count(Cell2 x)
    {
        if (x is Cell2.StepwiseLookupValue)
            return ArrayOps.GetCount<Table>(((Cell2.StepwiseLookupValue)x).yj);
        else
            return ArrayOps.GetCount<Table>(((Cell2.LookupTableValue)x).yi);
    }

    internal static Cell2 ZipTables(int n, Cell2[] lst, Unit unit = null)
    {
        // Reduce checks every adjacent pair through Combine, so a mix of lookup and stepwise
        // values throws before any table is read. An empty array also throws, because Reduce needs
        // at least one element.
        Cell2 a = ArrayModule.Reduce<Cell2>(CombineFunction.Instance, lst);

        Boxed<Table>[] array = new Boxed<Table>[lst.Length];
        // After a successful reduce every element has the same kind as the result, so the cast
        // helpers below cannot fail on the kind.
        if (a is Cell2.StepwiseLookupValue)
        {
            for (int i = 0; i < array.Length; ++i)
                array[i] = AsStepwiseTable(lst[i]);

            // The result keeps the stepwise kind of its inputs, built with the lower-case
            // constructor.
            return Cell2.NewStepwiseLookupValue(ArrayOps.CombineAll<Table>(n, array));
        }
        else
        {
            for (int i = 0; i < array.Length; ++i)
                array[i] = AsLookupTable(lst[i]);

            return Cell2.Create(ArrayOps.CombineAll<Table>(n, array));
        }
    }

    /// <summary>
    /// Applies the indices from term[i] to the end, one level at a time. For example, term {2, 0}
    /// with i = 0 takes element 2 and then element 0 of that result. When i equals term.Length,
    /// qout is returned unchanged.
    /// </summary>
    internal static Cell2 FoldDelays(int[] term, int i, Cell2 qout)
    {
        while (i != term.Length)
        {
            qout = Delay(qout, term[i]);
            ++i;
        }

        return qout;
    }

    [System.Serializable]
    internal sealed class CombineFunction : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Cell2, Cell2, Cell2>
    {
        /// <summary>
        /// The closure is stateless, so one shared instance serves every reduce.
        /// </summary>
        internal static readonly CombineFunction Instance = new CombineFunction();

        internal CombineFunction()
        {
        }

        public override Cell2 Invoke(Cell2 x, Cell2 y)
        {
            return Combine(x, y);
        }
    }
}
