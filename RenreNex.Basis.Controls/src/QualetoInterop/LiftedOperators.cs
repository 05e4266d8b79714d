using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;

namespace QualetoInterop
{
/// <summary>
/// Logical and comparison operators over numeric values.
/// </summary>
public static class LiftedOperators
{
    /// <summary>
    /// These tags must match the tags NumericValue uses for text and real values. Every branch
    /// below depends on them.
    /// </summary>
    private const int StringTag = 2;
    private const int DoubleTag = 4;

    /// <summary>
    /// Logical operator NOT.
    /// </summary>
    public static NumericValue Not(NumericValue x)
    {
        // The operand is converted to a truth value first. The negation is lifted over the outcome
        // rather than applied to a raw bool.
        Cell<bool> t1 = Arithmetic.AsBool(x);
        return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((bool y) => !y), t1));
    }

    /// <summary>
    /// Logical operator AND, where the second operand is computed within the simulation.
    /// </summary>
    public static Simulation<NumericValue> And(NumericValue x, Simulation<NumericValue> y)
    {
        // The left operand is converted at once, while the right one stays a deferred simulation
        // step until the combinator decides on it.
        Cell<bool> t1 = Arithmetic.AsBool(x);
        // The conversion of the right operand is mapped inside the simulation, so it happens only
        // when that step actually runs.
        Simulation<Cell<bool>> t2 = SimulationModule.Map(FuncConvert.FromFunc((NumericValue m1) => Arithmetic.AsBool(m1)), y);
        // The combined outcome is wrapped back into a value so the result has the same kind as the
        // other operators.
        return SimulationModule.Map(FuncConvert.FromFunc((Cell<bool> m1) => NumericValue.Wrap(m1)), ClosureFactory.UnlessTrue(t1, t2));
    }

    /// <summary>
    /// Logical operator OR, where the second operand is computed within the simulation.
    /// </summary>
    public static Simulation<NumericValue> Or(NumericValue x, Simulation<NumericValue> y)
    {
        // Built like And, but combined with WhenTrue instead of UnlessTrue. Keep both methods in
        // step when either changes.
        Cell<bool> t1 = Arithmetic.AsBool(x);
        Simulation<Cell<bool>> t2 = SimulationModule.Map(FuncConvert.FromFunc((NumericValue m1) => Arithmetic.AsBool(m1)), y);
        return SimulationModule.Map(FuncConvert.FromFunc((Cell<bool> m1) => NumericValue.Wrap(m1)), ClosureFactory.WhenTrue(t1, t2));
    }

    /// <summary>
    /// Test if two values are equal to each other.
    /// </summary>
    public static NumericValue Equal(NumericValue x, NumericValue y)
    {
        // Text is tested before real, so a pair with one text operand and one real operand is
        // compared as text. Moving the real check above this one would change the result for such
        // pairs.
        if (x.Tag == StringTag || y.Tag == StringTag)
        {
            // Both sides are converted with AsString even when only one is text, so the number
            // side is compared in its text form.
            Cell<string> t1 = Arithmetic.AsString(x);
            Cell<string> t2 = Arithmetic.AsString(y);
            return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((string v1, string v2) => string.Equals(v1, v2)), t1, t2));
        }

        // If either operand is real, both are compared as reals, so a whole number paired with a
        // real is promoted instead of truncating the real.
        if (x.Tag == DoubleTag || y.Tag == DoubleTag)
        {
            Cell<double> t3 = Arithmetic.AsDouble(x);
            Cell<double> t4 = Arithmetic.AsDouble(y);
            return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((double v1, double v2) => v1 == v2), t3, t4));
        }

        // Reached only when neither operand carries the text or real tag, so whole-number
        // comparison is the fallback for every other kind.
        Cell<int> t5 = Arithmetic.AsInt(x);
        Cell<int> t6 = Arithmetic.AsInt(y);
        return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((int v1, int v2) => v1 == v2), t5, t6));
    }

    /// <summary>
    /// Test if two values are not equal to each other.
    /// </summary>
    public static NumericValue NotEqual(NumericValue x, NumericValue y)
    {
        // This must keep the same branch order as Equal, so that NotEqual always gives the
        // negation of Equal for the same pair.
        if (x.Tag == StringTag || y.Tag == StringTag)
        {
            Cell<string> t1 = Arithmetic.AsString(x);
            Cell<string> t2 = Arithmetic.AsString(y);
            return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((string v1, string v2) => !string.Equals(v1, v2)), t1, t2));
        }

        if (x.Tag == DoubleTag || y.Tag == DoubleTag)
        {
            Cell<double> t3 = Arithmetic.AsDouble(x);
            Cell<double> t4 = Arithmetic.AsDouble(y);
            return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((double v1, double v2) => v1 != v2), t3, t4));
        }

        Cell<int> t5 = Arithmetic.AsInt(x);
        Cell<int> t6 = Arithmetic.AsInt(y);
        return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((int v1, int v2) => v1 != v2), t5, t6));
    }

    /// <summary>
    /// Test if the first value is less than the second one.
    /// </summary>
    public static NumericValue LessThan(NumericValue x, NumericValue y)
    {
        // The ordering operators have no text branch. A text operand therefore reaches AsDouble or
        // AsInt, and whatever outcome that conversion gives is carried into the result.
        if (x.Tag == DoubleTag || y.Tag == DoubleTag)
        {
            Cell<double> t1 = Arithmetic.AsDouble(x);
            Cell<double> t2 = Arithmetic.AsDouble(y);
            return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((double v1, double v2) => v1 < v2), t1, t2));
        }

        Cell<int> t3 = Arithmetic.AsInt(x);
        Cell<int> t4 = Arithmetic.AsInt(y);
        return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((int v1, int v2) => v1 < v2), t3, t4));
    }

    /// <summary>
    /// Test if the first value is greater than the second one.
    /// </summary>
    public static NumericValue GreaterThan(NumericValue x, NumericValue y)
    {
        if (x.Tag == DoubleTag || y.Tag == DoubleTag)
        {
            Cell<double> t1 = Arithmetic.AsDouble(x);
            Cell<double> t2 = Arithmetic.AsDouble(y);
            return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((double v1, double v2) => v1 > v2), t1, t2));
        }

        Cell<int> t3 = Arithmetic.AsInt(x);
        Cell<int> t4 = Arithmetic.AsInt(y);
        return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((int v1, int v2) => v1 > v2), t3, t4));
    }

    /// <summary>
    /// Test if the first value is less than or equal to the second one.
    /// </summary>
    public static NumericValue LessOrEqual(NumericValue x, NumericValue y)
    {
        if (x.Tag == DoubleTag || y.Tag == DoubleTag)
        {
            Cell<double> t1 = Arithmetic.AsDouble(x);
            Cell<double> t2 = Arithmetic.AsDouble(y);
            return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((double v1, double v2) => v1 <= v2), t1, t2));
        }

        Cell<int> t3 = Arithmetic.AsInt(x);
        Cell<int> t4 = Arithmetic.AsInt(y);
        return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((int v1, int v2) => v1 <= v2), t3, t4));
    }

    /// <summary>
    /// Test if the first value is greater than or equal to the second one.
    /// </summary>
    public static NumericValue GreaterOrEqual(NumericValue x, NumericValue y)
    {
        if (x.Tag == DoubleTag || y.Tag == DoubleTag)
        {
            Cell<double> t1 = Arithmetic.AsDouble(x);
            Cell<double> t2 = Arithmetic.AsDouble(y);
            return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((double v1, double v2) => v1 >= v2), t1, t2));
        }

        Cell<int> t3 = Arithmetic.AsInt(x);
        Cell<int> t4 = Arithmetic.AsInt(y);
        return NumericValue.Wrap(ClosureFactory.LiftBinary(FuncConvert.FromFunc((int v1, int v2) => v1 >= v2), t3, t4));
    }
}
}
