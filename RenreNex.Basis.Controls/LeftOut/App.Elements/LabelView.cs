namespace App.Elements;

/// <summary>
/// This class represents a view with a label that cannot be edited.
/// </summary>
public class LabelView : global::App.Boundaries.TextShapeBase
{
    /// <summary>
    /// Gets the label of this element.
    /// </summary>
    public override global::Switching.IChangeTarget GetLabel()
    {
        // Index 0 must implement IChangeTarget; otherwise the cast throws.
        return (global::Switching.IChangeTarget)((global::ModelElements.IModelElement)this).GetModels()[0];
    }

    /// <summary>
    /// Gets a boolean value indicating whether the label can be edited.
    /// </summary>
    protected override bool IsLabelEditable()
    {
        return false;
    }
}
