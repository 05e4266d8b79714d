/*
 * Exposes arithmetic, math and statistics functions over NumericValue operands under the lowercase
 * names given by CompilationSourceName. Each function dispatches on the operand variants, pulls
 * out or converts the matching cell, and applies a singleton operator object through a
 * ClosureFactory lifting helper or through LiftFloat and Lift2Float. The result is wrapped back
 * with NumericValue.Wrap. Operands of an unsupported variant end in a NumericException.
 */
using Microsoft.FSharp.Core;
using Simulation.Qualeto;

namespace QualetoInterop;

public static partial class Arithmetic
{
    /// <summary>
    /// CompilationArgumentCounts {1, 1} marks the two parameters as two curried groups when seen
    /// from F#. Arms are tried in order, and the Tag checks for Literal come before the typed arms.
    /// Int arithmetic is used only when neither side is a DoubleValue: Literal with Literal,
    /// Literal with IntValue, or IntValue with either. If either side is a DoubleValue, the other
    /// side is converted with AsDoubleCell and a double operator is used. Each combination has its
    /// own operator singleton (A to E). Any other variant falls through to the exception.
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    [CompilationSourceName("modulo")]
    public static NumericValue Modulo(NumericValue p, NumericValue q) =>
        (p, q) switch
        {
            ({ Tag: NumericValue.Tags.Literal }, { Tag: NumericValue.Tags.Literal }) => NumericValue.Wrap(ClosureFactory.LiftBinary<int, int, int>(ModuloIntOperatorA.Instance, AsIntCell(p), AsIntCell(q))),
            ({ Tag: NumericValue.Tags.Literal }, NumericValue.IntValue y) => NumericValue.Wrap(ClosureFactory.LiftBinary<int, int, int>(ModuloIntOperatorB.Instance, AsIntCell(p), y.Item)),
            ({ Tag: NumericValue.Tags.Literal }, NumericValue.DoubleValue y) => NumericValue.Wrap(ClosureFactory.LiftBinary<double, double, double>(ModuloDoubleOperatorA.Instance, AsDoubleCell(p), y.Item)),
            (NumericValue.IntValue x, { Tag: NumericValue.Tags.Literal }) => NumericValue.Wrap(ClosureFactory.LiftBinary<int, int, int>(ModuloIntOperatorC.Instance, x.Item, AsIntCell(q))),
            (NumericValue.IntValue x, NumericValue.IntValue y) => NumericValue.Wrap(ClosureFactory.LiftBinary<int, int, int>(ModuloIntOperatorD.Instance, x.Item, y.Item)),
            (NumericValue.IntValue, NumericValue.DoubleValue y) => NumericValue.Wrap(ClosureFactory.LiftBinary<double, double, double>(ModuloDoubleOperatorB.Instance, AsDoubleCell(p), y.Item)),
            (NumericValue.DoubleValue x, { Tag: NumericValue.Tags.Literal }) => NumericValue.Wrap(ClosureFactory.LiftBinary<double, double, double>(ModuloDoubleOperatorC.Instance, x.Item, AsDoubleCell(q))),
            (NumericValue.DoubleValue x, NumericValue.IntValue) => NumericValue.Wrap(ClosureFactory.LiftBinary<double, double, double>(ModuloDoubleOperatorD.Instance, x.Item, AsDoubleCell(q))),
            (NumericValue.DoubleValue x, NumericValue.DoubleValue y) => NumericValue.Wrap(ClosureFactory.LiftBinary<double, double, double>(ModuloDoubleOperatorE.Instance, x.Item, y.Item)),
            _ => throw new NumericException("Expected numeric operands.")
        };

    /// <summary>
    /// Unary float functions are all one-line delegations to LiftFloat, each with its own operator
    /// singleton, so the input variants they accept are whatever LiftFloat accepts.
    /// </summary>
    [CompilationSourceName("abs")]
    public static NumericValue Abs(NumericValue p) => LiftFloat(AbsOperator.Instance, p);

    [CompilationSourceName("acos")]
    public static NumericValue ArcCosine(NumericValue p) => LiftFloat(ArcCosineOperator.Instance, p);

    [CompilationSourceName("asin")]
    public static NumericValue ArcSine(NumericValue p) => LiftFloat(ArcSineOperator.Instance, p);

    [CompilationSourceName("atan")]
    public static NumericValue ArcTangent(NumericValue p) => LiftFloat(ArcTangentOperator.Instance, p);

    /// <summary>
    /// Two-argument form, delegated to Lift2Float with p and q in that order.
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    [CompilationSourceName("atan2")]
    public static NumericValue ArcTangent2(NumericValue p, NumericValue q) => Lift2Float(ArcTangent2Operator.Instance, p, q);

