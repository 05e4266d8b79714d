namespace App.Elements
{
    /// <summary>
    /// The base shell control.
    /// </summary>
    public abstract class ShellControl : App.Boundaries.ContainerBase
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="name">The name of the control.</param>
        public ShellControl(string name) : base(name)
        {
        }
    }
}
