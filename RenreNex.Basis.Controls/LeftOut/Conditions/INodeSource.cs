namespace Conditions
{
    /// <summary>
    /// The node source that is always enabled.
    /// </summary>
    public class INodeSource : SizedItem
    {
        /// <summary>
        /// Gets a value indicating whether the source is enabled.
        /// </summary>
        public override bool IsEnabled()
        {
            // Enabled unconditionally; no state is consulted.
            return true;
        }
    }
}
