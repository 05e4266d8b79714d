using System;
using System.Reflection;

namespace RenreNex.Sheets 
{
	/// <summary>
	/// This is the general interface for a node or cell of the property sheet tree.
	/// </summary>
	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	public interface IPropertySheetNode : ICloneable {
		/// <summary>
		/// The displayed mame of the node in the property sheet.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The provider of the node.
		/// </summary>
		IPropertySheetProvider Provider { get; }

		/// <summary>
		/// The child nodes.
		/// </summary>
		IPropertySheetNodeList Nodes { get; }

		/// <summary>
		/// Initializes all the contents of the node for the first time.
		/// </summary>
		void InitContents();

		/// <summary>
		/// Copy the specified node to this node.
		/// </summary>
		void CopyContents(IPropertySheetNode node);
	}
}
