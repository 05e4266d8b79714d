/*
 * Converts Model.Margin shape values to and from the texts Rectangle and Ellipsis for
 * TypeConverter callers; other source or destination types go to the base converter.
 */
namespace Model {
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using RenreNex.Diagrams;
    
    
    public class ShapeKindConverter : TypeConverter {
        
        private static readonly string RectangleName = "Rectangle";
        
        private static readonly string EllipsisName = "Ellipsis";
        
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType) {
            // Strings are accepted in addition to whatever the base converter accepts.
            return ((sourceType == typeof(string)) || base.CanConvertFrom(context, sourceType));
        }
        
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object source) {
            // A null source is not a string, so it reaches base.ConvertFrom rather than FromName.
            if ((source is string)) {
                return FromName(((string)(source)));
            }
            else {
                return base.ConvertFrom(context, culture, source);
            }
        }
        
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object source, System.Type destinationType) {
            if ((destinationType == typeof(string))) {
                // The source is unboxed to Model.Margin, so any other source type throws
                // InvalidCastException.
                return ToName(((Model.Margin)(source)));
            }
            else {
                return base.ConvertTo(context, culture, source, destinationType);
            }
        }
        
        private static string ToName(Model.Margin value) {
            switch (value) {
                case Model.Margin.Rectangle:
                    return RectangleName;
                case Model.Margin.Ellipse:
                    return EllipsisName;
            }
            // Only Rectangle and Ellipse have names; any other Margin value throws here.
            throw new System.ArgumentException(("Invalid shape type: " + value.ToString()));
        }
        
        private static Model.Margin FromName(string value) {
            // Matching uses string ==, an ordinal, case-sensitive compare, so rectangle in lower
            // case is rejected; Margin.Ellipse round-trips through the text Ellipsis.
            if ((value == RectangleName)) {
                return Model.Margin.Rectangle;
            }
            else {
                if ((value == EllipsisName)) {
                    return Model.Margin.Ellipse;
                }
            }
            throw new System.ArgumentException(("Invalid shape type: " + value));
        }
    }
}
