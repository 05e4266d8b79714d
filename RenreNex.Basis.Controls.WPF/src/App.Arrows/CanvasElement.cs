namespace App.Arrows;

/// <summary>
/// This class represents a graphic element on a canvas.
/// </summary>
public class CanvasElement : GraphicElement
{
    public CanvasElement(string name)
        : base(name)
    {
    }

    /// <summary>
    /// Gets the model of this element.
    /// </summary>
    public override global::App.Containers.ElementModel GetPrimaryPoint()
    {
        // Index 0 of GetModels must hold an ElementModel; otherwise the cast throws.
        return (global::App.Containers.ElementModel)((global::ModelElements.IModelElement)this).GetModels()[0];
    }
}
