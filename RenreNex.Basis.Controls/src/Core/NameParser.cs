/*
 * Converts between dot-separated text and arrays of VersionedName. JoinDisplay joins display forms
 * with dots. ParseNames splits text through SplitNames and then parses each part with
 * VersionedName.Parse. SplitNames is a character scanner driven by two flags, inName and quoted.
 * It accepts parts made of letters, digits and underscores, or parts in double quotes with
 * backslash escapes, and throws FormatException on anything else.
 */
using System;
using System.Collections;
using System.Text;

namespace Core
{
	/// <summary>
	/// Represents a general purpose functions to analyze symbols.
	/// </summary>
	public class NameParser
	{
		public static string DisplayOf(VersionedName name)
		{
			if (name != null) return name.Display(); else return "";
		}

		public static string JoinDisplay(params VersionedName[] names)
		{
			// A single name is returned without a builder; an empty array passes through the loop
			// and yields an empty string.
			if (names.Length == 1) return names[0].Display();

			StringBuilder builder = null;
			foreach (VersionedName name in names)
			{
				if (builder == null)
				{
					builder = new StringBuilder(name.Display());
				}
				else
				{
					builder.Append('.').Append(name.Display());
				}
			}

			if (builder == null) return "";
			return builder.ToString();
		}

		public static VersionedName[] ParseNames(string text)
		{
			IList parts = SplitNames(text);
			// Empty text gives no parts, and then null is returned rather than an empty array.
			if (parts.Count == 0) return null;
			VersionedName[] result = new VersionedName[parts.Count];
			for (int index = 0; index < parts.Count; index++)
			{
				result[index] = VersionedName.Parse((string)parts[index]);
			}
			return result;
		}
		
		private static IList SplitNames(string text)
		{
			StringBuilder builder = new StringBuilder(text.Length);
			bool inName = false;
			bool quoted = false;
			IList parts = new ArrayList(3);
			for (int index = 0; index < text.Length; index++)
			{
				char ch = text[index];
				if (inName)
				{
					if (quoted)
					{
						if (ch == '"')
						{
							// An empty quoted part, a quote directly followed by a quote, is
							// rejected.
							if (builder.Length == 0)
							{
								ThrowInvalid(text, index);
							}
							else if (1 + index < text.Length)
							{
								// A closing quote must either end the text or be followed by a
								// dot, which is skipped here so the next character starts a new
								// part.
								if (text[1 + index] == '.')
								{
									index++;
								}
								else
								{
									ThrowInvalid(text, 1 + index);
								}
							}
							inName = false;
							quoted = false;
						}
						else if (ch == '\\')
						{
							if (1 + index < text.Length)
							{
								// A backslash copies the following character as is, so an escaped
								// quote stays in the part instead of closing it; a backslash as
								// the last character is an error.
								builder.Append(text[++index]);
							}
							else
							{
								ThrowInvalid(text, index);
							}
						}
						else
						{
							builder.Append(ch);
						}
					}
					else if (ch == '.')
					{
						// A trailing dot, as in a.b., is invalid because no part would follow it.
						if (1 + index == text.Length)
						{
							ThrowInvalid(text, index);
						}
						inName = false;
						quoted = false;
					}
					else if (char.IsLetterOrDigit(ch) || ch == '_')
					{
						builder.Append(ch);
					}
					else
					{
						ThrowInvalid(text, index);
					}
					// When a quote or a dot has just closed a part, its text is stored and the
					// builder is emptied for the next part.
					if (!inName)
					{
						parts.Add(builder.ToString());
						builder.Remove(0, builder.Length);
					}
				}
				else
				{
					// A quote starts a quoted part.
					if (ch == '"')
					{
						inName = true;
						quoted = true;
					}
					else if (char.IsLetterOrDigit(ch) || ch == '_')
					{
						inName = true;
						quoted = false;
						builder.Append(ch);
					}
					else
					{
						// Outside a part, a dot, space or other symbol is invalid, so text that
						// starts with a dot or has two dots in a row fails.
						ThrowInvalid(text, index);
					}
				}
			}
			// An open quoted part is incomplete; an open unquoted part is flushed as the last part.
			if (inName)
			{
				if (quoted)
				{
					ThrowIncomplete(text);
				}
				else
				{
					parts.Add(builder.ToString());
				}
			}
			return parts;
		}

		private static void ThrowIncomplete(string text)
		{
			throw new FormatException("Incomplete string: " + text);
		}

		private static void ThrowInvalid(string text, int index)
		{
			// The position is reported one-based; an invalid symbol at index 2 is reported at
			// position 3.
			throw new FormatException("Invalid symbol [" + text[index].ToString() + "] at position " +
				(1 + index).ToString() + ": " + text);
		}
	}
}