    /// <summary>
    /// The float result of LiftFloat is passed through ConvertToIntCell before wrapping, so ceil
    /// returns an int-valued NumericValue and not a double one. Floor, truncate and round below
    /// follow the same pattern.
    /// </summary>
    [CompilationSourceName("ceil")]
    public static NumericValue Ceiling(NumericValue p) => NumericValue.Wrap(ConvertToIntCell(LiftFloat(CeilingOperator.Instance, p)));

    [CompilationSourceName("exp")]
    public static NumericValue Exponential(NumericValue p) => LiftFloat(ExponentialOperator.Instance, p);

    /// <summary>
    /// Same float-then-int pipeline as ceil, with FloorOperator as the operator.
    /// </summary>
    [CompilationSourceName("floor")]
    public static NumericValue Floor(NumericValue p) => NumericValue.Wrap(ConvertToIntCell(LiftFloat(FloorOperator.Instance, p)));

    /// <summary>
    /// Same float-then-int pipeline as ceil, with TruncateOperator as the operator.
    /// </summary>
    [CompilationSourceName("truncate")]
    public static NumericValue Truncate(NumericValue p) => NumericValue.Wrap(ConvertToIntCell(LiftFloat(TruncateOperator.Instance, p)));

    /// <summary>
    /// Same float-then-int pipeline as ceil, with RoundOperator as the operator.
    /// </summary>
    [CompilationSourceName("round")]
    public static NumericValue Round(NumericValue p) => NumericValue.Wrap(ConvertToIntCell(LiftFloat(RoundOperator.Instance, p)));

    [CompilationSourceName("log")]
    public static NumericValue NaturalLogarithm(NumericValue p) => LiftFloat(NaturalLogarithmOperator.Instance, p);

    [CompilationSourceName("log10")]
    public static NumericValue Logarithm10(NumericValue p) => LiftFloat(Logarithm10Operator.Instance, p);

    [CompilationSourceName("sqrt")]
    public static NumericValue SquareRoot(NumericValue p) => LiftFloat(SquareRootOperator.Instance, p);

    [CompilationSourceName("cos")]
    public static NumericValue Cosine(NumericValue p) => LiftFloat(CosineOperator.Instance, p);

    [CompilationSourceName("cosh")]
    public static NumericValue HyperbolicCosine(NumericValue p) => LiftFloat(HyperbolicCosineOperator.Instance, p);

    [CompilationSourceName("sin")]
    public static NumericValue Sine(NumericValue p) => LiftFloat(SineOperator.Instance, p);

    [CompilationSourceName("sinh")]
    public static NumericValue HyperbolicSine(NumericValue p) => LiftFloat(HyperbolicSineOperator.Instance, p);

    [CompilationSourceName("tan")]
    public static NumericValue Tangent(NumericValue p) => LiftFloat(TangentOperator.Instance, p);

    [CompilationSourceName("tanh")]
    public static NumericValue HyperbolicTangent(NumericValue p) => LiftFloat(HyperbolicTangentOperator.Instance, p);

    /// <summary>
    /// Operand order is kept: p is passed first and q second to Lift2Float.
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    [CompilationSourceName("pow")]
    public static NumericValue Power(NumericValue p, NumericValue q) => Lift2Float(PowerOperator.Instance, p, q);

    /// <summary>
    /// p is read as a SamplingStats&lt;int&gt; cell and q as an int cell, and the two are combined
    /// by the lifted operator into a new SamplingStats&lt;int&gt; cell. The operands are not
    /// matched on their variant here, so any conversion or failure comes from
    /// AsIntSamplingStatsCell and AsIntCell.
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    [CompilationSourceName("intSamplingStatsAdd")]
    public static NumericValue IntSamplingStatsAdd(NumericValue p, NumericValue q) => NumericValue.Wrap(ClosureFactory.LiftBinary<SamplingStats<int>, int, SamplingStats<int>>(IntSamplingStatsAddOperator.Instance, AsIntSamplingStatsCell(p), AsIntCell(q)));

    /// <summary>
    /// Double counterpart of intSamplingStatsAdd: q goes through AsDoubleCell, so an int or literal
    /// sample is converted to double first.
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    [CompilationSourceName("floatSamplingStatsAdd")]
    public static NumericValue FloatSamplingStatsAdd(NumericValue p, NumericValue q) => NumericValue.Wrap(ClosureFactory.LiftBinary<SamplingStats<double>, double, SamplingStats<double>>(DoubleSamplingStatsAddOperator.Instance, AsDoubleSamplingStatsCell(p), AsDoubleCell(q)));

