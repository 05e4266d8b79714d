using System;
using System.ComponentModel;
using System.Reflection;
using Model;

namespace RenreNex.Diagrams.SFM.Sheets
{
	/// <summary>
	/// Represents a typical property sheet for the Auxiliary shape.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public abstract class AuxiliaryPropertySheet : RenreNex.Sheets.ShapedImagePropertySheet
	{
		/// <summary>
		/// Gets or sets the shape type that can be rectangle or ellipsis.
		/// </summary>
		[RenreNex.Sheets.PropertyName("Shape Type")]
		[Category("Shape")]
		[Description("The shape type: rectangle or ellipsis")]
		public Margin ShapeType
		{
			// Reads and writes go straight to ShapeLayer, so the sheet stores no copy of its own.
			get { return this.ShapeLayer.ShapeType; }
			set { this.ShapeLayer.ShapeType = value; }
		}
	}
}
