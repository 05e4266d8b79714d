using System;
using System.ComponentModel;
using System.Reflection;
using Model;

namespace RenreNex.Diagrams.SFM.Sheets
{
	/// <summary>
	/// Represents the property sheet for the Rate shape.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public abstract class RatePropertySheet : RenreNex.Sheets.ShapedImagePropertySheet
	{
		/// <summary>
		/// Gets or sets the shape type that can be rectangle or ellipsis.
		/// </summary>
		[RenreNex.Sheets.PropertyName("Shape Type")]
		[Category("Shape")]
		[Description("The shape type: rectangle or ellipsis")]
		public Margin ShapeType
		{
			// The property passes through to ShapeLayer, so the shape and the sheet always show
			// the same value.
			get { return this.ShapeLayer.ShapeType; }
			set { this.ShapeLayer.ShapeType = value; }
		}
	}
}
