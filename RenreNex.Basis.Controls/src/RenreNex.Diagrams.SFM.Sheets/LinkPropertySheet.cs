using System.Reflection;

namespace RenreNex.Diagrams.SFM.Sheets
{
	/// <summary>
	/// Represents the property sheet for the Link shape.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public abstract class LinkPropertySheet : RenreNex.Sheets.CurvePropertySheet
	{
	}
}
