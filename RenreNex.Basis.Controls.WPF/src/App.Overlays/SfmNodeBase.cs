namespace App.Overlays
{
	/// <summary>
	/// Represents an abstract stock-and-flow node.
	/// </summary>
	public abstract partial class SfmNodeBase : OverlayNode
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="nickname">the unique case-sensitive nickname of the equation</param>
		public SfmNodeBase(string nickname) : base(nickname)
		{
		}

		public override bool IsReflectable
		{
			// Every stock-and-flow node can be reflected.
			get { return true; }
		}
	}
}
