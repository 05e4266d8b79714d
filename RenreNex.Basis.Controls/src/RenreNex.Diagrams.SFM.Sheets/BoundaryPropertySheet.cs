using System;
using System.ComponentModel;
using System.Reflection;
using Model;

namespace RenreNex.Diagrams.SFM.Sheets
{
	/// <summary>
	/// Represents the property sheet for the Boundary shape.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public abstract class BoundaryPropertySheet : RenreNex.Sheets.ShapedImagePropertySheet
	{
		/// <summary>
		/// Gets or sets the shape type that can be rectangle or ellipsis.
		/// </summary>
		[RenreNex.Sheets.PropertyName("Shape Type")]
		[Category("Shape")]
		[Description("The shape type: rectangle or ellipsis")]
		public Margin ShapeType
		{
			// The value lives only on ShapeLayer, so changes made through the sheet appear on the
			// shape at once.
			get { return this.ShapeLayer.ShapeType; }
			set { this.ShapeLayer.ShapeType = value; }
		}
	}
}
