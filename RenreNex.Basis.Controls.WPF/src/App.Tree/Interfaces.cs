namespace App.Tree
{
	/// <summary>
	/// Checks whether a tree item is valid.
	/// </summary>
	public interface IPlotValidator
	{
		/// <summary>
		/// Decides whether the given tree item is valid.
		/// </summary>
		bool IsValid(TreeItem item);
	}

	/// <summary>
	/// Creates a template tree item.
	/// </summary>
	public interface ILayerProvider
	{
		/// <summary>
		/// Returns a new template tree item.
		/// </summary>
		TreeItem CreateTemplate();
	}
}
