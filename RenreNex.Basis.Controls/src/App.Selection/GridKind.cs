namespace App.Selection 
{
	/// <summary>
	/// Specified the layout pen style.
	/// </summary>
	public enum GridKind
	{
		/// <summary>Specifies a custom unpredefined style.</summary>
		Custom,

		/// <summary>Specifies a solid line.</summary>
		Solid,
		/// <summary>
		/// Members from here on carry no documentation; their numeric order still matters if values
		/// are stored or compared.
		/// </summary>
		Dash,
		Dot,
		DashDot,
		DashDotDot,
		Style6,
		Style7,
		Created,
		Loaded,
		Reset,
		Moved,
		Resized,
		Restyled,
		Selected,
		Deselected,
		Rows,
		Columns,
		Segment,
		BorderAvailability,
		BorderThickness,
		BorderColor,
		BorderStyle,
		FillAvailability,
		FillColor,
		FillStyle
	}
}
