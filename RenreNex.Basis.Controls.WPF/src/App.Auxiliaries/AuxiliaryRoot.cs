using Nodes;

namespace App.Auxiliaries
{
    /// <summary>
    /// The root of auxiliary node types.
    /// </summary>
    public abstract class AuxiliaryRoot : AuxiliaryNodeBase
    {
        public AuxiliaryRoot(string name)
            : base(name)
        {
        }
    }
}
