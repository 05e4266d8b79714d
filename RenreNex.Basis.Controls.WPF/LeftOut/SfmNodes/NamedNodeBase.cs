namespace SfmNodes
{
	/// <summary>
	/// Represents an assisting node used by more complex nodes.
	/// </summary>
	public abstract class NamedNodeBase : RateNodeBase
    {
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="nickname">the unique case-sensitive nickname of the equation</param>
		public NamedNodeBase(string nickname) : base(nickname)
		{
		}
	}
}
