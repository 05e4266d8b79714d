using System;
using RenreNex.Basis;

namespace Printing.d {
    /// <summary>
    /// The base of a report template: it makes reports in its format.
    /// </summary>
    [Serializable]
    public abstract class w {
        private readonly PageFormat format = new PageFormat();

        /// <summary>
        /// Return the format that the template gives its reports.
        /// </summary>
        public PageFormat Format {
            get {
                return this.format;
            }
        }

        /// <summary>
        /// Make a new report.
        /// </summary>
        public virtual b.k Create() {
            return new PrintedItems.PrintedReport();
        }

        /// <summary>
        /// Make a new report with the specified name.
        /// </summary>
        public virtual b.k CreateFrom(string name) {
            PrintedItems.PrintedReport item = new PrintedItems.PrintedReport();
            item.Name = name;
            return item;
        }

        /// <summary>
        /// Give the item the format of the template.
        /// </summary>
        protected b.k ApplyDefaults(b.k item) {
            this.format.CopyTo(item.bK());
            return item;
        }
    }
}
