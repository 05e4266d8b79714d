/*
 * A counter that also exposes a keyed lookup as its template map.
 */
namespace App.Adapters
{
    public interface IRecordSource : App.Core.ICounter
    {
        [System.Runtime.CompilerServices.SpecialName]
        App.Core.IKeyedLookup GetTemplateMap();
    }
}
