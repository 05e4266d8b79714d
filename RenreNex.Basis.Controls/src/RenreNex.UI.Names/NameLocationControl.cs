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
		/// The name entered, with its location.
		/// </summary>
		public NameLocation GetValue()
		{
			return NameLocation.Parse(GetText());
		}
	}

	/// <summary>
	/// A name and the location it is given in: in "a.b.c" the location is "a.b" and the name "c".
	/// </summary>
	public sealed class NameLocation
	{
		private readonly string location;
		private readonly string name;

		public NameLocation(string location, string name)
		{
			this.location = location;
			this.name = name;
		}

		public string GetLocation()
		{
			return location;
		}

		public string GetName()
		{
			return name;
		}

		public static NameLocation Parse(string text)
		{
			string value = (text ?? string.Empty).Trim();
			int dot = value.LastIndexOf('.');
			return dot < 0 ? new NameLocation(string.Empty, value) : new NameLocation(value.Substring(0, dot), value.Substring(dot + 1));
		}
	}

	/// <summary>
	/// The names of the elements of the diagrams.
	/// </summary>
	public static class NameUtilities
	{
		/// <summary>
		/// The name of the element a reference points at; empty without one.
		/// </summary>
		public static string GetName(App.Diagrams.Links.ElementReference reference)
		{
			object target = reference == null ? null : reference.GetTarget();
			Collections.DiagramList page = target as Collections.DiagramList;
			if (page != null)
			{
				return page.GetName().GetText();
			}
			App.Diagrams.Links.ElementNodeBase node = target as App.Diagrams.Links.ElementNodeBase;
			object name = node != null ? node.GetName() : target;
			return name == null ? string.Empty : name.ToString();
		}
	}
}
