using System;

namespace QualetoInterop
{
    /// <summary>
    /// Raised when a value cannot be converted to the kind of value that an operation expects.
    /// </summary>
    [Serializable]
    public class NumericException : DefinitionError
    {
        public NumericException(string message) : base(message)
        {
        }
    }
}
