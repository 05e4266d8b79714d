using System.Collections;

namespace Collections
{
	/// <summary>
	/// A named source of bound values, with its properties by key.
	/// </summary>
	public interface IBindingSource
	{
		/// <summary>
		/// Gets the bound values by key.
		/// </summary>
		IDictionary A();

		IDictionary Properties { get; }

		object GetName();
	}
}
