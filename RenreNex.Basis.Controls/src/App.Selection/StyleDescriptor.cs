namespace App.Selection
{
	/// <summary>
	/// Describes a drawing style by its names and the layer types it draws.
	/// </summary>
	public abstract class StyleDescriptor
	{
		/// <summary>
		/// Returns the stable full name under which the style is stored.
		/// </summary>
		public abstract string GetFullName();

		/// <summary>
		/// Returns the name shown for the style.
		/// </summary>
		public abstract string GetDisplayName();

		/// <summary>
		/// Returns the layer types the style draws, in order.
		/// </summary>
		public abstract IContainer[] GetLayerTypes();

		public override string ToString()
		{
			return GetDisplayName();
		}
	}
}
