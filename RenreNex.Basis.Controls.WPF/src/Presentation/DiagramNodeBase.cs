namespace Presentation
{
	/// <summary>
	/// A resizable node of a diagram that may or may not be edited in place.
	/// </summary>
	public abstract class DiagramNodeBase : ResizableNode
	{
		/// <summary>
		/// Creates the node with the given name.
		/// </summary>
		protected DiagramNodeBase(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Returns whether the node may be edited in place; true unless its kind says otherwise.
		/// </summary>
		protected virtual bool AllowsEditing()
		{
			return true;
		}

		/// <summary>
		/// Starts editing the node in place, if its kind allows it.
		/// </summary>
		public bool BeginEditing()
		{
			return AllowsEditing() && GetRenderCache().BeginEdit();
		}
	}
}
