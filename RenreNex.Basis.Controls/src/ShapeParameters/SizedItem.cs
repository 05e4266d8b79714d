namespace ShapeParameters;

/// <summary>
/// An item that has a size within its owner.
/// </summary>
public class SizedItem : global::App.Kinds.SizedItemBase
{
    /// <summary>
    /// Gets the item this one belongs to.
    /// </summary>
    public global::ShapeParameters.SizedItem GetOrigin()
    {
        // Owners are SizedItems as well, so the items can form a chain; the cast throws if the
        // owner is of another type.
        return (global::ShapeParameters.SizedItem)base.GetOwner();
    }

    public SizedItem(global::ShapeParameters.SizedItem owner, int first, int second)
        : base(owner, first, second)
    {
    }
}
