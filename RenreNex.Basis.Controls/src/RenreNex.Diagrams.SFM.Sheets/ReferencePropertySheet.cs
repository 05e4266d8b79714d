using System.ComponentModel;
using System.Reflection;
using Model;
using RenreNex.Sheets;

namespace RenreNex.Diagrams.SFM.Sheets
{
    /// <summary>
    /// Represents the property sheet for the Reference shape: a shape with a label.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class ReferencePropertySheet : ShapedLabelPropertySheet
    {
        /// <summary>
        /// Gets or sets the shape type that can be rectangle or ellipsis.
        /// </summary>
        [PropertyName("Shape Type")]
        [Category("Shape")]
        [Description("The shape type: rectangle or ellipsis")]
        public Margin ShapeType
        {
            get { return this.ShapeLayer.GetShape(); }
            set { this.ShapeLayer.SetShape(value); }
        }
    }
}
