namespace Collections
{
	/// <summary>
	/// A parameter of a shape whose state is reported to shape handlers.
	/// </summary>
	public class ShapeParameter
	{
	}
}
