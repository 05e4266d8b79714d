namespace App.Boundaries;

/// <summary>
/// This class represents a shape whose placement options are always on
/// and cannot be switched off.
/// </summary>
public class LockedShape : global::App.Arrows.LayoutControl
{
    #region Public Members

    /// <summary>
    /// Gets the model of this element.
    /// </summary>
    public override global::App.Containers.PolygonModel GetAnchor()
    {
        // Index 0 must hold a PolygonModel; otherwise the cast throws.
        return (global::App.Containers.PolygonModel)((global::ModelElements.IModelElement)this).GetModels()[0];
    }

    /// <summary>
    /// Gets a boolean value indicating whether the element can be resized.
    /// </summary>
    protected override bool AllowsResize()
    {
        return true;
    }

    /// <summary>
    /// Gets a boolean value indicating whether the element can be rotated.
    /// </summary>
    protected override bool AllowsRotate()
    {
        return true;
    }

    /// <summary>
    /// Gets a boolean value indicating whether the element can be moved.
    /// </summary>
    protected override bool AllowsMove()
    {
        return true;
    }

    /// <summary>
    /// Setting the bounds directly is not allowed.
    /// </summary>
    protected override void SetBounds(double x, double y)
    {
        // Direct placement always throws, even though AllowsMove and AllowsResize return true.
        throw new System.InvalidOperationException();
    }

    /// <summary>
    /// Setting the position directly is not allowed.
    /// </summary>
    protected override void SetPosition(double x, double y)
    {
        throw new System.InvalidOperationException();
    }

    /// <summary>
    /// Gets a boolean value indicating whether the element can be selected.
    /// </summary>
    public override bool IsSelectable()
    {
        return true;
    }

    /// <summary>
    /// The element is always selectable.
    /// </summary>
    public override void SetSelectable(bool value)
    {
        // The flags are fixed at true; any attempt to set them throws, even when the value passed
        // is true.
        throw new global::System.NotSupportedException();
    }

    /// <summary>
    /// Gets a boolean value indicating whether the element is visible.
    /// </summary>
    public override bool IsVisible()
    {
        return true;
    }

    /// <summary>
    /// The element is always visible.
    /// </summary>
    public override void SetVisible(bool value)
    {
        throw new global::System.NotSupportedException();
    }

    /// <summary>
    /// Gets a boolean value indicating whether the element reacts to hovering.
    /// </summary>
    public override bool IsHoverable()
    {
        return true;
    }

    /// <summary>
    /// The element always reacts to hovering.
    /// </summary>
    public override void SetHoverable(bool value)
    {
        throw new global::System.NotSupportedException();
    }

    /// <summary>
    /// Gets a boolean value indicating whether the element can be dragged.
    /// </summary>
    public override bool IsDraggable()
    {
        return true;
    }

    /// <summary>
    /// The element can always be dragged.
    /// </summary>
    public override void SetDraggable(bool value)
    {
        throw new global::System.NotSupportedException();
    }

    #endregion // Public Members
}
