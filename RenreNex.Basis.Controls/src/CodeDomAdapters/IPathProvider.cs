namespace CodeDomAdapters
{
	/// <summary>
	/// Supplies the dotted path of a named definition.
	/// </summary>
	public interface IPathProvider
	{
		string GetPath();
	}
}
