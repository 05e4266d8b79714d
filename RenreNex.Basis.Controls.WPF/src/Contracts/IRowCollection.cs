using System.Collections;

namespace Contracts
{
	/// <summary>
	/// The rows of a flow list, counted and read by index.
	/// </summary>
	public interface IRowCollection : IEnumerable
	{
		/// <summary>
		/// Gets the number of rows.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Returns the row at the index.
		/// </summary>
		object GetItem(int index);
	}
}
