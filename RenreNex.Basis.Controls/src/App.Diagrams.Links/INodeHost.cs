namespace App.Diagrams.Links
{
	/// <summary>
	/// A node that hosts a shape, its label and the description of the label.
	/// </summary>
	public abstract class INodeHost : NodeBase
	{
		protected INodeHost(string name) : base(name)
		{
		}

		protected INodeHost() : this(string.Empty)
		{
		}
	}
}
