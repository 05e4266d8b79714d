using System.ComponentModel;

namespace Commands
{
	/// <summary>
	/// Shows the DisplayMode values by name and parses them back in property editors.
	/// </summary>
	public class DisplayModeConverter : EnumConverter
	{
		public DisplayModeConverter()
			: base(typeof(DisplayMode))
		{
		}
	}
}
