using System;
using RenreNex.Basis;

namespace Printing.Bases {
    /// <summary>
    /// The base of the report print settings.
    /// </summary>
    [Serializable]
    public abstract class y : PageSettings<PrintedItems.PrintedReport> {
        private static readonly Settings.D registry = new Settings.D("Report");

        protected y() : base(registry) {
        }

        /// <summary>
        /// Return the named report settings.
        /// </summary>
        public static Settings.D d() {
            return registry;
        }
    }
}
