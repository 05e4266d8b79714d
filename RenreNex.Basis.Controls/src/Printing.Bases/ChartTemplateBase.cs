using System;
using RenreNex.Basis;

namespace Printing.Bases {
    /// <summary>
    /// The base of a chart template: it makes charts in its format.
    /// </summary>
    [Serializable]
    public abstract class ChartTemplateBase {
        private readonly PageFormat format = new PageFormat();

        /// <summary>
        /// Return the format that the template gives its charts.
        /// </summary>
        public PageFormat Format {
            get {
                return this.format;
            }
        }

        /// <summary>
        /// Make a new chart.
        /// </summary>
        public virtual Items.PrintedItem Create() {
            return new PrintedItems.PrintedChart();
        }

        /// <summary>
        /// Make a new chart with the specified name.
        /// </summary>
        public virtual Items.PrintedItem CreateFrom(string name) {
            PrintedItems.PrintedChart item = new PrintedItems.PrintedChart();
            item.Name = name;
            return item;
        }

        /// <summary>
        /// Give the item the format of the template.
        /// </summary>
        protected Items.PrintedItem ApplyDefaults(Items.PrintedItem item) {
            this.format.CopyTo(item.bK());
            return item;
        }
    }
}
