namespace App.Diagrams.Links
{
	/// <summary>
	/// Abstract, and adds nothing beyond passing the name to ValueSource.
	/// </summary>
	public abstract class NodeBase : global::Adapters.ValueSource
	{
		public NodeBase(string name) : base(name)
		{
		}
	}
}
