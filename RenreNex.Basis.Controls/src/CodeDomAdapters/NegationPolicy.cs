/*
 * Evaluates to a reference to the inflow of the conveyor in a marker's options, or null when the
 * options hold none; its negation is itself.
 */
using global::ModelGraph;
using global::Expressions;

namespace CodeDomAdapters;

/// <summary>
/// The inflow of a conveyor, which its inflow unit holds.
/// </summary>
public class NegationPolicy : global::ModelGraph.Operation
{
    public override global::ModelGraph.Operation Negate()
    {
        return this;
    }

    public override Expression Evaluate(global::ModelGraph.Marker marker, global::ModelGraph.DataUnit unit)
    {
        // Only the marker decides the result; the unit argument is not read.
        Conveyer reference = marker.Options() as Conveyer;
        if (reference != null)
        {
            return new MapReference(reference.GetQualifier().Inflow());
        }
        return null;
    }

    public override global::ModelGraph.Direction Result()
    {
        return global::ModelGraph.Direction.Value1;
    }

    public override string ToString()
    {
        return "inflow";
    }
}
