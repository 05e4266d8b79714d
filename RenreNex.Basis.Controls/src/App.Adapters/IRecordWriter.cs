/*
 * A writer that returns its titled target on request.
 */
namespace App.Adapters
{
    public interface IRecordWriter
    {
        ITitled GetTarget();
    }
}
