using App.Containers;

namespace App.Boundaries
{
    /// <summary>
    /// Represents a valve.
    /// </summary>
    public class Valve : FlowElement
    {
        /// <summary>
        /// Get the body.
        /// </summary>
        public override ValveShape Body => (ValveShape)GetParts()[0];

        /// <summary>
        /// Get the connection.
        /// </summary>
        public override FlowConnection Connection => (FlowConnection)GetParts()[1];

        /// <summary>
        /// Get the rate.
        /// </summary>
        public override FlowRate Rate => ((FlowConnection)GetParts()[1]).GetRate();
    }
}
