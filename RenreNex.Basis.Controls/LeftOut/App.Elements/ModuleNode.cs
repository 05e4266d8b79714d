namespace App.Elements;

/// <summary>
/// This class represents a module node with a model, a label and a style.
/// </summary>
public class ModuleNode : NodeBase
{
    /// <summary>
    /// Gets the model of this element.
    /// </summary>
    public override global::App.Containers.ElementModel GetPrimaryPoint()
    {
        // Models by position: index 0 is the element, 1 the label and 2 the style, so the model
        // list must hold at least three entries for GetStyle.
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
