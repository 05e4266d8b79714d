/*
 * Declares the kind enums used for collection styling; each plain enum numbers its members from 0,
 * and only LayerFlags is a bit set.
 */
using System;
using System.ComponentModel;

namespace Collections
{
	/// <summary>
	/// Tools that work through TypeDescriptor, such as property grids, convert values of this enum
	/// with StyleKindConverter.
	/// </summary>
	[TypeConverter(typeof(StyleKindConverter))]
	public enum StyleKind
	{
		Default,
		Option1,
		Option2,
		Option3
	}

	internal enum AlignKind
	{
		None,
		Start,
		End
	}

	/// <summary>
	/// Each member is one bit, so values can be combined; None means no bit is set.
	/// </summary>
	[Flags]
	public enum LayerFlags
	{
		None = 0,
		First = 1,
		Second = 2,
		Third = 4,
		Fourth = 8
	}

	public enum ModeKind
	{
		Normal,
		Option1,
		Option2
	}

	/// <summary>
	/// Default, with value 0, is the only member.
	/// </summary>
	public enum ShapeState
	{
		Default
	}

	/// <summary>
	/// Default is 0 and Option17 is 17.
	/// </summary>
	public enum ColorKind
	{
		Default,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5,
		Option6,
		Option7,
		Option8,
		Option9,
		Option10,
		Option11,
		Option12,
		Option13,
		Option14,
		Option15,
		Option16,
		Option17
	}

	public enum FontKind
	{
		Default,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5,
		Option6,
		Option7,
		Option8,
		Option9,
		Option10,
		Option11,
		Option12,
		Option13,
		Option14,
		Option15,
		Option16,
		Option17
	}
}
