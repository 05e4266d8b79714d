using System.ComponentModel;

namespace App.Adapters
{
    /// <summary>
    /// Converted for display through TableTypeConverter.
    /// </summary>
    [TypeConverter(typeof(TableTypeConverter))]
    public enum Alignment
    {
        Near = 0,
        Far = 1,
    }
}
