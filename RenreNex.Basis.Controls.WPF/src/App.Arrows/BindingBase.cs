namespace App.Arrows
{
	/// <summary>
	/// A shape bound to the element it links.
	/// </summary>
	public abstract class BindingBase : ShapeNode
	{
		/// <summary>
		/// Creates the shape with the given name.
		/// </summary>
		protected BindingBase(string name)
			: base(name)
		{
		}
	}
}
