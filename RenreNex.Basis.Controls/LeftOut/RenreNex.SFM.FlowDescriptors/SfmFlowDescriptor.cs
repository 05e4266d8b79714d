using a;
using f;
using Tracking;

namespace RenreNex.SFM.FlowDescriptors
{
	/// <summary>
	/// Represents a specification of the node class.
	/// </summary>
	public partial class SfmFlowDescriptor : FlowTypeBase
	{
		#region Constructor

		/// <summary>
		/// Create a new specification.
		/// </summary>
		private SfmFlowDescriptor()
		{
		}

		#endregion

		#region Instance

		/// <summary>
		/// Runs once before first use, so Instance always returns the same object; the private
		/// constructor allows no other.
		/// </summary>
		static SfmFlowDescriptor()
		{
			cqi = new SfmFlowDescriptor();

			cqj =
				new FlowSymbol[]
					{
						SymbolSet.cys,
						StyleSet.cxd
					};
		}

		/// <summary>
		/// Return a single instance of this class.
		/// </summary>
		public static SfmFlowDescriptor Instance()
		{
			return cqi;
		}

		/// <summary>
		/// Return the class name.
		/// </summary>
		public override string GetTypeName()
		{
			return "RenreNex.SFM.Flow";
		}

		/// <summary>
		/// Return the class user name as text.
		/// </summary>
		public override string GetDisplayName()
		{
			return "SFM Flow";
		}

		/// <summary>
		/// Return the default symbols.
		/// </summary>
		public override FlowSymbol[] GetDefaultItems()
		{
			// Returns the shared array itself, so writing into it changes the defaults for every
			// caller.
			return cqj;
		}

		#endregion
	}
}
