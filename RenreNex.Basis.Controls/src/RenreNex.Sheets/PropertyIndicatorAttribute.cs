using System;

namespace RenreNex.Sheets
{
    /// <summary>
    /// Names the indicator that tells whether a property of a sheet can be edited now.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PropertyIndicatorAttribute : Attribute
    {
        private readonly Type indicatorType;

        public PropertyIndicatorAttribute(Type indicatorType)
        {
            this.indicatorType = indicatorType;
        }

        public Type IndicatorType
        {
            get { return indicatorType; }
        }

        /// <summary>
        /// Tells whether the property can be edited on the specified sheet.
        /// </summary>
        public bool Indicate(object sheet)
        {
            return ((PropertyIndicator)Activator.CreateInstance(indicatorType)).Indicate(sheet);
        }
    }
}
