/*
 * Provides one shared arrow layer type named "arrow", which Default, Instance and cch all return.
 */
using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The arrow layer type.
	/// </summary>
	public sealed class ArrowStyle : LayerType
	{
		public static readonly ArrowStyle Default = new ArrowStyle();

		public static ArrowStyle Instance
		{
			get
			{
				return Default;
			}
		}

		public static ArrowStyle cch
		{
			get
			{
				return Default;
			}
		}

		/// <summary>
		/// Being private, the constructor allows no other instance.
		/// </summary>
		private ArrowStyle()
			: base("arrow")
		{
		}
	}
}
