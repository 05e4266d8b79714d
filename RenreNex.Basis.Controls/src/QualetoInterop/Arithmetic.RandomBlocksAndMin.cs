/*
 * Builds NumericValue expressions for simulation models: per-transact blocks whose parameters are
 * themselves expressions, plus Min and Max reductions over numeric values. Each block builder
 * turns every argument into a typed cell, then into an expression, and extracts a scalar function
 * from a transact to an Eventive result. It hands those functions to a block object and wraps that
 * block, boxed inside a cell, back into a NumericValue. Min and Max pick a result type by
 * combining the operands' tags, then fold typed cells from a seed that no operand can beat: +∞ or
 * int.MaxValue for Min, -∞ or int.MinValue for Max.
 */
using Microsoft.FSharp.Core;
using DoubleTransactFunc = Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<double>>;
using IntTransactFunc = Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<int>>;

namespace QualetoInterop;

public static partial class Arithmetic
{
    /// <summary>
    /// The bounds become DoubleTransactFunc values rather than plain doubles, so each bound can
    /// itself vary per transact or over simulated time.
    /// </summary>
    public static NumericValue RandomBlockExpression(NumericValue minimum, NumericValue maximum)
    {
        var x = ArrayOps.GetScalar<DoubleTransactFunc>(ClosureFactory.ToExpression<double>(ToDoubleCell(minimum)));
        var y = ArrayOps.GetScalar<DoubleTransactFunc>(ClosureFactory.ToExpression<double>(ToDoubleCell(maximum)));
        // The block is itself a DoubleTransactFunc, so it can be boxed and stored in a cell the
        // same way a constant would be.
        DoubleTransactFunc f = new ChainTransactDouble(x, y);
        return NumericValue.Wrap(Cell<double>.Create(Boxed<DoubleTransactFunc>.Create(f)));
    }

    /// <summary>
    /// Integer counterpart of RandomBlockExpression: both bounds pass through ToIntCell and the
    /// result is a Cell&lt;int&gt;, so it is tagged as an integer value.
    /// </summary>
    public static NumericValue RandomIntBlockExpression(NumericValue minimum, NumericValue maximum)
    {
        var x = ArrayOps.GetScalar<IntTransactFunc>(ClosureFactory.ToExpression<int>(ToIntCell(minimum)));
        var y = ArrayOps.GetScalar<IntTransactFunc>(ClosureFactory.ToExpression<int>(ToIntCell(maximum)));
        IntTransactFunc f = new TransactIntEventive(x, y);
        return NumericValue.Wrap(Cell<int>.Create(Boxed<IntTransactFunc>.Create(f)));
    }

    /// <summary>
    /// Arguments reach TransactDoubleSelectorBuilder in the order minimum, mode, maximum; the mode
    /// is held in the local named mean.
    /// </summary>
    public static NumericValue TriangularBlockExpression(NumericValue minimum, NumericValue mode, NumericValue maximum)
    {
        var min = ArrayOps.GetScalar<DoubleTransactFunc>(ClosureFactory.ToExpression<double>(ToDoubleCell(minimum)));
        var mean = ArrayOps.GetScalar<DoubleTransactFunc>(ClosureFactory.ToExpression<double>(ToDoubleCell(mode)));
        var max = ArrayOps.GetScalar<DoubleTransactFunc>(ClosureFactory.ToExpression<double>(ToDoubleCell(maximum)));
        DoubleTransactFunc f = new TransactDoubleSelectorBuilder(min, mean, max);
        return NumericValue.Wrap(Cell<double>.Create(Boxed<DoubleTransactFunc>.Create(f)));
    }

    /// <summary>
    /// The deviation is converted exactly like the mean, so it too is evaluated per transact rather
    /// than fixed at build time.
    /// </summary>
    public static NumericValue NormalBlockExpression(NumericValue mean, NumericValue deviation)
    {
        var x = ArrayOps.GetScalar<DoubleTransactFunc>(ClosureFactory.ToExpression<double>(ToDoubleCell(mean)));
        var dev = ArrayOps.GetScalar<DoubleTransactFunc>(ClosureFactory.ToExpression<double>(ToDoubleCell(deviation)));
        DoubleTransactFunc f = new EventiveTransactFunction(x, dev);
        return NumericValue.Wrap(Cell<double>.Create(Boxed<DoubleTransactFunc>.Create(f)));
    }

