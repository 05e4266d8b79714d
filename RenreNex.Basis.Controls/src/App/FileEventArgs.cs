using System;

namespace App
{
	/// <summary>
	/// The arguments of an event related to the file entry.
	/// </summary>
	public class FileEventArgs: EventArgs
	{
		/// <summary>
		/// Set only by the constructor and read-only afterwards.
		/// </summary>
		private FileEntry file;

		/// <summary>
		/// Return the file entry.
		/// </summary>
		public FileEntry File {
			get {
				return file;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public FileEventArgs(FileEntry file)
		{
			this.file = file;
		}
	}

	/// <summary>
	/// The arguments of the event when the file entry is replaced.
	/// </summary>
	public class FileEntryReplacedEventArgs: EventArgs
	{
		/// <summary>
		/// FileEntryCollection raises this only when OldEntry and NewEntry are unequal. Index is
		/// the slot both of them occupied in turn.
		/// </summary>
		private FileEntry oldEntry;
		private FileEntry newEntry;
		private int index;

		/// <summary>
		/// Return the old entry.
		/// </summary>
		public FileEntry OldEntry {
			get {
				return oldEntry;
			}
		}

		/// <summary>
		/// Return the new entry.
		/// </summary>
		public FileEntry NewEntry {
			get {
				return newEntry;
			}
		}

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
		public FileEntryReplacedEventArgs(FileEntry oldEntry, FileEntry newEntry, int index)
		{
			this.oldEntry = oldEntry;
			this.newEntry = newEntry;
			this.index = index;
		}
	}
}
