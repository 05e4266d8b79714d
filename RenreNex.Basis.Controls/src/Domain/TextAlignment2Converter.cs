using System.ComponentModel;

namespace Domain
{
	/// <summary>
	/// Shows the TextAlignment2 values by name and parses them back in property editors.
	/// </summary>
	public class TextAlignment2Converter : EnumConverter
	{
		public TextAlignment2Converter()
			: base(typeof(TextAlignment2))
		{
		}
	}
}
