using global::System;

using global::Core2;

using global::App.Streams;

using global::Expressions;

using global::Microsoft.FSharp.Core;

namespace CodeDomAdapters;

public class OutflowPolicy : global::Core2.Operation
{
    /// <summary>
    /// The operation has no inverse, so negating it yields the same operation.
    /// </summary>
    public override global::Core2.Operation Negate()
    {
        return this;
    }

    public override Expression Evaluate(global::Core2.Marker marker, global::Core2.DataUnit unit)
    {
        // Produces an expression only when the marker's options are a QueueReference. Any other
        // marker yields null.
        Conveyer reference = marker.Options() as Conveyer;

        if (reference != null)
        {
            global::Core2.DataUnit outflow = reference.GetQualifier().ResolveOutflow();

            return new global::App.Streams.Outflow(new MapReference(unit), outflow);
        }

        return null;
    }

    public override global::Core2.Direction Result()
    {
        return global::Core2.Direction.Value1;
    }

    public override string ToString()
    {
        return "outflow";
    }
}

/// <summary>
/// Mirrors OutflowPolicy, but reads the queue's overflow instead of its outflow.
/// </summary>
public class OverflowPolicy : global::Core2.Operation
{
    public override global::Core2.Operation Negate()
    {
        return this;
    }

    public override Expression Evaluate(global::Core2.Marker marker, global::Core2.DataUnit unit)
    {
        Conveyer reference = marker.Options() as Conveyer;

        if (reference != null)
        {
            global::Core2.DataUnit overflow = reference.GetQualifier().ResolveOverflow();

            return new global::App.Streams.Overflow(new MapReference(unit), overflow);
        }

        return null;
    }

    public override global::Core2.Direction Result()
    {
        return global::Core2.Direction.Value1;
    }

    public override string ToString()
    {
        return "overflow";
    }
}
