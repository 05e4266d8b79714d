using a;
using e;

namespace Diagrams.Arrows
{
	/// <summary>
	/// Represents an arrow object.
	/// </summary>
	public class ArrowDescriptor : DescriptorBase
	{
		/// <summary>
		/// The single instance of the descriptor.
		/// </summary>
		public static readonly ArrowDescriptor Instance;
		
		private ConnectionRule[] compatibleTypes;
		
		private ArrowDescriptor()
		{
			// Each descriptor instance builds its own rule array; callers receive that array
			// itself, not a copy.
			compatibleTypes = new ConnectionRule[] { ArrowStyleCatalog.Rule, CommonStyles.Rule };
		}
		
		/// <summary>
		/// Gets the type name.
		/// </summary>
		public override string GetTypeName ()
		{
			// This type name identifies arrows, so changing it changes how existing arrows are
			// matched by type.
			return "RenreNex.CLD.Arrow";
		}
		
		/// <summary>
		/// Gets the display name.
		/// </summary>
		public override string GetDisplayName()
		{
			return "CLD Arrow";
		}
		
		/// <summary>
		/// Returns an array with the compatible types.
		/// </summary>
		public override ConnectionRule[] GetCompatibleTypes()
		{
			return compatibleTypes;
		}
		
		static ArrowDescriptor()
		{
			// The static constructor creates the only instance, because the instance constructor
			// is private.
			Instance = new ArrowDescriptor();
		}
	}
}
