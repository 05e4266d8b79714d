namespace App.Elements;

/// <summary>
/// This class represents a view that connects a model with a channel source.
/// </summary>
public class ImageView : global::App.Boundaries.ConnectionBase
{
    /// <summary>
    /// Gets the model this view starts from.
    /// </summary>
    public override global::App.Containers.ElementModel GetFrom()
    {
        // Index 0 is the source model and index 1 the channel target, and each cast throws if the
        // model at that position has another type.
        return (global::App.Containers.ElementModel)((global::ModelElements.IModelElement)this).GetModels()[0];
    }

    /// <summary>
    /// Gets the channel source this view leads to.
    /// </summary>
    public override global::Switching.IChannelSource GetTo()
    {
        return (global::Switching.IChannelSource)((global::ModelElements.IModelElement)this).GetModels()[1];
    }
}
