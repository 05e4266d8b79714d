/*
 * Pairs a file path with a shortened display form that is computed once, when the entry is built,
 * and only if the file exists at that moment. Equals, == and != all route through Matches, which
 * compares both the path and that display form.
 */
using System.IO;
using System.Text;

namespace App
{
	/// <summary>
	/// An entry of the recently used file.
	/// </summary>
	public sealed class FileEntry
	{
		private string path;
		private string displayPath;

		/// <summary>
		/// Return the file path.
		/// </summary>
		public string Path {
			get {
				return path;
			}
		}

		/// <summary>
		/// Return the shortened path to display.
		/// </summary>
		public string DisplayPath {
			get {
				return displayPath;
			}
		}

		/// <summary>
		/// Whether the file exists.
		/// </summary>
		public bool IsValid {
			get {
				// Reflects whether the file existed when the entry was constructed; the entry is
				// never re-checked afterwards.
				return displayPath != null;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public FileEntry(string path)
		{
			this.path = path;
			displayPath = MakeDisplayPath(path);
		}

		private static string MakeDisplayPath(string path)
		{
			if (path == null) {
				return null;
			}
			if (path.Length == 0) {
				return null;
			}
			return MakeDisplayPath(new FileInfo(path));
		}

		private static string MakeDisplayPath(FileInfo file)
		{
			if (file.Exists) {
				StringBuilder sb = new StringBuilder();
				sb.Insert(0, file.Name);
				DirectoryInfo dir = file.Directory;
				while (dir != null) {
					// Parent directories are prepended while the text is under 16 characters;
					// after that the root name and "..." finish it off. Example: for report.txt in
					// docs, under user, under home, "report.txt" (10) becomes "docs/report.txt"
					// (15), then "user/docs/report.txt" (20). The next step yields the root name
					// followed by ".../user/docs/report.txt".
					if (sb.Length < 16) {
						sb.Insert(0, System.IO.Path.DirectorySeparatorChar);
						sb.Insert(0, dir.Name);
						dir = dir.Parent;
					} else {
						sb.Insert(0, System.IO.Path.DirectorySeparatorChar);
						sb.Insert(0, "...");
						sb.Insert(0, dir.Root.Name);
						dir = null;
					}
				}
				return sb.ToString();
			}
			return null;
		}

		public override bool Equals(object obj)
		{
			return Matches(obj as FileEntry);
		}

		/// <summary>
		/// Whether the entries are equal.
		/// </summary>
		public bool Matches(FileEntry other)
		{
			// Casting to object keeps this null check from calling the overloaded == operator.
			if ((object)other == null) {
				return false;
			}
			return other.path == path && other.displayPath == displayPath;
		}

		public override int GetHashCode()
		{
			// Hashing only the path is consistent with Matches, because matching entries always
			// share a path.
			return path.GetHashCode();
		}

		public static bool operator ==(FileEntry x, FileEntry y)
		{
			// Comparing against object forces a reference check, which also covers both sides
			// being null, without recursing into this operator.
			if (x == (object)y) {
				return true;
			}
			if ((object)x == null) {
				return false;
			}
			if ((object)y == null) {
				return false;
			}
			return x.Matches(y);
		}

		public static bool operator !=(FileEntry x, FileEntry y)
		{
			return !(x == y);
		}
	}
}
