/*
 * Sink over a SinkSource: the constructor passes the source to SinkBase, and the class adds no
 * fields.
 */
namespace Observable
{
    public class ChangeSink : global::Modes.SinkBase
    {
        public ChangeSink(global::SinkSource source)
            : base(source)
        {
        }

        public void AddSinkHandler(global::Domains.SinkEvent handler)
        {
        }

        public void RemoveSinkHandler(global::Domains.SinkEvent handler)
        {
        }
    }
}
