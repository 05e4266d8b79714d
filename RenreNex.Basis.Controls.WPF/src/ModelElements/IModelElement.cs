namespace ModelElements
{
	/// <summary>
	/// An element made of models: the primary one comes first.
	/// </summary>
	public interface IModelElement
	{
		/// <summary>
		/// Returns the models of the element.
		/// </summary>
		object[] GetModels();
	}
}
