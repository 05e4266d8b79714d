using System;
using RenreNex.Basis;

namespace Printing.Bases {
    /// <summary>
    /// The base of the chart print settings.
    /// </summary>
    [Serializable]
    public abstract class ChartSettingsBase : PageSettings<PrintedItems.PrintedChart> {
        private static readonly Settings.PrintItemRegistry registry = new Settings.PrintItemRegistry("Chart");

        protected ChartSettingsBase() : base(registry) {
        }

        /// <summary>
        /// Return the named chart settings.
        /// </summary>
        public static Settings.PrintItemRegistry d() {
            return registry;
        }
    }
}
