using System;

namespace Printing.Bases {
    /// <summary>
    /// The base of the page print settings.
    /// </summary>
    [Serializable]
    public abstract class PrintSettingsBase : PageSettings<Pages.PrintedPage> {
        private static readonly Settings.PrintItemRegistry registry = new Settings.PrintItemRegistry("Page");

        protected PrintSettingsBase() : base(registry) {
        }

        /// <summary>
        /// Return the named page settings.
        /// </summary>
        public static Settings.PrintItemRegistry d() {
            return registry;
        }
    }
}
