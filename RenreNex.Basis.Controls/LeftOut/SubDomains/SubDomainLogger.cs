/*
 * Domain that sends its log messages to an ILogSink as LogMessage records, writing only when
 * CanLog() returns true. On deactivation it logs after the base handler, whereas SubDomainGroup
 * logs before its base handlers.
 */
using System;

namespace SubDomains
{
    public class SubDomainLogger : global::Domains.DomainBase
    {
        private readonly global::D.ILogSink sink;

        public SubDomainLogger(global::Domains.ComponentNode node, global::D.ILogSink sink)
            : base(node)
        {
            this.sink = sink;
        }

        public override void LogMessage(string message)
        {
            if (sink.CanLog())
            {
                sink.WriteRecord(new global::f.LogMessage(message));
            }
        }

        public override void LogMessageWithFlag(string message, bool flag)
        {
            if (sink.CanLog())
            {
                // The flag is passed unchanged to the LogMessage constructor.
                sink.WriteRecord(new global::f.LogMessage(message, flag));
            }
        }

        protected override void OnDeactivating(EventArgs e)
        {
            base.OnDeactivating(e);
            // Logged after base.OnDeactivating, so the record follows the base's work.
            if (sink.CanLog())
            {
                sink.WriteRecord(new global::f.LogMessage("Deactivating the sub-domain"));
            }
        }
    }
}
