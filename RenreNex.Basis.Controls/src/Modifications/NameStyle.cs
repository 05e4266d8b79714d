/*
 * Name layer type, with one shared instance reachable through Default and two properties.
 */
using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The name layer type.
	/// </summary>
	public sealed class NameStyle : LayerType
	{
		public static readonly NameStyle Default = new NameStyle();

		public static NameStyle Instance
		{
			get
			{
				return Default;
			}
		}

		/// <summary>
		/// Returns the same instance as Default.
		/// </summary>
		public static NameStyle cgc
		{
			get
			{
				return Default;
			}
		}

		private NameStyle()
			: base("name")
		{
		}
	}
}