    /// <summary>
    /// Timing stats are not lifted through LiftBinary. Both cells are converted to Dynamics with
    /// ClosureFactory.ToDynamics and combined pairwise by ArrayOps.Map2Array under the add
    /// operator. The combined Dynamics is then turned back into a cell with Cell.FromDynamics.
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    [CompilationSourceName("intTimingStatsAdd")]
    public static NumericValue IntTimingStatsAdd(NumericValue p, NumericValue q) => NumericValue.Wrap(Cell<TimingStats<int>>.FromDynamics(ArrayOps.Map2Array<Dynamics<TimingStats<int>>, Dynamics<int>, Dynamics<TimingStats<int>>>(IntTimingStatsAddOperator.Instance, ClosureFactory.ToDynamics<TimingStats<int>>(AsIntTimingStatsCell(p)), ClosureFactory.ToDynamics<int>(AsIntCell(q)))));

    /// <summary>
    /// Double form of intTimingStatsAdd, using the same Dynamics round trip, with q converted by
    /// AsDoubleCell.
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    [CompilationSourceName("floatTimingStatsAdd")]
    public static NumericValue FloatTimingStatsAdd(NumericValue p, NumericValue q) => NumericValue.Wrap(Cell<TimingStats<double>>.FromDynamics(ArrayOps.Map2Array<Dynamics<TimingStats<double>>, Dynamics<double>, Dynamics<TimingStats<double>>>(DoubleTimingStatsAddOperator.Instance, ClosureFactory.ToDynamics<TimingStats<double>>(AsDoubleTimingStatsCell(p)), ClosureFactory.ToDynamics<double>(AsDoubleCell(q)))));

    /// <summary>
    /// Only the two SamplingStats variants are accepted; anything else throws. The count comes back
    /// as an int for both the int and the double statistics.
    /// </summary>
    [CompilationSourceName("samplingStatsCount")]
    public static NumericValue SamplingStatsCount(NumericValue p) =>
        p switch
        {
            NumericValue.SamplingStatsIntValue x => NumericValue.Wrap(ClosureFactory.LiftBinary<SamplingStats<int>, int>(IntSamplingStatsCountOperator.Instance, x.Item)),
            NumericValue.SamplingStatsDoubleValue x => NumericValue.Wrap(ClosureFactory.LiftBinary<SamplingStats<double>, int>(DoubleSamplingStatsCountOperator.Instance, x.Item)),
            _ => throw new NumericException("Expected the SamplingStats instance")
        };

    /// <summary>
    /// The minimum keeps the statistics' element type: int for SamplingStatsIntValue and double for
    /// SamplingStatsDoubleValue.
    /// </summary>
    [CompilationSourceName("samplingStatsMinimum")]
    public static NumericValue SamplingStatsMinimum(NumericValue p) =>
        p switch
        {
            NumericValue.SamplingStatsIntValue x => NumericValue.Wrap(ClosureFactory.LiftBinary<SamplingStats<int>, int>(IntSamplingStatsMinimumOperator.Instance, x.Item)),
            NumericValue.SamplingStatsDoubleValue x => NumericValue.Wrap(ClosureFactory.LiftBinary<SamplingStats<double>, double>(DoubleSamplingStatsMinimumOperator.Instance, x.Item)),
            _ => throw new NumericException("Expected the SamplingStats instance")
        };

    /// <summary>
    /// Like the minimum, the maximum keeps the element type of the statistics.
    /// </summary>
    [CompilationSourceName("samplingStatsMaximum")]
    public static NumericValue SamplingStatsMaximum(NumericValue p) =>
        p switch
        {
            NumericValue.SamplingStatsIntValue x => NumericValue.Wrap(ClosureFactory.LiftBinary<SamplingStats<int>, int>(IntSamplingStatsMaximumOperator.Instance, x.Item)),
            NumericValue.SamplingStatsDoubleValue x => NumericValue.Wrap(ClosureFactory.LiftBinary<SamplingStats<double>, double>(DoubleSamplingStatsMaximumOperator.Instance, x.Item)),
            _ => throw new NumericException("Expected the SamplingStats instance")
        };

    /// <summary>
    /// The mean is always returned as double, even for SamplingStatsIntValue, so averaging int
    /// samples does not truncate.
    /// </summary>
    [CompilationSourceName("samplingStatsMean")]
    public static NumericValue SamplingStatsMean(NumericValue p) =>
        p switch
        {
            NumericValue.SamplingStatsIntValue x => NumericValue.Wrap(ClosureFactory.LiftBinary<SamplingStats<int>, double>(IntSamplingStatsMeanOperator.Instance, x.Item)),
            NumericValue.SamplingStatsDoubleValue x => NumericValue.Wrap(ClosureFactory.LiftBinary<SamplingStats<double>, double>(DoubleSamplingStatsMeanOperator.Instance, x.Item)),
            _ => throw new NumericException("Expected the SamplingStats instance")
        };
}