    /// <summary>
    /// Only one parameter is converted, and the resulting block produces a double.
    /// </summary>
    public static NumericValue ExponentialBlockExpression(NumericValue mean)
    {
        var x = ArrayOps.GetScalar<DoubleTransactFunc>(ClosureFactory.ToExpression<double>(ToDoubleCell(mean)));
        DoubleTransactFunc f = new ExponentialBlock(x);
        return NumericValue.Wrap(Cell<double>.Create(Boxed<DoubleTransactFunc>.Create(f)));
    }

    /// <summary>
    /// The mean is converted as a double but the shape goes through ToIntCell, so a fractional
    /// shape is handled by that integer conversion before reaching ErlangBlock.
    /// </summary>
    public static NumericValue ErlangBlockExpression(NumericValue mean, NumericValue shape)
    {
        var x = ArrayOps.GetScalar<DoubleTransactFunc>(ClosureFactory.ToExpression<double>(ToDoubleCell(mean)));
        var n = ArrayOps.GetScalar<IntTransactFunc>(ClosureFactory.ToExpression<int>(ToIntCell(shape)));
        DoubleTransactFunc f = new ErlangBlock(x, n);
        return NumericValue.Wrap(Cell<double>.Create(Boxed<DoubleTransactFunc>.Create(f)));
    }

    /// <summary>
    /// Takes a double mean but builds an IntTransactFunc, so the returned value is an integer cell
    /// even though its input is a double.
    /// </summary>
    public static NumericValue PoissonBlockExpression(NumericValue mean)
    {
        var x = ArrayOps.GetScalar<DoubleTransactFunc>(ClosureFactory.ToExpression<double>(ToDoubleCell(mean)));
        IntTransactFunc f = new PoissonBlock(x);
        return NumericValue.Wrap(Cell<int>.Create(Boxed<IntTransactFunc>.Create(f)));
    }

    /// <summary>
    /// Mixes types: the probability is a double function and the trial count an int function, while
    /// the result is an integer cell.
    /// </summary>
    public static NumericValue BinomialBlockExpression(NumericValue probability, NumericValue trials)
    {
        var prob = ArrayOps.GetScalar<DoubleTransactFunc>(ClosureFactory.ToExpression<double>(ToDoubleCell(probability)));
        var n = ArrayOps.GetScalar<IntTransactFunc>(ClosureFactory.ToExpression<int>(ToIntCell(trials)));
        IntTransactFunc f = new BinomialBlock(prob, n);
        return NumericValue.Wrap(Cell<int>.Create(Boxed<IntTransactFunc>.Create(f)));
    }

    /// <summary>
    /// Forwards to SimulationCatalog on every read, so callers receive whatever parameter object
    /// the catalog holds at that moment.
    /// </summary>
    public static NumericValue RunIndex
    {
        get
        {
            return SimulationCatalog.RunIndexParameter;
        }
    }

    /// <summary>
    /// Like RunIndex, this reads the catalog each time instead of keeping a copy here.
    /// </summary>
    public static NumericValue RunCount
    {
        get
        {
            return SimulationCatalog.RunCountParameter;
        }
    }

