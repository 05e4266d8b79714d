using System;

namespace App.Tabs
{
	/// <summary>
	/// The arguments of an event related to the file entry at the index.
	/// </summary>
	public class FileEntryIndexEventArgs: FileEventArgs
	{
		/// <summary>
		/// For an addition, the entry's new position; for a removal, the position it held before
		/// being removed.
		/// </summary>
		private int index;

		/// <summary>
		/// Return the index.
		/// </summary>
		public int Index {
			get {
				return index;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public FileEntryIndexEventArgs(FileEntry file, int index): base(file)
		{
			this.index = index;
		}
	}
}
