using Flows;

namespace Presentation
{
	/// <summary>
	/// A shape whose style is kept in a label element.
	/// </summary>
	public interface IStyledShape
	{
		/// <summary>
		/// Returns the element that holds the style of the shape.
		/// </summary>
		LabelElement GetStyle();
	}
}
