namespace App.Selection
{
	/// <summary>
	/// Describes a kind of model element by its stored type name, its display name and the layer
	/// types it is defined by.
	/// </summary>
	public abstract class ElementDescriptorBase
	{
		/// <summary>
		/// Returns the stable type name under which the element kind is stored.
		/// </summary>
		public abstract string GetTypeName();

		/// <summary>
		/// Returns the name shown for the element kind.
		/// </summary>
		public abstract string GetDisplayName();

		/// <summary>
		/// Returns the layer types that define the element kind, in order.
		/// </summary>
		public abstract IContainer[] GetDefinitions();

		public override string ToString()
		{
			return GetDisplayName();
		}
	}
}
