namespace ShapeParameters;

/// <summary>
/// An item that is anchored to its owner.
/// </summary>
public class AnchoredItem : global::Switching.AnchoredItemBase
{
    /// <summary>
    /// Gets the item this one belongs to.
    /// </summary>
    public global::ShapeParameters.SizedItem GetOrigin()
    {
        // The cast throws if the owner is not a SizedItem.
        return (global::ShapeParameters.SizedItem)base.GetOwner();
    }
}
