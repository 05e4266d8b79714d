namespace Collections
{
	/// <summary>
	/// Something that holds a binding source and shows it.
	/// </summary>
	public interface IBindingHost
	{
	}
}
