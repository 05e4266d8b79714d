/*
 * Two alignment modes, Linear as the zero default and Step, converted through TableTypeConverter.
 */
using System.ComponentModel;

namespace App.Adapters
{
    [TypeConverter(typeof(TableTypeConverter))]
    public enum Alignment
    {
        Linear = 0,
        Step = 1,
    }
}
