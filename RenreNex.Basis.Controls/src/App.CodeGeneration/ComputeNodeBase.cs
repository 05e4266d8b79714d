using CodeDomAdapters;
using ModelGraph;

namespace App.CodeGeneration
{
    /// <summary>
    /// Represents a compute node which has no handle.
    /// </summary>
    public abstract class ComputeNodeBase: CodeGenerator
    {
        /// <summary>
        /// Override the base class.
        /// </summary>
        public override DynamicValue CreateHandle()
        {
            // These nodes have no runtime handle, so callers must accept null here.
            return null;
        }
    }
}
