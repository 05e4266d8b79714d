namespace App.Boundaries;

/// <summary>
/// This class represents a node that has a model and a channel source.
/// </summary>
public class PairedNode : global::App.Arrows.DualElementBase
{
    #region Public Members

    /// <summary>
    /// Gets the model of this element.
    /// </summary>
    public override global::App.Containers.ElementModel GetPrimaryPoint()
    {
        // Index 0 is the element model and index 1 the channel source; a model of the wrong type
        // throws on the cast.
        return (global::App.Containers.ElementModel)((global::ModelElements.IModelElement)this).GetModels()[0];
    }

    /// <summary>
    /// Gets the channel source of this element.
    /// </summary>
    public override global::Switching.IChannelSource GetSecondaryPoint()
    {
        return (global::Switching.IChannelSource)((global::ModelElements.IModelElement)this).GetModels()[1];
    }

    #endregion // Public Members
}
