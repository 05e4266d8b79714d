/*
 * Turns a NumericValue, whose cases each carry one kind of cell or model object, into the single
 * typed value a caller expects, and throws NumericException with a short message when the case
 * does not match. AsIntCell and AsDoubleCell widen along the way by lifting a plain function over
 * the cell with ClosureFactory.LiftBinary: a boolean becomes 1 or 0, and an integer becomes a
 * real. The other As methods accept exactly one case. Every method from ToIntCell onward is a
 * second name that forwards to one of the As methods, so it refuses the same values.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        /// <summary>
        /// Reads a value as integers. A literal (a boolean) counts as 1 or 0; anything else but an
        /// integer is refused.
        /// </summary>
        public static Cell<int> AsIntCell(NumericValue value)
        {
            // Branches on Tag, so a null value throws NullReferenceException here rather than
            // NumericException. A DoubleValue is refused, not truncated; that is the difference
            // from ConvertToIntCell.
            switch (value.Tag)
            {
                case NumericValue.Tags.Literal:
                    // A Literal-tagged value is read through its BoolValue case, and the bool cell
                    // is mapped value by value, so true gives 1 and false gives 0.
                    return ClosureFactory.LiftBinary<bool, int>(FuncConvert.FromFunc<bool, int>(x => x ? 1 : 0), ((NumericValue.BoolValue)value).Item);
                case NumericValue.Tags.IntValue:
                    // Returned as it is, with no new cell built.
                    return ((NumericValue.IntValue)value).Item;
                default:
                    throw new NumericException("Expected an integer value.");
            }
        }

        /// <summary>
        /// Reads a value as real numbers: a literal counts as 1 or 0 and an integer is widened.
        /// </summary>
        public static Cell<double> AsDoubleCell(NumericValue value)
        {
            // Same tag switch as AsIntCell with one more accepted case. Null throws
            // NullReferenceException, and strings, statistics and model objects fall to default.
            switch (value.Tag)
            {
                case NumericValue.Tags.Literal:
                    return ClosureFactory.LiftBinary<bool, double>(FuncConvert.FromFunc<bool, double>(x => x ? 1.0 : 0.0), ((NumericValue.BoolValue)value).Item);
                case NumericValue.Tags.IntValue:
                    // The identity lambda relies on the implicit int-to-double conversion, which
                    // is exact for every int, so 7 becomes 7.0.
                    return ClosureFactory.LiftBinary<int, double>(FuncConvert.FromFunc<int, double>(x => x), ((NumericValue.IntValue)value).Item);
                case NumericValue.Tags.DoubleValue:
                    // Real cells pass through unchanged.
                    return ((NumericValue.DoubleValue)value).Item;
                default:
                    throw new NumericException("Expected a numeric value.");
            }
        }

        /// <summary>
        /// Unlike the two methods above, these single-case readers test the runtime type with a
        /// pattern, so a null value fails the test and also throws NumericException. Nothing is
        /// widened, so an IntValue given to AsBoolCell is refused.
        /// </summary>
        public static Cell<bool> AsBoolCell(NumericValue value) =>
            value is NumericValue.BoolValue x ? x.Item : throw new NumericException("Expected a boolean value.");

        public static Cell<string> AsStringCell(NumericValue value) =>
            value is NumericValue.StringValue x ? x.Item : throw new NumericException("Expected a string value.");

        public static Cell<Unit> AsUnitCell(NumericValue value) =>
            value is NumericValue.UnitValue x ? x.Item : throw new NumericException("Expected the unit value.");

        /// <summary>
        /// Each statistics reader takes only its exact element type. An int SamplingStats value
        /// given to AsDoubleSamplingStatsCell throws rather than being converted.
        /// </summary>
        public static Cell<SamplingStats<int>> AsIntSamplingStatsCell(NumericValue value) =>
            value is NumericValue.SamplingStatsIntValue x ? x.Item : throw new NumericException("Expected the SamplingStats<int> value.");

        public static Cell<SamplingStats<double>> AsDoubleSamplingStatsCell(NumericValue value) =>
            value is NumericValue.SamplingStatsDoubleValue x ? x.Item : throw new NumericException("Expected the SamplingStats<float> value.");

        public static Cell<TimingStats<int>> AsIntTimingStatsCell(NumericValue value) =>
            value is NumericValue.TimingStatsIntValue x ? x.Item : throw new NumericException("Expected the TimingStats<int> value.");

        public static Cell<TimingStats<double>> AsDoubleTimingStatsCell(NumericValue value) =>
            value is NumericValue.TimingStatsDoubleValue x ? x.Item : throw new NumericException("Expected the TimingStats<float> value.");

        public static Cell2 AsCell2(NumericValue value) =>
            value is NumericValue.FunctionValue x ? x.Item : throw new NumericException("Expected a lookup table.");

        public static FloatConverter AsFloatConverter(NumericValue value) =>
            value is NumericValue.ReferenceValue x ? x.Item : throw new NumericException("Expected a range.");

        /// <summary>
        /// BlockValue and BlockUnitValue are separate cases: AsBlockNode refuses a terminating
        /// block, and only AsBlockSourceNode below accepts both kinds.
        /// </summary>
        public static BlockNode AsBlockNode(NumericValue value) =>
            value is NumericValue.BlockValue x ? x.Item : throw new NumericException("Expected a block.");

        public static ProcessRef AsProcessRef(NumericValue value) =>
            value is NumericValue.BlockUnitValue x ? x.Item : throw new NumericException("Expected a terminating block.");

        /// <summary>
        /// A terminating block is taken as the source of itself.
        /// </summary>
        public static BlockSourceNode AsBlockSourceNode(NumericValue value)
        {
            // Matches on runtime type, so null reaches default and throws NumericException.
            switch (value)
            {
                case NumericValue.BlockSourceValue x:
                    return x.Item;
                case NumericValue.BlockUnitValue x:
                    // The terminating block's Value is wrapped in a constant cell, so the source
                    // yields that same block whenever it is read. A new BlockSourceNode is built
                    // on each call.
                    return BlockSourceNode.Create(Cell<Block<Transact<FSharpMap<string, object>>, Unit>>.NewConstant(x.Item.Value));
                default:
                    throw new NumericException("Expected a block source.");
            }
        }

        public static Dial AsDial(NumericValue value) =>
            value is NumericValue.GeneratorBlockValue x ? x.Item : throw new NumericException("Expected a generator block.");

        public static Matrix AsMatrix(NumericValue value) =>
            value is NumericValue.StreamValue x ? x.Item : throw new NumericException("Expected a stream.");

        public static AwaitSignal AsAwaitSignal(NumericValue value) =>
            value is NumericValue.SignalValue x ? x.Item : throw new NumericException("Expected a signal.");

        public static HoldingTimeExpr AsHoldingTimeExpr(NumericValue value) =>
            value is NumericValue.ProcessorValue x ? x.Item : throw new NumericException("Expected an action.");

        public static BlockHandle AsBlockHandle(NumericValue value) =>
            value is NumericValue.ListValue x ? x.Item : throw new NumericException("Expected an entity.");

        /// <summary>
        /// Applies the function to each real number of the value, which keeps its kind.
        /// </summary>
        public static NumericValue LiftFloat(FSharpFunc<double, double> function, NumericValue value) =>
            NumericValue.Wrap(ClosureFactory.LiftBinary<double, double>(function, AsDoubleCell(value)));

        /// <summary>
        /// Takes the real numbers of the value as integers, the fraction cut off.
        /// </summary>
        public static Cell<int> ConvertToIntCell(NumericValue value) =>
            value.Tag == NumericValue.Tags.IntValue
                ? ((NumericValue.IntValue)value).Item
                : ClosureFactory.LiftBinary<double, int>(FuncConvert.FromFunc<double, int>(x => (int)x), AsDoubleCell(value));

        /// <summary>
        /// The lambda ignores the point and returns the captured value, so 2.5 gives 2.5 at every
        /// time.
        /// </summary>
        public static Dynamics<double> DoubleToDynamics(double value) => new Dynamics<double>(FuncConvert.FromFunc<Point, double>(point => value));

        /// <summary>
        /// Wraps the int in a constant scalar Boxed cell, then in a NumericValue, and gives the
        /// simulation a ConstantOutcome holding it.
        /// </summary>
        public static Simulation<NumericValue> FromInt(int value) =>
            new Simulation<NumericValue>(new ConstantOutcome(NumericValue.Wrap(Cell<int>.NewConstant(Boxed<int>.NewScalar(value)))));

        /// <summary>
        /// Adapts an int simulation to one producing NumericValue by handing it to
        /// IntSimulationBinder.
        /// </summary>
        internal static Simulation<NumericValue> IntSimulationToValue(Simulation<int> simulation, Unit unit) =>
            new Simulation<NumericValue>(new IntSimulationBinder(simulation));

        /// <summary>
        /// From here on each method only forwards. All the int-named ones call AsIntCell, so they
        /// refuse a real value; ConvertToIntCell is the reader that truncates.
        /// </summary>
        public static Cell<int> ToIntCell(NumericValue value) => AsIntCell(value);

        public static Cell<int> AsInt(NumericValue value) => AsIntCell(value);

        public static Cell<int> ToInt(NumericValue value) => AsIntCell(value);

        public static Cell<int> IntOutcome(NumericValue value) => AsIntCell(value);

        public static Cell<int> ExpectInt(NumericValue value) => AsIntCell(value);

        public static Cell<int> IntegerNumber(NumericValue value) => AsIntCell(value);

        public static Cell<int> ToIntExpression(NumericValue value) => AsIntCell(value);

        /// <summary>
        /// All these double-named forwards call AsDoubleCell, so booleans and integers are accepted
        /// and widened.
        /// </summary>
        public static Cell<double> ToDoubleCell(NumericValue value) => AsDoubleCell(value);

        public static Cell<double> AsDouble(NumericValue value) => AsDoubleCell(value);

        public static Cell<double> ToDouble(NumericValue value) => AsDoubleCell(value);

        public static Cell<double> DoubleOutcome(NumericValue value) => AsDoubleCell(value);

        public static Cell<double> ExpectDouble(NumericValue value) => AsDoubleCell(value);

        public static Cell<double> ToDoubleOutcome(NumericValue value) => AsDoubleCell(value);

        public static Cell<double> ToDoubleValue(NumericValue value) => AsDoubleCell(value);

        public static Cell<double> ToDoubleSource(NumericValue value) => AsDoubleCell(value);

        public static Cell<double> ToDoubleExpression(NumericValue value) => AsDoubleCell(value);

        public static Cell<double> Number(NumericValue value) => AsDoubleCell(value);

        public static Cell<double> ToCell(NumericValue value) => AsDoubleCell(value);

        /// <summary>
        /// Reads the value as a real cell, turns that cell into dynamics with
        /// ClosureFactory.ToDynamics, and takes the scalar with ArrayOps.GetScalar. Booleans and
        /// integers are accepted here as they are by AsDoubleCell.
        /// </summary>
        public static Dynamics<double> NumericToDynamics(NumericValue value) => ArrayOps.GetScalar(ClosureFactory.ToDynamics(AsDoubleCell(value)));

        public static Dynamics<double> NumericToDoubleDynamics(NumericValue value) => NumericToDynamics(value);

        /// <summary>
        /// The bool forwards accept only a BoolValue; there is no conversion from numbers.
        /// </summary>
        public static Cell<bool> AsBool(NumericValue value) => AsBoolCell(value);

        public static Cell<bool> ToBoolCell(NumericValue value) => AsBoolCell(value);

        public static Cell<string> AsString(NumericValue value) => AsStringCell(value);

        /// <summary>
        /// Each statistics forward keeps the exact element type of the As method it calls.
        /// </summary>
        public static Cell<SamplingStats<int>> ToIntSamplingStatsExpression(NumericValue value) => AsIntSamplingStatsCell(value);

        public static Cell<SamplingStats<double>> ToDoubleSamplingStatsExpression(NumericValue value) => AsDoubleSamplingStatsCell(value);

        public static Cell<TimingStats<int>> ToIntTimingStatsExpression(NumericValue value) => AsIntTimingStatsCell(value);

        public static Cell<TimingStats<double>> ToDoubleTimingStatsExpression(NumericValue value) => AsDoubleTimingStatsCell(value);

        /// <summary>
        /// Both table names call AsCell2 and accept only a FunctionValue.
        /// </summary>
        public static Cell2 ExpectTable(NumericValue value) => AsCell2(value);

        public static Cell2 ToTableCell(NumericValue value) => AsCell2(value);

        public static FloatConverter ExpectConverter(NumericValue value) => AsFloatConverter(value);

        public static BlockNode ToBlockNode(NumericValue value) => AsBlockNode(value);

        public static BlockNode ExpectBlock(NumericValue value) => AsBlockNode(value);

        /// <summary>
        /// Three names for AsProcessRef; each accepts only a BlockUnitValue.
        /// </summary>
        public static ProcessRef ToProcessRef(NumericValue value) => AsProcessRef(value);

        public static ProcessRef ToBlockHolder(NumericValue value) => AsProcessRef(value);

        public static ProcessRef ExpectProcess(NumericValue value) => AsProcessRef(value);

        /// <summary>
        /// These accept a terminating block as well, because AsBlockSourceNode wraps it as a
        /// constant source.
        /// </summary>
        public static BlockSourceNode ToBlockSource(NumericValue value) => AsBlockSourceNode(value);

        public static BlockSourceNode ExpectBlockSource(NumericValue value) => AsBlockSourceNode(value);

        public static Dial ExpectDial(NumericValue value) => AsDial(value);

        public static Matrix ExpectMatrix(NumericValue value) => AsMatrix(value);

        /// <summary>
        /// ToStream is the same reader as ExpectMatrix and takes only a StreamValue.
        /// </summary>
        public static Matrix ToStream(NumericValue value) => AsMatrix(value);

        public static AwaitSignal ToAwaitSignal(NumericValue value) => AsAwaitSignal(value);

        public static AwaitSignal ExpectSignal(NumericValue value) => AsAwaitSignal(value);

        public static AwaitSignal ToSignal(NumericValue value) => AsAwaitSignal(value);

        /// <summary>
        /// ExpectMapping takes only a ProcessorValue, as AsHoldingTimeExpr does.
        /// </summary>
        public static HoldingTimeExpr ExpectMapping(NumericValue value) => AsHoldingTimeExpr(value);

        /// <summary>
        /// All three names call AsBlockHandle, which accepts only a ListValue.
        /// </summary>
        public static BlockHandle ToBlockHandle(NumericValue value) => AsBlockHandle(value);

        public static BlockHandle ToEntitySource(NumericValue value) => AsBlockHandle(value);

        public static BlockHandle ExpectStates(NumericValue value) => AsBlockHandle(value);
    }
}
