using System;

namespace App
{
	/// <summary>
	/// A list of recently used files.
	/// </summary>
	public class RecentFileList
	{
		private FileEntryCollection entries = new FileEntryCollection();

		/// <summary>
		/// Return the entries.
		/// </summary>
		public FileEntryCollection Entries {
			get {
				return entries;
			}
		}

		/// <summary>
		/// Remove the entries whose files are not available.
		/// </summary>
		public void RemoveUnavailable()
		{
			// Walks backwards so a removal never shifts entries still to be checked. IsValid was
			// fixed when each entry was built.
			for (int i = entries.Count - 1; i >= 0; i--) {
				if (!entries[i].IsValid) {
					entries.RemoveAt(i);
				}
			}
		}
	
		/// <summary>
		/// Limit the count of the entries.
		/// </summary>
		public void Truncate(int count)
		{
			// A negative count clears the list. Entries are dropped from the end, the end opposite
			// to where MoveToFront inserts.
			while (entries.Count > Math.Max(0, count)) {
				entries.RemoveAt(entries.Count - 1);
			}
		}
	
		/// <summary>
		/// Return the file paths.
		/// </summary>
		public String[] GetNames()
		{
			var a = new String[entries.Count];
			for (int i=0; i<a.Length; i++) {
				a[i] = entries[i].Path;
			}
			return a;
		}

		/// <summary>
		/// Add the file paths.
		/// </summary>
		public void AddPaths(String[] xs)
		{
			for (int i=0; i<xs.Length; i++) {
				// Appended in the given order, with no check for duplicates.
				entries.AddEntry(new FileEntry(xs[i]));
			}
		}

		/// <summary>
		/// Move the entry to the front of the list.
		/// </summary>
		public void MoveToFront(FileEntry x)
		{
			// An entry already at index 0 stays put. Otherwise x ends up first: a removal event
			// fires if it was present, then an insertion event.
			var i = entries.IndexOfEntry(x);
			if (i > 0) {
				entries.RemoveAt(i);
				entries.InsertEntry(0, x);
			} else if (i < 0) {
				entries.InsertEntry(0, x);
			}
		}
	}
}
