using a;
using e;
using Diagrams.Shapes;

namespace Diagrams.Styles
{
	/// <summary>
	/// Represents an arrow polarity object.
	/// </summary>
	public class PolarityDescriptor : DescriptorBase
	{
		/// <summary>
		/// The single instance of the descriptor.
		/// </summary>
		public static readonly PolarityDescriptor Instance;
		
		private static readonly ConnectionRule[] compatibleTypes;
		
		private PolarityDescriptor()
		{
		}
		
		/// <summary>
		/// Gets the type name.
		/// </summary>
		public override string GetTypeName ()
		{
			// This type name identifies polarity nodes, so changing it changes how existing ones
			// are matched by type.
			return "RenreNex.CLD.Polarity";
		}
		
		/// <summary>
		/// Gets the display name.
		/// </summary>
		public override string GetDisplayName ()
		{
			return "CLD Arrow Polarity";
		}

		/// <summary>
		/// Returns an array with the compatible types.
		/// </summary>
		public override ConnectionRule[] GetCompatibleTypes()
		{
			return compatibleTypes;
		}
		
		static PolarityDescriptor()
		{
			// The instance is created before the rules array, so during this constructor
			// GetCompatibleTypes on the new instance still returns null.
			Instance = new PolarityDescriptor();
			// Callers receive this shared array itself, not a copy.
			compatibleTypes = new ConnectionRule[] { PolarityStyles.Rule, PolarityLineStyles.Rule, CommonStyles.Rule };
		}
	}
}
