namespace App.Boundaries;

/// <summary>
/// This class represents a node that has a model and a label.
/// </summary>
public class LinkedNode : global::App.Arrows.ElementContainerBase
{
    #region Public Members

    /// <summary>
    /// Gets the model of this element.
    /// </summary>
    public override global::App.Containers.ElementModel GetFirstEndpoint()
    {
        // Models are read by position: index 0 is the element model and index 1 is the label, and
        // a wrong type at either position throws on the cast.
        return (global::App.Containers.ElementModel)((global::ModelElements.IModelElement)this).GetModels()[0];
    }

    /// <summary>
    /// Gets the label of this element.
    /// </summary>
    public override global::Switching.LabelModel GetSecondEndpoint()
    {
        return (global::Switching.LabelModel)((global::ModelElements.IModelElement)this).GetModels()[1];
    }

    #endregion // Public Members
}
