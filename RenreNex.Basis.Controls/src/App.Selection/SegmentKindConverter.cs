using System.ComponentModel;

namespace App.Selection
{
	/// <summary>
	/// Shows the SegmentKind values by name and parses them back in property editors.
	/// </summary>
	public class SegmentKindConverter : EnumConverter
	{
		public SegmentKindConverter()
			: base(typeof(SegmentKind))
		{
		}
	}
}
