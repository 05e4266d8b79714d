namespace App.Selection
{
	/// <summary>
	///The tab page
	/// </summary>
	public partial class ControlAdapter
	{
		/// <summary>
		/// Releases the resources used by the adapter.
		/// </summary>
		public virtual void Dispose()
		{
		}
	}
}
