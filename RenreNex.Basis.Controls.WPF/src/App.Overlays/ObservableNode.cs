/*
 * Base for nodes that listen to their named stock: the constructor subscribes to the stock's flow
 * and stock notifications and forwards just the changed member to two overridable hooks.
 */
namespace App.Overlays;

using System;

using Abstractions;
using App.Axes;
using Flows;

public abstract class ObservableNode : ArrowedBaseSimple
{
    protected ObservableNode(String name)
        : base(name)
    {
        // GetNamedNode is virtual and runs before any derived constructor body, so an override
        // must rely only on state set up by base constructors.
        GetNamedNode().AddFlowListener(
            new MoveHandler(OnShapeChanging));
        GetNamedNode().AddStockListener(
            new MoveHandler(OnShapeChanged));
    }

    protected virtual void OnShapeChanging(Weighting member)
    {
    }

    protected virtual void OnShapeChanged(Weighting member)
    {
    }

    private void OnShapeChanging(Stock stock,
        Weighting member)
    {
        OnShapeChanging(member);
    }

    private void OnShapeChanged(Stock stock,
        Weighting member)
    {
        OnShapeChanged(member);
    }
}
