using System;

using System.Windows;

using RenreNex;

using RenreNex.Basis.UI;
using RenreNex.Basis.UI.Editor;

using App.Kinds;
using Listening;
using Switching;

namespace App.Definitions
{
    /// <summary>
    /// Represents an editor of a system domain that logs its state.
    /// </summary>
    public class DomainLogger : AbstractEditor
    {
        /// <summary>
        /// Notify that the sub-domain is being activated. 
        /// </summary>
        protected override void OnActivating(SfmLinkDescriptor e)
        {
            // Base handling runs first so subclasses see the activation before the record is
            // written.
            base.OnActivating(e);
            if (logger.IsOutputEnabled) {
                logger.Write(DomainRecords.Activating(this, logger, e));
            }
        }
 
        /// <summary>
        /// Notify that the sub-domain is being deactivated. 
        /// </summary>
        protected override void OnDeactivating(SfmLinkDescriptor e)
        {
            // The record is written before the base call so it still reflects the sub-domain while
            // it is active.
            if (logger.IsOutputEnabled) {
                logger.Write(DomainRecords.Deactivating(this, logger, e));
            }
            base.OnDeactivating(e);
        }

        /// <summary>
        /// Write the specified message.
        /// </summary>
        public override void LogActivation(string msg)
        {
            // Every write is skipped while output is disabled, so no record is built at all.
            if (logger.IsOutputEnabled) {
                logger.Write(new TextRecord(msg));
            }
        }

        /// <summary>
        /// Write the specified message possibly with the new line.
        /// </summary>
        public override void LogSubdomainState(string msg, bool appendNewLine)
        {
            if (logger.IsOutputEnabled) {
                logger.Write(new TextRecord(msg, appendNewLine));
            }
        }

        /// <summary>
        /// Write an empty record.
        /// </summary>
        public override void LogDeactivation()
        {
            if (logger.IsOutputEnabled) {
                logger.Write(new EmptyRecord());
            }
        }

        /// <summary>
        /// Write an empty record with the specified flag.
        /// </summary>
        public override void LogFlag(bool isActive)
        {
            if (logger.IsOutputEnabled) {
                logger.Write(new EmptyRecord(isActive));
            }
        }


        /// <summary>
        /// Notify that the sub-domain is being deactivated. 
        /// </summary>
        protected override void OnDeactivatingEvent(System.EventArgs e)
        {
            // Logging follows the base notification, mirroring the activation order.
            base.OnDeactivatingEvent(e);
            if (logger.IsOutputEnabled) {
                logger.Write(new TextRecord("Deactivating the sub-domain"));
            }
        }
     
        /// <summary>
        /// Notify that the sub-domain has been deactivated. 
        /// </summary>
        protected override void OnDeactivated(System.EventArgs e)
        {
            // The empty record is written before base handling, matching the deactivation order in
            // OnDeactivating.
            if (logger.IsOutputEnabled) {
                logger.Write(new EmptyRecord());
            }
            base.OnDeactivated(e);
        }
    }
}
