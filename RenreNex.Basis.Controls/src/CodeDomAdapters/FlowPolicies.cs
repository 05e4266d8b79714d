/*
 * Defines two graph operations that turn a data unit into a flow expression when the marker's
 * options are a Conveyer. Evaluate resolves the target unit through the conveyer's qualifier and
 * pairs it with a MapReference to the given unit; any other options, including null, give a null
 * expression.
 */
using global::System;

using global::ModelGraph;

using global::App.Streams;

using global::Expressions;

using global::Microsoft.FSharp.Core;

namespace CodeDomAdapters;

public class OutflowPolicy : global::ModelGraph.Operation
{
    /// <summary>
    /// Negating returns the same instance, so the operation is its own negation.
    /// </summary>
    public override global::ModelGraph.Operation Negate()
    {
        return this;
    }

    public override Expression Evaluate(global::ModelGraph.Marker marker, global::ModelGraph.DataUnit unit)
    {
        Conveyer reference = marker.Options() as Conveyer;

        if (reference != null)
        {
            global::ModelGraph.DataUnit outflow = reference.GetQualifier().ResolveOutflow();

            return new global::App.Streams.Outflow(new MapReference(unit), outflow);
        }

        return null;
    }

    /// <summary>
    /// Both policies report Direction.Value1.
    /// </summary>
    public override global::ModelGraph.Direction Result()
    {
        return global::ModelGraph.Direction.Value1;
    }

    public override string ToString()
    {
        return "outflow";
    }
}

public class OverflowPolicy : global::ModelGraph.Operation
{
    public override global::ModelGraph.Operation Negate()
    {
        return this;
    }

    /// <summary>
    /// Same path as OutflowPolicy, but resolves the overflow unit and builds an Overflow
    /// expression.
    /// </summary>
    public override Expression Evaluate(global::ModelGraph.Marker marker, global::ModelGraph.DataUnit unit)
    {
        Conveyer reference = marker.Options() as Conveyer;

        if (reference != null)
        {
            global::ModelGraph.DataUnit overflow = reference.GetQualifier().ResolveOverflow();

            return new global::App.Streams.Overflow(new MapReference(unit), overflow);
        }

        return null;
    }

    public override global::ModelGraph.Direction Result()
    {
        return global::ModelGraph.Direction.Value1;
    }

    public override string ToString()
    {
        return "overflow";
    }
}
