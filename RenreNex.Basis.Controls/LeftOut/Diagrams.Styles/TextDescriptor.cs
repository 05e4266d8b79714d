using a;
using e;
using Diagrams.Shapes;

namespace Diagrams.Styles
{
	/// <summary>
	/// Represents a text object.
	/// </summary>
	public class TextDescriptor : DescriptorBase
	{
		private static readonly TextDescriptor instance;
		
		private static readonly ConnectionRule[] compatibleTypes;
		
		private TextDescriptor()
		{
		}
		
		/// <summary>
		/// Gets the single instance of the descriptor.
		/// </summary>
		public static TextDescriptor GetInstance ()
		{
			// The static constructor sets this field before any caller can reach this method.
			return instance;
		}
		
		/// <summary>
		/// Gets the type name.
		/// </summary>
		public override string GetTypeName ()
		{
			// This type name identifies text nodes, so changing it changes how existing ones are
			// matched by type.
			return "RenreNex.CLD.Text";
		}
		
		/// <summary>
		/// Gets the display name.
		/// </summary>
		public override string GetDisplayName ()
		{
			return "CLD Text";
		}
		
		/// <summary>
		/// Returns an array with the compatible types.
		/// </summary>
		public override ConnectionRule[] GetCompatibleTypes()
		{
			return compatibleTypes;
		}
		
		static TextDescriptor()
		{
			instance = new TextDescriptor();
			// The instance is created first, so while this constructor runs the rules array is
			// still null; afterwards all callers share this one array.
			compatibleTypes = new ConnectionRule[] { TextLineStyles.Rule, TextStyles.Rule, CommonStyles.Rule };
		}
	}
}
