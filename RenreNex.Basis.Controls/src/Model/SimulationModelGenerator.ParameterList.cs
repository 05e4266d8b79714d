/*
 * Builds a model's parameter set by walking the domain's started view, first the components under
 * Status.Value1 and then those under Status.Value2. For each component it takes the root's init
 * owner and keeps it only when its priority is nonzero, its style passes IsOption2, it has a
 * frame, and its value is an IExpressionEmitter. Each kept unit becomes a pair whose second
 * element is always the unit.
 */
namespace Model;

using System;
using System.Collections;
using System.Collections.Generic;
using App.Expressions;
using ComputeNodes;
using Core;
using ModelGraph;

/// <summary>
/// Represents a factory of C# simulation models.
/// </summary>
public partial class SimulationModelGenerator
{
    /// <summary>
    /// Gets a collection of parameters.
    /// </summary>
    /// <param name="slot">The model domain.</param>
    public static ParameterSet BuildParameterList(App.Expressions.Domain slot)
    {
        IList outList = new ArrayList();
        var list = GetComponents(slot);
        foreach (var component in list)
        {
            var unit = component.Root().GetInitOwner();
            // The priority comes from the unit's own activation when it has one, otherwise from
            // the unit itself.
            var haveValue =
                (unit.GetOwnActivation() == null
                    ? unit.GetPriority() != 0
                    : unit.GetOwnActivation().GetPriority() != 0) &&
                unit.GetStyle().IsOption2() &&
                unit.GetFrame() != null &&
                unit.GetValue() is IExpressionEmitter;
            if (haveValue)
            {
                // AddParameters renders the default value from the first element and takes the id,
                // label and style from the second.
                if (unit.IsInitOwned())
                {
                    outList.Add(
                        new ValuePair(
                            unit.GetInitUnit(),
                            unit));
                }
                else
                {
                    outList.Add(
                        new ValuePair(
                            unit,
                            unit));
                }
            }
        }
        // The list keeps enumeration order, so every Value1 parameter comes before any Value2
        // parameter in the generated array.
        return new ParameterSet(outList);
    }

    /// <summary>
    /// Gets the components of the domain.
    /// </summary>
    /// <param name="slot">The model domain.</param>
    private static IEnumerable<ComponentBase> GetComponents(App.Expressions.Domain slot)
    {
        var cursor = slot.GetStartedView().GetComponent(Status.Value1).GetCursor();
        // If the caller stops enumerating early, disposing the iterator runs this finally, so the
        // open cursor is still disposed.
        try
        {
            while (cursor.MoveNext())
            {
                yield return cursor.NextNode();
            }
        }
        finally
        {
            (cursor as IDisposable)?.Dispose();
        }
        cursor = slot.GetStartedView().GetComponent(Status.Value2).GetCursor();
        try
        {
            while (cursor.MoveNext())
            {
                yield return cursor.NextNode();
            }
        }
        finally
        {
            (cursor as IDisposable)?.Dispose();
        }
    }
}
