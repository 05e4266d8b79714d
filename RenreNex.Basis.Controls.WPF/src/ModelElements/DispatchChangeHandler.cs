namespace ModelElements
{
	/// <summary>
	/// Handles a change of an element's model.
	/// </summary>
	public delegate void DispatchChangeHandler(App.Containers.ElementModel model, ChangeKind kind);
}
