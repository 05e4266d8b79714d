using Flows;

namespace Presentation
{
	/// <summary>
	/// A shape whose text style is kept in a label element.
	/// </summary>
	public interface ITextStyled
	{
		/// <summary>
		/// Returns the element that holds the text style.
		/// </summary>
		LabelElement GetTextStyle();
	}
}
