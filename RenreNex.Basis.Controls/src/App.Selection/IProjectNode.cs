/*
 * Declares project nodes that load from XML and save to XML, and titled containers that hand out
 * one node.
 */
using System.Xml;

namespace App.Selection
{
	public interface IProjectNode
	{
		void Reset ();

		void Add (IProjectNode node);

		bool Load (XmlReader reader);

		void Save (XmlWriter writer);

		NodeStatus GetStatus ();

		NodeOwner GetOwner ();
	}

	public interface IContainer
	{
		IProjectNode GetNode ();

		string Title { get; }
	}
}
