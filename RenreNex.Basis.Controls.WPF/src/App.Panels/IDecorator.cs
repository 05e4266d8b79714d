using Presentation;

namespace App.Panels
{
	/// <summary>
	/// A decorator of a node shown on a panel.
	/// </summary>
	public interface IDecorator : INodeDecorator
	{
	}
}
