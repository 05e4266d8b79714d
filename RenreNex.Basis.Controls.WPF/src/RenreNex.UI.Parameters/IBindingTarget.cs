using System;
using System.Collections;

namespace RenreNex.UI.Parameters
{
	/// <summary>
	/// The flows whose parameters a grid view shows, in their order of priority.
	/// </summary>
	public interface IBindingTarget : ICollection
	{
		/// <summary>
		/// Returns the parameter at the index.
		/// </summary>
		FlowParameter this[int index] { get; }

		/// <summary>
		/// Tells whether the order of the flows gives their priority.
		/// </summary>
		bool IsPriorityUsed { get; }

		/// <summary>
		/// Exchanges the parameters at the two indices.
		/// </summary>
		void Swap(int index1, int index2);

		/// <summary>
		/// Occurs when a parameter was added or removed at the index.
		/// </summary>
		event EventHandler<RowIndexEventArgs> ItemChanged;

		/// <summary>
		/// Occurs when a parameter was moved to the index.
		/// </summary>
		event EventHandler<RowMoveEventArgs> ItemMoved;

		/// <summary>
		/// Occurs when the list was filled again.
		/// </summary>
		event EventHandler ListChanged;
	}
}
