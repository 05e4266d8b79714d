using System;

namespace ModelHosting
{
    /// <summary>
    /// Verifies that a model can be translated into code.
    /// </summary>
    public interface IModelValidator
    {
        /// <summary>
        /// Return whether the model is complete and consistent, so that its code can be generated.
        /// </summary>
        Boolean Verify();
    }
}