    /// <summary>
    /// Reduces an array of numeric values to one value whose type comes from the combined tags of
    /// the operands.
    /// </summary>
    public static NumericValue Min(NumericValue[] values)
    {
        // An empty array yields +∞ as a double cell, so Min of nothing is a double even when an
        // integer might be expected.
        if (values.Length == 0)
        {
            return NumericValue.Wrap(Cell<double>.Create(Boxed<double>.Create(double.PositiveInfinity)));
        }
        // With one operand no pairwise combining is needed; the value is lifted with a seed, so an
        // array operand is reduced across its elements.
        if (values.Length == 1)
        {
            var value = values[0];
            switch (value.Tag)
            {
                // An Integer operand goes through ToIntCell, while an IntValue passes its Item
                // straight through; each case pairs a different function instance with the seed
                // int.MaxValue.
                case NumericValue.Tags.Integer:
                    return NumericValue.Wrap(ClosureFactory.LiftBinaryWithSeed<int, int>(MinIntHolder.Instance, int.MaxValue, ToIntCell(values[0])));
                case NumericValue.Tags.IntValue:
                    return NumericValue.Wrap(ClosureFactory.LiftBinaryWithSeed<int, int>(MinIntBlockFunc.Instance, int.MaxValue, ((NumericValue.IntValue)value).Item));
                case NumericValue.Tags.DoubleValue:
                    return NumericValue.Wrap(ClosureFactory.LiftBinaryWithSeed<double, double>(MinDoubleFunc.Instance, double.PositiveInfinity, ((NumericValue.DoubleValue)value).Item));
                // Any other tag cannot be reduced, so it fails here rather than yielding a
                // default.
                default:
                    throw new NumericException("Expected a numeric value or array.");
            }
        }
        // This pairwise pass exists only to learn the result type: just combined.Tag is read
        // afterwards, and the result is rebuilt from the original values.
        var combine = OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue>.Adapt(MinExprFunc.Instance);
        var combined = values[0];
        for (var j = 1; j < values.Length; j++)
        {
            combined = combine.Invoke(combined, values[j]);
        }
        // If the combined tag matches none of the three numeric tags, the default branch throws,
        // even when each operand was numeric on its own.
        switch (combined.Tag)
        {
            case NumericValue.Tags.Integer:
            {
                // Every operand becomes an int cell, including any whose own tag differed from the
                // combined tag.
                var cells = new Cell<int>[values.Length];
                for (var i = 0; i < cells.Length; i++)
                {
                    cells[i] = ToIntCell(values[i]);
                }
                FSharpFunc<int, FSharpFunc<int, int>> op = MinIntOperatorC.Instance;
                var fold = OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>.Adapt(new LiftedIntMinOperator(op));
                // The fold starts from int.MaxValue; for cells c0, c1 it computes fold(fold(seed,
                // c0), c1), so the seed takes part in every result.
                var result = Cell<int>.Create(Boxed<int>.Create(int.MaxValue));
                for (var i = 0; i < cells.Length; i++)
                {
                    result = fold.Invoke(result, cells[i]);
                }
                return NumericValue.Wrap(result);
            }
            // Same fold as the Integer branch, but it uses the D operator and the B lifting class.
            case NumericValue.Tags.IntValue:
            {
                var cells = new Cell<int>[values.Length];
                for (var i = 0; i < cells.Length; i++)
                {
                    cells[i] = ToIntCell(values[i]);
                }
                FSharpFunc<int, FSharpFunc<int, int>> op = MinIntOperatorD.Instance;
                var fold = OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>.Adapt(new LiftedIntMinOperatorB(op));
                var result = Cell<int>.Create(Boxed<int>.Create(int.MaxValue));
                for (var i = 0; i < cells.Length; i++)
                {
                    result = fold.Invoke(result, cells[i]);
                }
                return NumericValue.Wrap(result);
            }
            case NumericValue.Tags.DoubleValue:
            {
                var cells = new Cell<double>[values.Length];
                for (var i = 0; i < cells.Length; i++)
                {
                    cells[i] = ToDoubleCell(values[i]);
                }
                FSharpFunc<double, FSharpFunc<double, double>> op = MinDoubleOperatorB.Instance;
                var fold = OptimizedClosures.FSharpFunc<Cell<double>, Cell<double>, Cell<double>>.Adapt(new LiftedDoubleMinOperator(op));
                var result = Cell<double>.Create(Boxed<double>.Create(double.PositiveInfinity));
                for (var i = 0; i < cells.Length; i++)
                {
                    result = fold.Invoke(result, cells[i]);
                }
                return NumericValue.Wrap(result);
            }
            // Reached when combining produced a non-numeric tag.
            default:
                throw new NumericException("Expected numeric operands.");
        }
    }

