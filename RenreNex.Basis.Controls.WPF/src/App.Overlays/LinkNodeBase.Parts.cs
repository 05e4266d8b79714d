using App.Layout;
using Model;

namespace App.Overlays
{
	public abstract partial class LinkNodeBase
	{
		/// <summary>
		/// Gets the curve layer of the link.
		/// </summary>
		public abstract CurveShape CurveLayer2();

		/// <summary>
		/// Gets the descriptive layer of the link.
		/// </summary>
		public abstract DescribedItem DescriptiveLayer3();
	}
}
