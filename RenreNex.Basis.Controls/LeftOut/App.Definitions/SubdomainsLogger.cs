using System;

using System.Windows;

using RenreNex;

using RenreNex.Basis.UI;
using RenreNex.Basis.UI.Editor;

using Listening;

namespace App.Definitions
{
    /// <summary>
    /// Represents an editor of the sub-domains that logs their state.
    /// </summary>
    public class SubdomainsLogger : AbstractCollectionEditor
    {
        private readonly OutputLog logger;

        /// <summary>
        /// Initializes a new instance of the class with the specified owner and log.
        /// </summary>
        public SubdomainsLogger(Logger owner, OutputLog logger) : base(owner)
        {
            // The log is kept as given; each handler checks IsOutputEnabled before writing.
            this.logger = logger;
        }

        /// <summary>
        /// Notify that the subdomains have been cleared. 
        /// </summary>
        protected override void OnClearedSubdomains(System.EventArgs e)
        {
            // Base handling runs first, so the empty record marks a completed clear.
            base.OnClearedSubdomains(e);
            if (logger.IsOutputEnabled) {
                logger.Write(new EmptyRecord());
           }
        }

        /// <summary>
        /// Notify that the subdomains are being cleared. 
        /// </summary>
        protected override void OnClearingSubdomains(System.EventArgs e)
        {
            // The text record precedes base handling so it appears in the log before anything the
            // clear itself writes.
            if (logger.IsOutputEnabled) {
                logger.Write(new TextRecord("Clearing the subdomains"));
            }
            base.OnClearingSubdomains(e);
        }

        /// <summary>
        /// Notify that the subdomains have been deactivated. 
        /// </summary>
        protected override void OnDeactivatedSubdomains(System.EventArgs e)
        {
            // Base handling runs first, so the empty record closes the deactivation.
            base.OnDeactivatedSubdomains(e);
            if (logger.IsOutputEnabled) {
                logger.Write(new EmptyRecord());
           }
        }

        /// <summary>
        /// Notify that the subdomains are being deactivated. 
        /// </summary>
        protected override void OnDeactivatingSubdomains(System.EventArgs e)
        {
            // Logged before base handling, so the message precedes any records the deactivation
            // emits.
            if (logger.IsOutputEnabled) {
                logger.Write(new TextRecord("Deactivating the subdomains"));
            }
            base.OnDeactivatingSubdomains(e);
        }
    }
}
