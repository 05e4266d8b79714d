/*
 * Delegate type for export callbacks, taking a sender and a SourceRef.
 */
namespace Commands
{
    public delegate void ExportHandler(object p0, SourceRef p1);
}
