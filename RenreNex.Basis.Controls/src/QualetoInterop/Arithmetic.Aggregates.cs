/*
 * Implements the aggregate and unary arithmetic entry points over NumericValue, a tagged union
 * whose Tag decides how each case is unpacked into a Cell<int> or Cell<double>. Sum and Product
 * follow the same pattern. An empty array yields a double identity, and a single value is lifted
 * with an identity seed. Several values are first combined pairwise to pick the result kind, then
 * converted to cells and folded from the identity. Mean reuses Sum and applies a function built
 * from a count, CreateResultSource maps each tag to a matching result-source factory, and Lifting
 * and Negate handle the three numeric tags and reject the rest.
 */
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;

namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        [global::Microsoft.FSharp.Core.CompilationSourceName("sum")]
        public static NumericValue Sum(NumericValue[] values)
        {
            // An empty input has no element to fix the result kind, so it returns a double 0.0
            // cell; an empty sum is therefore a double, not an int.
            if (values.Length == 0)
            {
                return NumericValue.Wrap(Cell<double>.Of(Boxed<double>.Of(0.0)));
            }
            else if (values.Length == 1)
            {
                NumericValue value = values[0];
                // A single argument is handled on its own. Tag 1 is converted with ToIntCell, tags
                // 3 and 4 are unpacked by cast, and the add operator for that type is lifted with
                // seed 0 over the cell through ClosureFactory.LiftBinaryWithSeed.
                switch (value.Tag)
                {
                    case 1:
                        return NumericValue.Wrap(ClosureFactory.LiftBinaryWithSeed<int, int>(AddIntOperatorA.Instance, 0, ToIntCell(value)));
                    case 3:
                        return NumericValue.Wrap(ClosureFactory.LiftBinaryWithSeed<int, int>(AddIntOperatorB.Instance, 0, ((NumericValue.IntValue)value).Item));
                    case 4:
                        return NumericValue.Wrap(ClosureFactory.LiftBinaryWithSeed<double, double>(AddDoubleOperatorA.Instance, 0.0, ((NumericValue.DoubleValue)value).Item));
                    default:
                        // Any other tag, including the string, stats and list cases seen in
                        // CreateResultSource, ends here as an exception rather than a zero.
                        throw new NumericException("Expected a numeric value or array.");
                }
            }
            else
            {
                // This pairwise fold only decides the result kind. The Tag of combined picks which
                // branch below converts and adds the original values, and combined itself is never
                // added into the total.
                OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue> combine =
                    OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue>.Adapt(MinGenericOperatorC.Instance);
                // Seeding with values[0] and starting the loop at 1 folds n values with n - 1
                // calls; two values need a single call.
                NumericValue combined = values[0];
                for (int i = 1; i < values.Length; i++)
                {
                    combined = combine.Invoke(combined, values[i]);
                }
                switch (combined.Tag)
                {
                    case 1:
                        {
                            // Every original value, not combined, is converted with ToIntCell, so
                            // each one has to convert to an int cell for this branch to finish.
                            Cell<int>[] cells = new Cell<int>[values.Length];
                            for (int i = 0; i < values.Length; i++)
                            {
                                cells[i] = ToIntCell(values[i]);
                            }
                            OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>> add =
                                OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>.Adapt(new LiftedIntAddOperator(AddIntOperatorC.Instance));
                            // The fold starts from a boxed 0 and visits every cell once, so for
                            // cells a, b, c the result is add(add(add(0, a), b), c).
                            Cell<int> total = Cell<int>.Of(Boxed<int>.Of(0));
                            for (int i = 0; i < cells.Length; i++)
                            {
                                total = add.Invoke(total, cells[i]);
                            }
                            return NumericValue.Wrap(total);
                        }
                    case 3:
                        {
                            // Same steps as the tag 1 branch, except the add operator is
                            // LiftedIntAddOperatorB wrapped around AddIntOperatorD.
                            Cell<int>[] cells = new Cell<int>[values.Length];
                            for (int i = 0; i < values.Length; i++)
                            {
                                cells[i] = ToIntCell(values[i]);
                            }
                            OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>> add =
                                OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>.Adapt(new LiftedIntAddOperatorB(AddIntOperatorD.Instance));
                            Cell<int> total = Cell<int>.Of(Boxed<int>.Of(0));
                            for (int i = 0; i < cells.Length; i++)
                            {
                                total = add.Invoke(total, cells[i]);
                            }
                            return NumericValue.Wrap(total);
                        }
                    case 4:
                        {
                            Cell<double>[] cells = new Cell<double>[values.Length];
                            for (int i = 0; i < values.Length; i++)
                            {
                                cells[i] = ToDoubleCell(values[i]);
                            }
                            OptimizedClosures.FSharpFunc<Cell<double>, Cell<double>, Cell<double>> add =
                                OptimizedClosures.FSharpFunc<Cell<double>, Cell<double>, Cell<double>>.Adapt(new LiftedDoubleAddOperator(AddDoubleOperatorB.Instance));
                            Cell<double> total = Cell<double>.Of(Boxed<double>.Of(0.0));
                            for (int i = 0; i < cells.Length; i++)
                            {
                                total = add.Invoke(total, cells[i]);
                            }
                            return NumericValue.Wrap(total);
                        }
                    default:
                        // Reached when the pairwise combination yields a tag other than 1, 3 or 4;
                        // no value is converted to a cell in that case.
                        throw new NumericException("Expected numeric operands.");
                }
            }
        }

        [global::Microsoft.FSharp.Core.CompilationSourceName("prod")]
        public static NumericValue Product(NumericValue[] values)
        {
            // Mirrors Sum with 1 as the identity: an empty product is a double 1.0 cell.
            if (values.Length == 0)
            {
                return NumericValue.Wrap(Cell<double>.Of(Boxed<double>.Of(1.0)));
            }
            else if (values.Length == 1)
            {
                NumericValue value = values[0];
                // A single argument is lifted with seed 1 and the multiply operator matching its
                // tag, with tag 1 first converted by ToIntCell.
                switch (value.Tag)
                {
                    case 1:
                        return NumericValue.Wrap(ClosureFactory.LiftBinaryWithSeed<int, int>(MultiplyIntOperatorA.Instance, 1, ToIntCell(value)));
                    case 3:
                        return NumericValue.Wrap(ClosureFactory.LiftBinaryWithSeed<int, int>(MultiplyIntOperatorB.Instance, 1, ((NumericValue.IntValue)value).Item));
                    case 4:
                        return NumericValue.Wrap(ClosureFactory.LiftBinaryWithSeed<double, double>(MultiplyDoubleOperatorA.Instance, 1.0, ((NumericValue.DoubleValue)value).Item));
                    default:
                        throw new NumericException("Expected a numeric value or array.");
                }
            }
            else
            {
                // As in Sum, this fold only chooses the result kind from the combined Tag; the
                // multiplication itself runs over the converted cells below.
                OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue> combine =
                    OptimizedClosures.FSharpFunc<NumericValue, NumericValue, NumericValue>.Adapt(MinGenericOperatorD.Instance);
                NumericValue combined = values[0];
                for (int i = 1; i < values.Length; i++)
                {
                    combined = combine.Invoke(combined, values[i]);
                }
                switch (combined.Tag)
                {
                    case 1:
                        {
                            Cell<int>[] cells = new Cell<int>[values.Length];
                            for (int i = 0; i < values.Length; i++)
                            {
                                cells[i] = ToIntCell(values[i]);
                            }
                            OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>> multiply =
                                OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>.Adapt(new LiftedIntMultiplyOperator(MultiplyIntOperatorC.Instance));
                            // Starting the fold at 1 means that for cells a, b, c the chain is
                            // multiply(multiply(multiply(1, a), b), c).
                            Cell<int> total = Cell<int>.Of(Boxed<int>.Of(1));
                            for (int i = 0; i < cells.Length; i++)
                            {
                                total = multiply.Invoke(total, cells[i]);
                            }
                            return NumericValue.Wrap(total);
                        }
                    case 3:
                        {
                            Cell<int>[] cells = new Cell<int>[values.Length];
                            for (int i = 0; i < values.Length; i++)
                            {
                                cells[i] = ToIntCell(values[i]);
                            }
                            OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>> multiply =
                                OptimizedClosures.FSharpFunc<Cell<int>, Cell<int>, Cell<int>>.Adapt(new LiftedIntMultiplyOperatorB(MultiplyIntOperatorD.Instance));
                            // Same as the tag 1 branch apart from the operator,
                            // LiftedIntMultiplyOperatorB around MultiplyIntOperatorD.
                            Cell<int> total = Cell<int>.Of(Boxed<int>.Of(1));
                            for (int i = 0; i < cells.Length; i++)
                            {
                                total = multiply.Invoke(total, cells[i]);
                            }
                            return NumericValue.Wrap(total);
                        }
                    case 4:
                        {
                            Cell<double>[] cells = new Cell<double>[values.Length];
                            for (int i = 0; i < values.Length; i++)
                            {
                                cells[i] = ToDoubleCell(values[i]);
                            }
                            OptimizedClosures.FSharpFunc<Cell<double>, Cell<double>, Cell<double>> multiply =
                                OptimizedClosures.FSharpFunc<Cell<double>, Cell<double>, Cell<double>>.Adapt(new LiftedDoubleMultiplyOperator(MultiplyDoubleOperatorB.Instance));
                            Cell<double> total = Cell<double>.Of(Boxed<double>.Of(1.0));
                            for (int i = 0; i < cells.Length; i++)
                            {
                                total = multiply.Invoke(total, cells[i]);
                            }
                            return NumericValue.Wrap(total);
                        }
                    default:
                        throw new NumericException("Expected numeric operands.");
                }
            }
        }

        [global::Microsoft.FSharp.Core.CompilationSourceName("mean")]
        public static NumericValue Mean(NumericValue[] values)
        {
            // An empty mean returns 0.0 directly, so no count-based function is ever built for
            // zero arguments.
            if (values.Length == 0)
            {
                return NumericValue.Wrap(Cell<double>.Of(Boxed<double>.Of(0.0)));
            }
            else if (values.Length == 1)
            {
                // With one argument the count comes from Card(values[0]) rather than the argument
                // count of 1. A Card result of 0 is passed to DivideDoubleByIntFunc as it stands.
                Cell<double> total = ToDoubleCell(Sum(values));
                int count = Card(values[0]);
                return NumericValue.Wrap(ClosureFactory.LiftBinary<double, double>(new DivideDoubleByIntFunc(count), total));
            }
            else
            {
                Cell<double> total = ToDoubleCell(Sum(values));
                int count = values.Length;
                return NumericValue.Wrap(ClosureFactory.LiftBinary<double, double>(new DivideDoubleByLengthFunc(count), total));
            }
        }

        /// <summary>
        /// CompilationArgumentCounts 1, 1, 1 records each of the three parameters as its own
        /// argument group.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationSourceName("resultSource")]
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
        {
      1,
      1,
      1
        })]
        public static ResultSource CreateResultSource(string name, NumericValue value, ResultId id)
        {
            // Each supported tag unpacks its payload and pairs it with the factory for that
            // payload type. Tag 1 is converted by ToIntCell, while tag 3 passes its Cell<int>
            // straight through with a different int factory.
            switch (value.Tag)
            {
                case 1:
                    return ClosureFactory.CreateResultSource<int>(name, ToIntCell(value), id, IntResultSourceFactory.Instance);
                case 2:
                    return ClosureFactory.CreateResultSource<string>(name, ((NumericValue.StringValue)value).Item, id, StringResultSourceFactory.Instance);
                case 3:
                    return ClosureFactory.CreateResultSource<int>(name, ((NumericValue.IntValue)value).Item, id, IntCellResultSourceFactory.Instance);
                case 4:
                    return ClosureFactory.CreateResultSource<double>(name, ((NumericValue.DoubleValue)value).Item, id, DoubleResultSourceFactory.Instance);
                case 5:
                    return ClosureFactory.CreateResultSource<SamplingStats<int>>(name, ((NumericValue.SamplingStatsIntValue)value).Item, id, IntSamplingStatsResultSourceFactory.Instance);
                case 6:
                    return ClosureFactory.CreateResultSource<SamplingStats<double>>(name, ((NumericValue.SamplingStatsDoubleValue)value).Item, id, DoubleSamplingStatsResultSourceFactory.Instance);
                case 7:
                    return ClosureFactory.CreateResultSource<TimingStats<int>>(name, ((NumericValue.TimingStatsIntValue)value).Item, id, IntTimingStatsResultSourceFactory.Instance);
                case 8:
                    return ClosureFactory.CreateResultSource<TimingStats<double>>(name, ((NumericValue.TimingStatsDoubleValue)value).Item, id, DoubleTimingStatsResultSourceFactory.Instance);
                case 18:
                    // A list value goes to ModelFactory.ResultSourceFor with the same name and id
                    // instead of a per-type factory.
                    return ModelFactory.ResultSourceFor(name, ((NumericValue.ListValue)value).Item, id);
                default:
                    // Unlisted tags, such as 9 through 17, do not throw; they produce an empty
                    // source carrying only the name and id.
                    return ResultSourceModule.Empty(name, id);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationSourceName("plus")]
        public static NumericValue Lifting(NumericValue value)
        {
            // Exposed as plus. Tag 1 is rewrapped through ToIntCell, tags 3 and 4 return the same
            // instance unchanged, and every other tag throws.
            switch (value.Tag)
            {
                case 1:
                    return NumericValue.Wrap(ToIntCell(value));
                case 3:
                    return value;
                case 4:
                    return value;
                default:
                    throw new NumericException("Expected a numeric operand.");
            }
        }

        [global::Microsoft.FSharp.Core.CompilationSourceName("neg")]
        public static NumericValue Negate(NumericValue value)
        {
            // Both operators are fetched before the switch, and each numeric branch lifts the one
            // that matches its element type.
            FSharpFunc<int, int> negateInt = NegateIntOperator.Instance;
            FSharpFunc<double, double> negateDouble = NegateDoubleOperator.Instance;
            switch (value.Tag)
            {
                case 1:
                    // Tag 1 needs ToIntCell before lifting, whereas tags 3 and 4 already carry a
                    // cell and are unpacked by cast.
                    return NumericValue.Wrap(ClosureFactory.LiftBinary<int, int>(negateInt, ToIntCell(value)));
                case 3:
                    {
                        Cell<int> intCell = ((NumericValue.IntValue)value).Item;
                        return NumericValue.Wrap(ClosureFactory.LiftBinary<int, int>(negateInt, intCell));
                    }
                case 4:
                    {
                        Cell<double> doubleCell = ((NumericValue.DoubleValue)value).Item;
                        return NumericValue.Wrap(ClosureFactory.LiftBinary<double, double>(negateDouble, doubleCell));
                    }
                default:
                    // Non-numeric tags, including the string case, are rejected here rather than
                    // passed through.
                    throw new NumericException("Expected a numeric operand.");
            }
        }
    }
}
