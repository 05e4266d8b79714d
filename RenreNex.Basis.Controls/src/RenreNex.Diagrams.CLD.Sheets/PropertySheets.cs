/*
 * Declares abstract property sheets for diagram items. PolarityPropertySheet and TextPropertySheet
 * each add ShapeType and LabelText. These properties read and write straight through ShapeLayer
 * and LabelLayer and keep no state of their own. System.ComponentModel attributes name, group and
 * describe them for property editors. ArrowPropertySheet adds nothing beyond its base.
 */
using System;
using Model;
using RenreNex.Sheets;

namespace RenreNex.Diagrams.CLD.Sheets
{
    /// <summary>
    /// This class defines a property sheet which is shared by all shape types.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class PolarityPropertySheet : ShapedLabelPropertySheet
    {
        protected PolarityPropertySheet()
            : base()
        {
        }

        [global::System.ComponentModel.Category("Shape")]
        [PropertyName("Shape Type")]
        [global::System.ComponentModel.Description("The shape type: rectangle or ellipsis")]
        public Margin ShapeType
        {
            // Each get asks ShapeLayer anew, so the sheet shows the layer's current shape rather
            // than a stored copy.
            get { return this.ShapeLayer.GetShape(); }
            set { this.ShapeLayer.SetShape(value); }
        }

        /// <summary>
        /// Grouped under Label; the TypeConverter attribute makes ComponentModel consumers convert
        /// values through TextPropertyConverter.
        /// </summary>
        [global::System.ComponentModel.Category("Label")]
        [PropertyName("Label Text")]
        [global::System.ComponentModel.Description("The label text")]
        [global::System.ComponentModel.TypeConverter(typeof(TextPropertyConverter))]
        public string LabelText
        {
            get { return this.LabelLayer.GetText(); }
            // The setter passes the value to SetText with no checks of its own.
            set { this.LabelLayer.SetText(value); }
        }
    }

    /// <summary>
    /// This class defines a property sheet which is shared by all shape types.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class TextPropertySheet : ShapedLabelPropertySheet
    {
        protected TextPropertySheet()
            : base()
        {
        }

        [global::System.ComponentModel.Category("Shape")]
        [PropertyName("Shape Type")]
        [global::System.ComponentModel.Description("The shape type: rectangle or ellipsis")]
        public Margin ShapeType
        {
            // Same pass-through to ShapeLayer as PolarityPropertySheet.ShapeType.
            get { return this.ShapeLayer.GetShape(); }
            set { this.ShapeLayer.SetShape(value); }
        }

        [global::System.ComponentModel.Category("Label")]
        [PropertyName("Label Text")]
        [global::System.ComponentModel.Description("The label text")]
        [global::System.ComponentModel.TypeConverter(typeof(TextPropertyConverter))]
        public string LabelText
        {
            get { return this.LabelLayer.GetText(); }
            set { this.LabelLayer.SetText(value); }
        }
    }

    /// <summary>
    /// Adds no members beyond a protected constructor over CurvePropertySheet.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class ArrowPropertySheet : CurvePropertySheet
    {
        protected ArrowPropertySheet()
            : base()
        {
        }
    }
}
