using System.Reflection;

namespace RenreNex.Sheets 
{
	/// <summary>
	/// The provider that extracts the property sheet.
	/// </summary>
	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	public interface IPropertySheetProvider {
		/// <summary>
		/// Returns the property sheet.
		/// </summary>
		IPropertySheet GetPropertySheet();
	}
}
