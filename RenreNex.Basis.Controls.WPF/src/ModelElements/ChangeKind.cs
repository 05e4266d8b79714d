namespace ModelElements
{
	/// <summary>
	/// What of an element's model has changed: its geometry (position, size, bounds) or its look
	/// (selection, enabled state, thickness, highlight, style).
	/// </summary>
	public enum ChangeKind
	{
		Position,
		Size,
		Bounds,
		Selection,
		Enabled,
		Thickness,
		Highlighted,
		Style
	}
}
