using System;
using System.Text;
using Core;

namespace Core
{
	/// <summary>
	/// The symbol may be used to create the identifiers which are unique on the run-time, 
	/// if we use the symbol together with the parent object identifier, for example.
	/// </summary>
	/// <remarks>You should not use '_' as the last character, because it is intended 
	/// for the internal use, where you should avoid any conflicts under mapping a string 
	/// to the symbol.</remarks>
	public sealed class VersionedName : IComparable
	{
		/// <summary>
		/// Return a copy of the symbol with the specified index.
		/// </summary>
		public static VersionedName WithNumber(VersionedName name, long number)
		{
			// A non-negative number yields an indexed symbol whose source and display are the base
			// forms with the digits appended, so WithNumber(x, 3) on base "a_" gives "a_3".
			if (number >= 0L)
			{
				return new VersionedName(name.baseSource + number.ToString(), name.baseName + number.ToString(), name.baseSource, name.baseName, number);
			}
			else
			{
				// A negative number always drops the index and stores -1, so every negative
				// argument yields the same unindexed key.
				return new VersionedName(name.baseSource, name.baseName, name.baseSource, name.baseName, -1L);
			}
		}

		/// <summary>
		/// Return a text representation of the symbol.
		/// </summary>
		public static string SafeSource(VersionedName name)
		{
			if (name != null) return name.Source(); else return "";
		}

		/// <summary>
		/// Return a regular text representation of the symbol.
		/// </summary>
		public static string SafeDisplay(VersionedName name)
		{
			if (name != null) return name.Display(); else return "";
		}

		/// <summary>
		/// Mappes a string to symbol identifier.
		/// </summary>
		private static string ToIdentifier(string text)
		{
			// Letters, digits and '_' are kept, other characters become '_', and whitespace runs
			// collapse to a single '_' only between two kept characters. For example "my var" maps
			// to "my_var" and "a+b" maps to "a_b".
			StringBuilder builder = new StringBuilder(text.Length);
			bool spaceSeen = false;
			bool separatorLast = false;
			int index = 0;
			while (index < text.Length)
			{
				char ch = text[index];
				if (ch == '_')
				{
					builder.Append(ch);
					spaceSeen = false;
					separatorLast = true;
				}
				else if (char.IsLetter(ch) || char.IsDigit(ch))
				{
					// A pending space emits '_' only when text already exists and the last output
					// is not already a separator, so "a_ b" stays "a_b" rather than "a__b".
					if (!spaceSeen)
					{
						builder.Append(ch);
					}
					else if (builder.Length == 0)
					{
						builder.Append(ch);
					}
					else if (separatorLast)
					{
						builder.Append(ch);
					}
					else
					{
						builder.Append('_');
						builder.Append(ch);
					}
					spaceSeen = false;
					separatorLast = false;
				}
				else if (char.IsWhiteSpace(ch))
				{
					spaceSeen = true;
				}
				else
				{
					// Punctuation counts both as a separator and as a space, so a following letter
					// does not add a second '_'.
					builder.Append('_');
					spaceSeen = true;
					separatorLast = true;
				}
				index++;
			}
			// Trailing whitespace leaves one '_' at the end, which is why the class remarks
			// reserve a trailing '_' for internal use.
			if (spaceSeen && (!separatorLast))
			{
				builder.Append('_');
			}
			return builder.ToString();
		}

		/// <summary>
		/// Returns the position where a trailing index starts, or the string length if there is no index.
		/// </summary>
		private static int FindNumberStart(string text)
		{
			bool hasDigits = false;
			int position = text.Length;
			// Trailing whitespace is skipped before the digits are scanned, so "x12 " finds its
			// index at position 1.
			while (position > 0 && char.IsWhiteSpace(text[position - 1]))
			{
				position--;
			}
			while (position > 0 && char.IsDigit(text[position - 1]))
			{
				position--;
				hasDigits = true;
			}
			// Returning the full length means "no index"; Parse relies on that to pick the
			// unindexed branch.
			if (!hasDigits)
			{
				return text.Length;
			}
			return position;
		}

		/// <summary>
		/// Represents an empty symbol with invalid index equal to -1.
		/// </summary>
		public static readonly VersionedName Empty = new VersionedName("", "", "", "", -1L);

		/// <summary>
		/// Equality, hashing and ordering use only baseName and number; source and display are
		/// ignored.
		/// </summary>
		private string source;
		private string display;
		private string baseSource;
		private string baseName;
		private long number;

		/// <summary>
		/// Returns the original text of the symbol.
		/// </summary>
		public string Source()
		{
			return source;
		}

		/// <summary>
		/// Returns the regular text representation of the symbol.
		/// </summary>
		public string Display()
		{
			return display;
		}

		/// <summary>
		/// Returns the identifier of the symbol without its index.
		/// </summary>
		public string BaseName()
		{
			return baseName;
		}

		/// <summary>
		/// Returns the index of the symbol or -1 if it has no index.
		/// </summary>
		public long Number()
		{
			return number;
		}

		private VersionedName(string source, string display, string baseSource, string baseName, long number)
		{
			this.source = source;
			this.display = display;
			this.baseSource = baseSource;
			this.baseName = baseName;
			this.number = number;
		}

		/// <summary>
		/// Returns the string representation of the symbol.
		/// </summary>
		public override string ToString()
		{
			return display;
		}

		/// <summary>
		/// Return a flag which indicates whether this symbol and symbol 
		/// passed as an argument both corresponds to the equal identifiers, 
		/// regardless of the original forms.
		/// </summary>
		public bool HasSameKey(VersionedName other)
		{
			// The other symbol must not be null here; the operators and Equals check for null
			// before calling.
			return ((other.baseName == baseName) && (other.number == number));
		}

