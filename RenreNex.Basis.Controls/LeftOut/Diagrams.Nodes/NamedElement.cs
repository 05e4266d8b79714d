using App.Text;

namespace Diagrams.Nodes
{
	/// <summary>
	/// Represents an element with a name.
	/// </summary>
	public abstract class NamedElement : LabelBase
	{
		/// <summary>
		/// Initializes an instance of the class.
		/// </summary>
		public NamedElement (string name) : base (name)
		{
		}
	}
}
