/*
 * Plot display modes with a TypeConverter, plus a ChangeHandler delegate for plot property
 * changes.
 */
using System.ComponentModel;

using Diagrams.Parameters;

namespace Commands 
{
	[TypeConverter(typeof(DisplayModeConverter))]
	public enum DisplayMode
	{	Default,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5,
		Option6,
		Option7,
		Option8,
		/// <summary>
		/// The named members alias the OptionN values. Line and Lines both equal Default, so at run
		/// time none of the three can be told apart from the others.
		/// </summary>
		Line = Default,
		Lines = Default,
		FillUpperArea = Option1,
		FillLowerArea = Option2,
		Points = Option3,
		Sticks = Option4,
		ConnectLine = Option5,
		HorizStairs = Option6,
		VertStairs = Option7,
		BeforeHorizStairs = Option8
	}
	
	public delegate void ChangeHandler (Plot sender, PlotProperty e);
}
