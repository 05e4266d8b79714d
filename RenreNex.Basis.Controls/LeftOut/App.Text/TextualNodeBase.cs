namespace App.Text
{
	/// <summary>
	/// Represents a base node that shows a text.
	/// </summary>
	public abstract class TextualNodeBase : NodeBase
	{
		/// <summary>
		/// Initializes an instance of the class.
		/// </summary>
		public TextualNodeBase (string text) : base (text)
		{
		}
	}
}
