/*
 * A provider that returns one combined record sequence on request.
 */
namespace App.Adapters
{
    public interface IItemProvider
    {
        IRecordSequence GetCombinedEnumerable();
    }
}
