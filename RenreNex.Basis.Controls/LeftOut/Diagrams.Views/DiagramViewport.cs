using Diagrams.Shapes;

namespace Diagrams.Views
{
	/// <summary>
	/// Represents a view of the diagram.
	/// </summary>
	public class DiagramViewport : ViewBase
	{
		/// <summary>
		/// Initializes an instance of the class.
		/// </summary>
		public DiagramViewport ()
		{
		}
	}
}
