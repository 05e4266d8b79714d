using System.Collections;
using System.Reflection;

namespace RenreNex.Sheets 
{
	/// <summary>
	/// This is the general interface for a list of nodes or cells of the property sheet tree.
	/// </summary>
	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	public interface IPropertySheetNodeList : IList {
		/// <summary>
		/// Initializes all the contents of the node for the first time.
		/// </summary>
		void InitContents();

		/// <summary>
		/// Copy the specified nodes to this node list.
		/// </summary>
		void CopyContents(IPropertySheetNodeList list);
	}
}
