using e;

namespace Diagrams.Shapes
{
	/// <summary>
	/// Represents the caption layer of a label.
	/// </summary>
	public class LabelCaption : LabelLayer
	{
		#region Inherited Members
		
		/// <summary>
		/// Gets the caption.
		/// </summary>
		protected override string GetCaption ()
		{
			// The caption is the layer's own text, unchanged.
			return Text;
		}
		
		#endregion
		
		/// <summary>
		/// Initializes an instance of the class.
		/// </summary>
		public LabelCaption ()
		{
		}
	}
}
