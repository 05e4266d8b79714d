/*
 * Logger that gates a wrapped ILogSink with a suspend counter, so output passes through only while
 * the count is zero. Suspend and Resume must be paired: two Suspend calls need two Resume calls
 * before records flow again. Attach, detach and child changes are logged as link records. These
 * are written after the base attach and child-added handlers and before the base detach and
 * child-removed handlers.
 */
using System;

namespace SubDomains
{
    public class SuspendableLogger : global::Domains.LoggerBase
    {
        private global::D.ILogSink logger;
        private int suspendCount;

        public override global::D.ILogSink GetLogger()
        {
            return logger.GetLogger();
        }

        public override bool IsActive()
        {
            // Reflects only the counter, not whether the wrapped logger can log.
            return suspendCount == 0;
        }

        public override bool CanLog()
        {
            // Short-circuits, so the wrapped logger is not asked while suspended.
            return suspendCount == 0 && logger.CanLog();
        }

        public override bool CanLogText()
        {
            return suspendCount == 0 && logger.CanLogText();
        }

        public override void WriteRecord(global::D.LogRecord record)
        {
            // While suspended, the record is disposed instead of written, and it must implement
            // IDisposable or the cast throws.
            if (suspendCount == 0)
            {
                logger.WriteRecord(record);
                return;
            }

            ((IDisposable)record).Dispose();
        }

        public override void WriteText(string text)
        {
            // Unlike WriteRecord, text that arrives while suspended is dropped without creating a
            // record.
            if (suspendCount == 0)
            {
                logger.WriteRecord(new global::f.LogMessage(text));
            }
        }

        public override void WriteTextWithFlag(string text, bool flag)
        {
            if (suspendCount == 0)
            {
                logger.WriteRecord(new global::f.LogMessage(text, flag));
            }
        }

        public override void Suspend()
        {
            suspendCount++;
        }

        public override void Resume()
        {
            // Not clamped: a Resume from zero gives -1, which also blocks output until a Suspend
            // brings the count back to zero.
            suspendCount--;
        }

        protected override void OnAttachedLog(EventArgs e)
        {
            base.OnAttachedLog(e);
            // Written after base.OnAttachedLog, and CanLog here includes the suspend check.
            if (CanLog())
            {
                WriteRecord(new global::Domains.ChildLinkArgs(ag(), this));
            }
        }

        protected override void OnDetachedLog(EventArgs e)
        {
            // Written before base.OnDetachedLog, with the two arguments in the reverse order of
            // the attach record.
            if (CanLog())
            {
                WriteRecord(new global::Domains.ChildLinkArgs(this, ag()));
            }

            base.OnDetachedLog(e);
        }

        protected override void OnChildAddedLog(global::Contexts.ChangeEventArgs e)
        {
            base.OnChildAddedLog(e);
            if (CanLog())
            {
                // Both child hooks write ChildUnlinkArgs, and the removal record swaps the
                // argument order.
                WriteRecord(new global::Domains.ChildUnlinkArgs(((global::Domains.LoggerBase)this).a(), this));
            }
        }

        protected override void OnChildRemovedLog(global::Contexts.ChangeEventArgs e)
        {
            if (CanLog())
            {
                WriteRecord(new global::Domains.ChildUnlinkArgs(this, ((global::Domains.LoggerBase)this).a()));
            }

            base.OnChildRemovedLog(e);
        }
    }
}
