namespace b;

/// <summary>
/// An item that is connected to its owner.
/// </summary>
public class ConnectedItem : global::Listening.ConnectedItemBase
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
