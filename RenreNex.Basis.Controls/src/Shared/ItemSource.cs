namespace Shared
{
	/// <summary>
	/// A holder of one item of the model, which its subclasses read as their own kind.
	/// </summary>
	public class ItemSource
	{
		private object item;

		/// <summary>
		/// The item held, or null.
		/// </summary>
		public object Item
		{
			get
			{
				return item;
			}
			set
			{
				item = value;
			}
		}
	}
}
