using System;
using System.Reflection;

namespace RenreNex.Sheets 
{
	/// <summary>
	/// This is the general interface for a tree of the property sheet.
	/// </summary>
	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	public interface IPropertySheetTree : ICloneable {
		/// <summary>
		/// The root node of the property sheet tree.
		/// </summary>
		IPropertySheetNode Root { get; }

		/// <summary>
		/// Initializes all the contents of the property sheet tree.
		/// </summary>
		void InitContents();

		/// <summary>
		/// Copy the contents of the specified property sheet tree to this tree.
		/// </summary>
		void CopyContents(IPropertySheetTree tree);
	}
}
