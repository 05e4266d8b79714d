using System.Collections;

namespace App.Adapters
{
    /// <summary>
    /// A sequence of record readers (IRecordReader) supplied by an item provider.
    /// </summary>
    public interface IRecordSequence : IEnumerable
    {
    }
}
