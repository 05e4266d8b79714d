namespace Core;

public partial class Workspace
{
    /// <summary>
    /// An item that belongs to the workspace.
    /// </summary>
    protected partial class Slot : global::b.ItemBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Slot(Workspace owner)
        {
            // The workspace that holds this slot is kept so the slot can reach it later.
            this.owner = owner;
        }
    }
}
