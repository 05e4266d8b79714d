namespace App.Elements;

/// <summary>
/// This class represents a module view with a model, a label and a style.
/// </summary>
public class ModuleView : ModuleViewBase
{
    /// <summary>
    /// Gets the model of this element.
    /// </summary>
    public override global::App.Containers.ElementModel GetPrimaryPoint()
    {
        // Same positional layout as ModuleNode: index 0 the element, 1 the label, 2 the style.
        return (global::App.Containers.ElementModel)((global::ModelElements.IModelElement)this).GetModels()[0];
    }

    /// <summary>
    /// Gets the label of this element.
    /// </summary>
    public override global::Switching.LabelModel GetSecondaryPoint()
    {
        return (global::Switching.LabelModel)((global::ModelElements.IModelElement)this).GetModels()[1];
    }

    private global::Switching.StyleModel GetStyle()
    {
        return (global::Switching.StyleModel)((global::ModelElements.IModelElement)this).GetModels()[2];
    }
}