		/// <summary>
		/// Returns a hash code for this symbol.
		/// </summary>
		public override int GetHashCode()
		{
			// Consistent with HasSameKey, because the hash combines exactly the two key fields.
			return baseName.GetHashCode() ^ number.GetHashCode();
		}

		/// <summary>
		/// Returns a flag which indicates whether this object instance is equal to the specified object.
		/// </summary>
		public override bool Equals(object value)
		{
			VersionedName other = (value as VersionedName);
			if (other == null) return false;
			return this.HasSameKey(other);
		}

		/// <summary>
		/// Returns a flag which indicates whether this object instance is equal to the specified object.
		/// </summary>
		public static bool operator ==(VersionedName left, VersionedName right)
		{
			// The casts to object avoid calling this operator again recursively.
			if (left == (object)right) return true;
			if ((object)left == null) return false;
			if ((object)right == null) return false;
			return left.HasSameKey(right);
		}

		/// <summary>
		/// Returns a flag which indicates whether this object instance isn't equal to the specified object.
		/// </summary>
		public static bool operator !=(VersionedName left, VersionedName right)
		{
			return (!(left == right));
		}

		/// <summary>
		/// Returns True if the first operand is less than the second one.
		/// </summary>
		public static bool operator <(VersionedName left, VersionedName right)
		{
			return (Compare(left, right) < 0);
		}

		/// <summary>
		/// Returns True if the first operand is less than or equal to the second one.
		/// </summary>
		public static bool operator <=(VersionedName left, VersionedName right)
		{
			return (Compare(left, right) <= 0);
		}

		/// <summary>
		/// Returns True if the first operand is greater than the second one.
		/// </summary>
		public static bool operator >(VersionedName left, VersionedName right)
		{
			return (Compare(left, right) > 0);
		}

		/// <summary>
		/// Returns True if the first operand is greater than or equal to the second one.
		/// </summary>
		public static bool operator >=(VersionedName left, VersionedName right)
		{
			return (Compare(left, right) >= 0);
		}

		/// <summary>
		/// Compares the current instance with another object of the same type and returns 
		/// an integer that indicates whether the current instance precedes, follows, 
		/// or occurs in the same position in the sort order as the other object.
		/// </summary>
		public int CompareTo(object value)
		{
			// Casting throws when the argument is a different type; a null argument sorts before
			// this instance.
			return this.CompareNodes((VersionedName)value);
		}

		/// <summary>
		/// Compares the current instance with another object of the same type and returns
		/// an integer that indicates whether the current instance precedes, follows,
		/// or occurs in the same position in the sort order as the other object.
		/// </summary>
		public int CompareNodes(VersionedName other)
		{
			if (other == null) return 1;
			// The comparison uses the current culture, so ordering of base names can vary with the
			// culture, while equality uses ordinal ==.
			int result = string.Compare(baseName, other.baseName);
			if (result == 0)
			{
				if (number < other.number)
				{
					result = -1;
				}
				else if (number == other.number)
				{
					result = 0;
				}
				else
				{
					result = 1;
				}
			}
			return result;
		}

		/// <summary>
		/// Compares the current instance with another object of the same type and returns
		/// an integer that indicates whether the current instance precedes, follows,
		/// or occurs in the same position in the sort order as the other object.
		/// </summary>
		public static int Compare(VersionedName left, VersionedName right)
		{
			// Null sorts before every symbol, and two nulls are equal.
			if (left == null)
			{
				if (right != null)
				{
					return -1;
				}
				return 0;
			}
			if (right == null) return 1;
			int result = string.Compare(left.baseName, right.baseName);
			if (result == 0)
			{
				if (left.number < right.number)
				{
					result = -1;
				}
				else if (left.number == right.number)
				{
					result = 0;
				}
				else
				{
					result = 1;
				}
			}
			return result;
		}

		/// <summary>
		/// Makes the symbol from the string with regard to probable index at the end.
		/// </summary>
		public static VersionedName Parse(string text)
		{
			int numberStart;
			long number;
			string baseSource, baseName, display;

			try
			{
				// A trailing digit run becomes the index, so "Block 12" yields number 12, baseName
				// "Block_" and display "Block_12".
				numberStart = FindNumberStart(text);
				if (numberStart < text.Length)
				{
					// Overflowing digits, such as more than 19 nines, make long.Parse throw, and
					// the catch below then treats the whole text as unindexed.
					number = long.Parse(text.Substring(numberStart));
					baseSource = text.Substring(0, numberStart);
					baseName = ToIdentifier(baseSource);
					display = baseName + number.ToString();
					return new VersionedName(text, display, baseSource, baseName, number);
				}
				else
				{
					string trimmed = text.TrimEnd();
					string mapped = ToIdentifier(trimmed);
					string plainDisplay = mapped;
					// Unindexed names get a trailing '_' in baseName and a trailing space in
					// baseSource, so "Block" (key "Block_", -1) never collides with an indexed
					// name, and WithNumber later appends digits after the separator.
					return new VersionedName(text, plainDisplay, trimmed + " ", mapped + "_", -1);
				}
			}
			catch (Exception)
			{
				string trimmed = text.TrimEnd();
				string mapped = ToIdentifier(trimmed);
				string plainDisplay = mapped;
				return new VersionedName(text, plainDisplay, trimmed + " ", mapped + "_", -1);
			}
		}
	}
}
