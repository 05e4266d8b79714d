/*
 * A counter that also exposes a record lookup as its style map.
 */
namespace App.Adapters
{
    public interface IRecordView : App.Core.ICounter
    {
        [System.Runtime.CompilerServices.SpecialName]
        App.Core.IRecordLookup GetStyleMap();
    }
}
