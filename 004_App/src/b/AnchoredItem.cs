namespace b;

/// <summary>
/// An item that is anchored to its owner.
/// </summary>
public class AnchoredItem : global::Switching.AnchoredItemBase
{
    /// <summary>
    /// Gets the item this one belongs to.
    /// </summary>
    public global::b.SizedItem GetOrigin()
    {
        // The cast throws if the owner is not a SizedItem.
        return (global::b.SizedItem)base.GetOwner();
    }
}
