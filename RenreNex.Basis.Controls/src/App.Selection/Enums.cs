using System.ComponentModel;

namespace App.Selection
{
	/// <summary>
	/// The method of integration of a simulation.
	/// </summary>
	public enum ViewState
	{
		Euler,
		RungeKutta2,
		RungeKutta4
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
		Straight,
		Polyline
	}

	/// <summary>
	/// The generator of the random numbers of a simulation.
	/// </summary>
	public enum PriorityLevel
	{
		Simple,
		SimpleWithSeed,
		Strong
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
		Left,
		Right,
		Top,
		Bottom,
		InnerLeft,
		InnerRight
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
		Start,
		End,
		Font,
		Text,
		Reference
	}

	public enum AnchorKind
	{
		Default
	}

	public enum LabelKind
	{
		Default,
		Definition,
		Instance,
		Option3,
		Option4
	}
}
