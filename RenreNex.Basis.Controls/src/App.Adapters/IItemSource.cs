/*
 * A source that returns a record reader on request.
 */
namespace App.Adapters
{
    public interface IItemSource
    {
        IRecordReader GetReader();
    }
}
