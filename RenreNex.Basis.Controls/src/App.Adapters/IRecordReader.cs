/*
 * A reader that returns its record buffer on request.
 */
namespace App.Adapters
{
    public interface IRecordReader
    {
        RecordBuffer GetBuffer();
    }
}
