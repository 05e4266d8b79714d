using System;
using System.Reflection;

namespace RenreNex.Sheets 
{
	/// <summary>
	/// This is the general interface for property sheets.
	/// </summary>
	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	public interface IPropertySheet 
	{
		/// <summary>
		/// Occurs when the property sheet is being changed.
		/// </summary>
		event EventHandler PropertySheetChanging;
		
		/// <summary>
		/// Occurs when the property sheet has been changed.
		/// </summary>
		event EventHandler PropertySheetChanged;

		/// <summary>
		/// Occurs when the structure of the property sheet is being changed.
		/// </summary>
		event EventHandler PropertySheetRestructuring;

		/// <summary>
		/// Occurs when the structure of the property sheet has been changed.
		/// </summary>
		event EventHandler PropertySheetRestructured;

		/// <summary>
		/// The name of the object represented by the sheet.
		/// </summary>
		string GetObjectName();
	}
}
