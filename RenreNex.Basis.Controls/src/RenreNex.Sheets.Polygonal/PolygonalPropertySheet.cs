using System;
using System.ComponentModel;
using System.Reflection;
using Flows;
using Model;

namespace RenreNex.Sheets.Polygonal;

/// <summary>
/// Represents a polygonal view property sheet.
/// </summary>
[Obfuscation(Exclude = true, ApplyToMembers = true)]
public abstract class PolygonalPropertySheet : PropertySheet
{
    /// <summary>
    /// Get the polygonal layer.
    /// </summary>
    protected abstract PolygonFigure PolygonalLayer { get; }

    /// <summary>
    /// Bind to the target object.
    /// </summary>
    protected override void Bind()
    {
        // The base binds first, as in the shape sheet, before the polygon handlers are attached.
        base.Bind();
        PolygonalLayer.AddBeforeChange(new ZoomHandler(PolygonalLayerChanging));
        PolygonalLayer.AddAfterChange(new ZoomHandler(PolygonalLayerChanged));
    }

    /// <summary>
    /// Unbind from the target object.
    /// </summary>
    protected override void Unbind()
    {
        base.Unbind();
        // The removal works because a delegate over the same instance method and target equals the
        // one registered in Bind.
        PolygonalLayer.RemoveBeforeChange(new ZoomHandler(PolygonalLayerChanging));
        PolygonalLayer.RemoveAfterChange(new ZoomHandler(PolygonalLayerChanged));
    }

    private void PolygonalLayerChanging(PolygonFigure layer, Pivot member)
    {
        // Changes to the point collection do not raise sheet events, so moving vertices does not
        // notify the property grid. Only the other members, such as the weights, do.
        if (member != Pivot.PointCollection)
        {
            OnPropertySheetChanging(EventArgs.Empty);
        }
    }

    private void PolygonalLayerChanged(PolygonFigure layer, Pivot member)
    {
        // This filter must match the one in PolygonalLayerChanging, or the grid would receive a
        // changed event without a matching changing event.
        if (member != Pivot.PointCollection)
        {
            OnPropertySheetChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Gets or sets the interior weight.
    /// </summary>
    [PropertyName("Interior Weight")]
    [Category("Interior")]
    [Description("The interior weight")]
    [TypeConverter(typeof(WeightPropertyConverter))]
    public int InteriorWeight
    {
        get { return PolygonalLayer.GetInteriorWeight(); }
        set { PolygonalLayer.SetInteriorWeight(value); }
    }

    /// <summary>
    /// Gets or sets the exterior weight.
    /// </summary>
    [PropertyName("Exterior Weight")]
    [Category("Exterior")]
    [Description("The exterior weight")]
    [TypeConverter(typeof(WeightPropertyConverter))]
    public int ExteriorWeight
    {
        get { return PolygonalLayer.GetExteriorWeight(); }
        set { PolygonalLayer.SetExteriorWeight(value); }
    }
}
