namespace App.Diagrams.Links
{
	/// <summary>
	/// Abstract, and adds nothing beyond passing the name to ObservableBase.
	/// </summary>
	public abstract class NodeBase : ObservableBase
	{
		public NodeBase(string name) : base(name)
		{
		}
	}
}
