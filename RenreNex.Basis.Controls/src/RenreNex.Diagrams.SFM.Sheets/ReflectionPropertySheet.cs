using System;
using System.ComponentModel;
using System.Reflection;
using Model;

namespace RenreNex.Diagrams.SFM.Sheets
{
	/// <summary>
	/// Represents the property sheet for the Reflection shape.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public abstract class ReflectionPropertySheet : RenreNex.Sheets.ShapedImagePropertySheet
	{
		/// <summary>
		/// Gets or sets the shape type that can be rectangle or ellipsis.
		/// </summary>
		[RenreNex.Sheets.PropertyName("Shape Type")]
		[Category("Shape")]
		[Description("The shape type: rectangle or ellipsis")]
		public Margin ShapeType
		{
			// The property keeps no state of its own, and every write changes ShapeLayer directly.
			get { return this.ShapeLayer.ShapeType; }
			set { this.ShapeLayer.ShapeType = value; }
		}
	}
}
