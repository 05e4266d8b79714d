namespace App.Boundaries
{
	/// <summary>
	/// The direction an arrow points in.
	/// </summary>
	public enum ArrowDirection
	{
		Right,
		Left,
		Up,
		Down
	}
}
