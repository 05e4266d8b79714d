using System.ComponentModel;

namespace Collections
{
	/// <summary>
	/// Shows the StyleKind values by name and parses them back in property editors.
	/// </summary>
	public class StyleKindConverter : EnumConverter
	{
		public StyleKindConverter()
			: base(typeof(StyleKind))
		{
		}
	}
}
