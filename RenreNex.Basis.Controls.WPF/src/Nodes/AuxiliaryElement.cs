namespace Nodes
{
    /// <summary>
    /// The base of auxiliary elements.
    /// </summary>
    public abstract class AuxiliaryElement : CalculatedNodeBase
    {
        public AuxiliaryElement(string name)
            : base(name)
        {
        }
    }
}
