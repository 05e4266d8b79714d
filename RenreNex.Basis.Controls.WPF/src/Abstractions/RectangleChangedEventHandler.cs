namespace Abstractions
{
	/// <summary>
	/// Handles a member of a rectangle that is about to change or has changed.
	/// </summary>
	public delegate void RectangleChangedEventHandler(Captions.RectangleBase sender, Options members);
}
