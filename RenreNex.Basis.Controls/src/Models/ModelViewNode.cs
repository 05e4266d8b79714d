namespace Models
{
	/// <summary>
	/// A node of a view of a model, attached to, detached from and activated on the model.
	/// </summary>
	public class ModelViewNode
	{
	}
}
