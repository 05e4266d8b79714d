namespace Nodes
{
    /// <summary>
    /// The base of auxiliary node kinds.
    /// </summary>
    public abstract class AuxiliaryNodeBase : AuxiliaryElement
    {
        public AuxiliaryNodeBase(string name)
            : base(name)
        {
        }
    }
}
