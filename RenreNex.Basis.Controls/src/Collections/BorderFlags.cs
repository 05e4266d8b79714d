using System;

namespace Collections 
{
	/// <summary>
	/// Specified the layout style of the line.
	/// </summary>
	[Flags]
	public enum BorderFlags
	{
		/// <summary>Specifies the plain layout style.</summary>
		None = 0,

		/// <summary>Specifies the layout style where the line has arrow at the beginning.</summary>
		StartArrow = 1,

		/// <summary>Specifies the layout style where the line has arrow at the end.</summary>
		EndArrow = 2,

		/// <summary>Specifies the layout style where the line has ball at the beginning.</summary>
		StartBall = 4,

		/// <summary>Specifies the layout style where the line has ball at the end.</summary>
		EndBall = 8,
		
		/// <summary>Specifies the layout style where the line has two arrow at the begin and at the end.</summary>
		Arrows = 3,
		
		/// <summary>Specifies the layout style where the line has balls at the beginning and at the end.</summary>
		Balls = 12,

		/// <summary>Specifies the layout style where the line has the maximum number of decorations at the beginning and at the end.</summary>
		All = 15,
		/// <summary>
		/// Same value as All; the two names are aliases, so code switching on this enum cannot list
		/// both.
		/// </summary>
		Maximum = 15,

		/// <summary>The start of the element's range changes.</summary>
		Start = 16,

		/// <summary>The position of the element's range changes.</summary>
		Position = 32,

		/// <summary>The length of the element's range changes.</summary>
		Length = 64,

		/// <summary>The value of the element's range changes.</summary>
		Value = 128,
	}
}
