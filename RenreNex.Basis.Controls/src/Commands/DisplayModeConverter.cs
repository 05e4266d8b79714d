using System.ComponentModel;

namespace Commands
{
	/// <summary>
	/// Shows the DisplayMode values by name and parses them back in property editors.
	/// </summary>
	public class DisplayModeConverter : EnumConverter
	{
		/// <summary>
		/// The name written for each plot type, in the order of the values.
		/// </summary>
		private static readonly string[] names =
		{
			"Line", "FillUpperArea", "FillLowerArea", "Points", "Sticks",
			"ConnectLine", "HorizStairs", "VertStairs", "BeforeHorizStairs"
		};

		public DisplayModeConverter()
			: base(typeof(DisplayMode))
		{
		}

		/// <summary>
		/// Returns the name of a plot type.
		/// </summary>
		public static string Convert(DisplayMode mode)
		{
			return names[(int)mode];
		}

		/// <summary>
		/// Returns the plot type of a name; any name of the enum is read, without regard to case.
		/// </summary>
		public static DisplayMode Convert(string name)
		{
			int index = System.Array.IndexOf(names, name);
			return index >= 0 ? (DisplayMode)index : (DisplayMode)System.Enum.Parse(typeof(DisplayMode), name, true);
		}
	}
}

namespace Commands
{
	/// <summary>
	/// The titles of the plot types, as their lists show them.
	/// </summary>
	public static class DisplayModeTitles
	{
		/// <summary>
		/// The title of a plot type: its name.
		/// </summary>
		public static string Title(this DisplayMode mode)
		{
			return DisplayModeConverter.Convert(mode);
		}
	}
}
