using System;

namespace Printing.Bases {
    /// <summary>
    /// The base of the page print settings.
    /// </summary>
    [Serializable]
    public abstract class Y : PageSettings<Pages.Z> {
        private static readonly Settings.D registry = new Settings.D("Page");

        protected Y() : base(registry) {
        }

        /// <summary>
        /// Return the named page settings.
        /// </summary>
        public static Settings.D d() {
            return registry;
        }
    }
}
