namespace ShapeParameters;

/// <summary>
/// An item that has a position within its owner.
/// </summary>
public class PositionedItem : global::App.Kinds.PositionedItemBase
{
    /// <summary>
    /// Gets the item this one belongs to.
    /// </summary>
    public global::ShapeParameters.SizedItem GetOrigin()
    {
        // The cast throws if the owner is not a SizedItem.
        return (global::ShapeParameters.SizedItem)base.GetOwner();
    }

    /// <summary>
    /// The owner and index are passed unchanged to the base constructor.
    /// </summary>
    public PositionedItem(global::ShapeParameters.SizedItem owner, int index)
        : base(owner, index)
    {
    }
}
