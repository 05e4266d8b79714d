using System;
using RenreNex.Basis;

namespace Printing.Bases {
    /// <summary>
    /// The base of the report print settings.
    /// </summary>
    [Serializable]
    public abstract class ReportSettingsBase : PageSettings<PrintedItems.PrintedReport> {
        private static readonly Settings.PrintItemRegistry registry = new Settings.PrintItemRegistry("Report");

        protected ReportSettingsBase() : base(registry) {
        }

        /// <summary>
        /// Return the named report settings.
        /// </summary>
        public static Settings.PrintItemRegistry d() {
            return registry;
        }
    }
}
