namespace App.Kinds
{
    /// <summary>
    /// Marks a node that stands for an instance of a module.
    /// </summary>
    public interface ModuleInstanceType
    {
    }
}
