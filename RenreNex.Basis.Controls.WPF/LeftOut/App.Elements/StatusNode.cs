using App.Boundaries;
using Switching;

namespace App.Elements
{
    /// <summary>
    /// Represents a status node.
    /// </summary>
    public class StatusNode : StatusBase
    {
        /// <summary>
        /// Get the indicator.
        /// </summary>
        public override IChangeTarget Indicator => (IChangeTarget)GetParts()[0];
    }
}
