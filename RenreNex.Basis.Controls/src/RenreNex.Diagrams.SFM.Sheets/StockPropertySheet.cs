using System;
using System.ComponentModel;
using System.Reflection;
using Model;

namespace RenreNex.Diagrams.SFM.Sheets
{
	/// <summary>
	/// Represents the property sheet for the Stock shape.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public abstract class StockPropertySheet : RenreNex.Sheets.ShapedImagePropertySheet
	{
		/// <summary>
		/// Gets the shape type that can be rectangle or ellipsis.
		/// </summary>
		[RenreNex.Sheets.PropertyName("Shape Type")]
		[Category("Shape")]
		[Description("The shape type: rectangle or ellipsis")]
		public Margin ShapeType
		{
			// There is no setter, so the shape type of a stock is read-only on this sheet, unlike
			// the other shape sheets.
			get { return this.ShapeLayer.ShapeType; }
		}
	}
}
