using RenreNex.Lang.Simulations;

using System;

namespace ModelHosting
{
    /// <summary>
    /// Represents an error that occurs when the code of a simulation model cannot be compiled.
    /// </summary>
    [Serializable]
    public class SimulationModelException : SimulationException
    {
        /// <summary>
        /// Create an exception with the specified message.
        /// </summary>
        public SimulationModelException(String message) : base(message)
        {
        }
    }
}
