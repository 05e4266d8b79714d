using System.Resources;
using RenreNex.UI.Utils;

namespace RenreNex.UI.Names
{
	/// <summary>
	/// The prompt for a name: the text entered is read as a name in its location.
	/// </summary>
	public class NameLocationControl : TextPromptControl
	{
		private static readonly string namePrompt = new ResourceManager(typeof(NameLocationControl)).GetString("namePrompt");

		public NameLocationControl() : base(namePrompt)
		{
		}

		/// <summary>
		/// The name entered.
		/// </summary>
		public Entry A()
		{
			return new Entry(GetAnswer());
		}

		/// <summary>
		/// A name entered, read without the blanks around it.
		/// </summary>
		public sealed class Entry
		{
			private readonly string text;

			public Entry(string text)
			{
				this.text = text;
			}

			/// <summary>
			/// Returns the name.
			/// </summary>
			public string a()
			{
				return (text ?? string.Empty).Trim();
			}
		}
	}
}
