using System;

namespace RenreNex.UI.Names
{
	/// <summary>
	/// A list of named entries that tells before and after its selection changes and when its
	/// entries change.
	/// </summary>
	public interface IDomainTree
	{
		/// <summary>
		/// Gets or sets the list whose entries are shown.
		/// </summary>
		INameList ItemSource { get; set; }

		/// <summary>
		/// Gets or sets the index of the selected entry, or -1.
		/// </summary>
		int SelectedIndex { get; set; }

		/// <summary>
		/// Raised before the selection changes, while the old entry is still selected.
		/// </summary>
		event EventHandler SelectionChanging;

		/// <summary>
		/// Raised after the selection has changed.
		/// </summary>
		event EventHandler SelectionChanged;

		/// <summary>
		/// Raised when entries were added, removed, renamed or moved.
		/// </summary>
		event EventHandler ItemsChanged;

		/// <summary>
		/// Shows the entries of the list again.
		/// </summary>
		void Refresh();
	}

	/// <summary>
	/// A list of named entries that can be edited.
	/// </summary>
	public interface INameList
	{
		int Count { get; }

		string GetName(int index);

		void SetName(int index, string name);

		void RemoveAt(int index);

		void Move(int sourceIndex, int targetIndex);

		/// <summary>
		/// Raised when the entries have changed.
		/// </summary>
		void AddChanged(EventHandler handler);

		void RemoveChanged(EventHandler handler);
	}
}
