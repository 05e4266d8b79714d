using global::Core2;
using global::Expressions;

namespace CodeDomAdapters;

/// <summary>
/// The inflow of a conveyor, which its inflow unit holds.
/// </summary>
public class NegationPolicy : global::Core2.Operation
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
            return new MapReference(reference.GetQualifier().Inflow());
        }
        return null;
    }

    public override global::Core2.Direction Result()
    {
        return global::Core2.Direction.Value1;
    }

    public override string ToString()
    {
        return "inflow";
    }
}
