using App.Overlays;

namespace SfmNodes
{
	/// <summary>
	/// Represents an abstract reflection node.
	/// </summary>
	public abstract class ReflectionNodeBase : SfmNodeBase
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="nickname">the unique case-sensitive nickname of the equation</param>
		public ReflectionNodeBase(string nickname) : base(nickname)
		{
		}
	}
}
