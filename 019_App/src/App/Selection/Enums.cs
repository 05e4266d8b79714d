using System.ComponentModel;

namespace App.Selection
{
	public enum ViewState
	{
		Default,
		Option1,
		Option2
	}

	public enum PlacementKind
	{
		Default,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5,
		Option6,
		Option7,
		Option8
	}

	/// <summary>
	/// The type converter sets how these values appear and parse in property editors.
	/// </summary>
	[TypeConverter(typeof(SegmentKindConverter))]
	public enum SegmentKind
	{
		Default,
		Option1
	}

	public enum PriorityLevel
	{
		Default,
		Option1,
		Option2
	}

	public enum ShapeKind
	{
		Default
	}

	public enum LinkKind
	{
		Default,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5
	}

	public enum FlowKind
	{
		Default
	}

	public enum PortKind
	{
		Default,
		Option1,
		Option2,
		Option3,
		Option4
	}

	public enum EdgeKind
	{
		Default,
		Option1,
		Option2,
		Option3,
		Option4
	}

	public enum AnchorKind
	{
		Default
	}

	public enum LabelKind
	{
		Default,
		Option1,
		Option2,
		Option3,
		Option4
	}
}
