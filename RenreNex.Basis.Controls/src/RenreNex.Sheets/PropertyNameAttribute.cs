using System;

namespace RenreNex.Sheets
{
    /// <summary>
    /// The name under which a property grid shows a property of a sheet.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PropertyNameAttribute : Attribute
    {
        private readonly string name;

        public PropertyNameAttribute(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }
    }
}
