using System;

namespace QualetoInterop
{
    /// <summary>
    /// Raised while a model is being defined, when an expression, an array or an entity does not
    /// fit the place where it is used.
    /// </summary>
    [Serializable]
    public class DefinitionError : Exception
    {
        public DefinitionError(string message) : base(message)
        {
        }
    }
}
