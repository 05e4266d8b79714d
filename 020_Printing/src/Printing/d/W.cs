using System;
using RenreNex.Basis;

namespace Printing.Bases {
    /// <summary>
    /// The base of the chart print settings.
    /// </summary>
    [Serializable]
    public abstract class W : PageSettings<PrintedItems.PrintedChart> {
        private static readonly Settings.D registry = new Settings.D("Chart");

        protected W() : base(registry) {
        }

        /// <summary>
        /// Return the named chart settings.
        /// </summary>
        public static Settings.D d() {
            return registry;
        }
    }
}
