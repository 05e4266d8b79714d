namespace ModelElements
{
	/// <summary>
	/// Which of its two points an element takes as its selection.
	/// </summary>
	public enum NodeValue
	{
		Primary,
		Secondary
	}
}