    /// <summary>
    /// The seeds are int.MinValue and double.NegativeInfinity, and the operators are the Max
    /// variants.
    /// </summary>
    public static NumericValue Max(NumericValue[] values)
    {
        // An empty array yields -∞ as a double cell, mirroring Min's +∞.
        if (values.Length == 0)
        {
            return NumericValue.Wrap(Cell<double>.Create(Boxed<double>.Create(double.NegativeInfinity)));
        }
        // Single operand: it is lifted with the seed int.MinValue or -∞, chosen by the same tag
        // cases as in Min.
        if (values.Length == 1)
        {
            var value = values[0];
            switch (value.Tag)
            {
                case NumericValue.Tags.Integer:
                    return NumericValue.Wrap(ClosureFactory.LiftBinaryWithSeed<int, int>(MaxIntHolder.Instance, int.MinValue, ToIntCell(values[0])));
                case NumericValue.Tags.IntValue:
                    return NumericValue.Wrap(ClosureFactory.LiftBinaryWithSeed<int, int>(MaxIntBlockFunc.Instance, int.MinValue, ((NumericValue.IntValue)value).Item));
                case NumericValue.Tags.DoubleValue:
                    return NumericValue.Wrap(ClosureFactory.LiftBinaryWithSeed<double, double>(MaxDoubleFunc.Instance, double.NegativeInfinity, ((NumericValue.DoubleValue)value).Item));
                default:
                    throw new NumericException("Expected a numeric value or array.");
            }
        }
        // As in Min, this pass only decides the branch via combined.Tag; the returned value comes
        // from the fold below.
        var combine = OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue>.Adapt(MaxExprFunc.Instance);
        var combined = values[0];
        for (var j = 1; j < values.Length; j++)
        {
            combined = combine.Invoke(combined, values[j]);
        }
        switch (combined.Tag)
        {
            // Integer result: every value is converted with ToIntCell and folded with the C
            // operator, starting from int.MinValue.
            case NumericValue.Tags.Integer:
            {
                var cells = new Cell<int>[values.Length];
                for (var i = 0; i < cells.Length; i++)
                {
                    cells[i] = ToIntCell(values[i]);
                }
                FSharpFunc<int, FSharpFunc<int, int>> op = MaxIntOperatorC.Instance;
                var fold = OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>.Adapt(new LiftedIntMinOperatorC(op));
                // Starting from int.MinValue lets the first operand replace the seed; for 4 and 9
                // the fold evaluates op(op(int.MinValue, 4), 9).
                var result = Cell<int>.Create(Boxed<int>.Create(int.MinValue));
                for (var i = 0; i < cells.Length; i++)
                {
                    result = fold.Invoke(result, cells[i]);
                }
                return NumericValue.Wrap(result);
            }
            // IntValue result: this branch pairs the D operator with LiftedIntMaxOperator.
            case NumericValue.Tags.IntValue:
            {
                var cells = new Cell<int>[values.Length];
                for (var i = 0; i < cells.Length; i++)
                {
                    cells[i] = ToIntCell(values[i]);
                }
                FSharpFunc<int, FSharpFunc<int, int>> op = MaxIntOperatorD.Instance;
                var fold = OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>.Adapt(new LiftedIntMaxOperator(op));
                var result = Cell<int>.Create(Boxed<int>.Create(int.MinValue));
                for (var i = 0; i < cells.Length; i++)
                {
                    result = fold.Invoke(result, cells[i]);
                }
                return NumericValue.Wrap(result);
            }
            case NumericValue.Tags.DoubleValue:
            {
                var cells = new Cell<double>[values.Length];
                for (var i = 0; i < cells.Length; i++)
                {
                    cells[i] = ToDoubleCell(values[i]);
                }
                FSharpFunc<double, FSharpFunc<double, double>> op = MaxDoubleOperatorB.Instance;
                var fold = OptimizedClosures.FSharpFunc<Cell<double>, Cell<double>, Cell<double>>.Adapt(new LiftedDoubleMaxOperator(op));
                var result = Cell<double>.Create(Boxed<double>.Create(double.NegativeInfinity));
                for (var i = 0; i < cells.Length; i++)
                {
                    result = fold.Invoke(result, cells[i]);
                }
                return NumericValue.Wrap(result);
            }
            // Thrown when the combined tag is not one of the three numeric tags.
            default:
                throw new NumericException("Expected numeric operands.");
        }
    }
}
