namespace App.Auxiliaries
{
    /// <summary>
    /// The base of auxiliary nodes.
    /// </summary>
    public abstract class AuxiliaryBase : AuxiliaryRoot
    {
        public AuxiliaryBase(string name)
            : base(name)
        {
        }
    }
}
