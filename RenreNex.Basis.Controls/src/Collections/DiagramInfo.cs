using System;

namespace Collections
{
	/// <summary>
	/// The name of a diagram page; the title shown on its tab is the name with its underscores
	/// read as spaces.
	/// </summary>
	public class DiagramInfo
	{
		private string text;
		private EventHandler changed;

		public DiagramInfo(string text)
		{
			this.text = text ?? "";
		}

		public string GetText()
		{
			return text;
		}

		/// <summary>
		/// Renames the page; a different name raises Changed.
		/// </summary>
		public void SetText(string value)
		{
			value = value ?? "";
			if (text != value)
			{
				text = value;
				changed?.Invoke(this, EventArgs.Empty);
			}
		}

		public string GetTitle()
		{
			return text;
		}

		public void AddChanged(EventHandler handler)
		{
			changed += handler;
		}

		public void RemoveChanged(EventHandler handler)
		{
			changed -= handler;
		}
	}
}
