using System;
using System.ComponentModel;
using System.Reflection;
using Flows;
using Model;

namespace RenreNex.Sheets;

/// <summary>
/// Defines a custom property and event sheet for working with the shape and label.
/// </summary>
[Obfuscation(Exclude = true, ApplyToMembers = true)]
public abstract class ShapedLabelPropertySheet : PropertySheet
{
    /// <summary>
    /// Get the shape layer.
    /// </summary>
    protected abstract ShapeElement ShapeLayer { get; }

    /// <summary>
    /// Get the label layer.
    /// </summary>
    protected abstract LabelElement LabelLayer { get; }

    /// <summary>
    /// Bind to the target object.
    /// </summary>
    protected override void Bind()
    {
        // The base class binds first, so the sheet is attached before any layer handler can raise
        // its change events.
        base.Bind();
        // Both shape notifications are forwarded as sheet-level changing/changed events. The grid
        // then sees one pair of events, whichever layer the edit came from.
        ShapeLayer.AddBeforeChange(new ScrollHandler(ShapeLayerChanging));
        ShapeLayer.AddAfterChange(new ScrollHandler(ShapeLayerChanged));
        // The label's rendered/measured callbacks are used as its before/after pair and mapped
        // onto the sheet's changing/changed events.
        LabelLayer.AddRenderedHandler(new FocusHandler(LabelLayerChanging));
        LabelLayer.AddMeasuredHandler(new FocusHandler(LabelLayerChanged));
    }

    /// <summary>
    /// Unbind from the target object.
    /// </summary>
    protected override void Unbind()
    {
        // The base is unbound before the layer handlers are removed, which is the reverse of the
        // order used in Bind.
        base.Unbind();
        // A new delegate over the same method and the same instance compares equal to the one
        // added in Bind. That is what lets these removals match the earlier registrations.
        ShapeLayer.RemoveBeforeChange(new ScrollHandler(ShapeLayerChanging));
        ShapeLayer.RemoveAfterChange(new ScrollHandler(ShapeLayerChanged));
        LabelLayer.RemoveRenderedHandler(new FocusHandler(LabelLayerChanging));
        LabelLayer.RemoveMeasuredHandler(new FocusHandler(LabelLayerChanged));
    }

    /// <summary>
    /// The layer and member arguments are ignored: every shape change, whatever the member, raises
    /// the sheet's changing event.
    /// </summary>
    private void ShapeLayerChanging(ShapeElement layer, Placement member)
    {
        OnPropertySheetChanging(EventArgs.Empty);
    }

    private void ShapeLayerChanged(ShapeElement layer, Placement member)
    {
        OnPropertySheetChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Every label change is reported, with no filtering by the Sizing member. This differs from
    /// the polygonal sheet, which skips one member.
    /// </summary>
    private void LabelLayerChanging(LabelElement layer, Sizing member)
    {
        OnPropertySheetChanging(EventArgs.Empty);
    }

    private void LabelLayerChanged(LabelElement layer, Sizing member)
    {
        OnPropertySheetChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Gets or sets the indicator that border the shape.
    /// </summary>
    [PropertyName("Border Shape")]
    [Category("Shape")]
    [Description("Has the shape border?")]
    public bool IsBordered
    {
        get { return ShapeLayer.GetBordered(); }
        set { ShapeLayer.SetBordered(value); }
    }

    /// <summary>
    /// Gets or sets the border weight of the shape.
    /// </summary>
    [PropertyName("Border Weight")]
    [PropertyIndicator(typeof(ShapedLabelPropertyIndicator.IsBordered))]
    [Category("Shape")]
    [Description("The border weight")]
    [TypeConverter(typeof(WeightPropertyConverter))]
    public int BorderWeight
    {
        get { return ShapeLayer.GetBorderWidth(); }
        set { ShapeLayer.SetBorderWidth(value); }
    }

    /// <summary>
    /// Gets or sets the indicator that fill the shape.
    /// </summary>
    [PropertyName("Fill Shape")]
    [Category("Shape")]
    [Description("Has the shape filling?")]
    public bool IsFilled
    {
        get { return ShapeLayer.GetFilled(); }
        set { ShapeLayer.SetFilled(value); }
    }

    /// <summary>
    /// Gets or sets the alignment of text in the label.
    /// </summary>
    [PropertyName("Label Alignment")]
    [Category("Label")]
    [Description("The alignment of text in the label")]
    [TypeConverter(typeof(LabelAlignmentConverter))]
    public Tool LabelAlign
    {
        // The getter reads GetStyle2 while the setter writes through SetStyle. A change to either
        // call must keep them working on the same value.
        get { return LabelLayer.GetStyle2(); }
        set { LabelLayer.SetStyle(value); }
    }
}
