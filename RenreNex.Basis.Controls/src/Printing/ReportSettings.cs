using System;
using RenreNex.Basis;
using RenreNex.Diagrams;

namespace Printing {
    /// <summary>
    /// Settings applied to every report made through this class; the four fields are set on the new
    /// report in ApplyDefaults.
    /// </summary>
    [Serializable]
    public class ReportSettings : Bases.ReportSettingsBase {
        internal Settings.PageLayout Layout;
        internal PageText Theme;
        internal int Margin;
        internal PageText Header;
        public override string GetName() {
            // Name and lookup go through the shared d() of the base class, not through this
            // instance's fields.
            return Printing.Bases.ReportSettingsBase.d().GetName();
        }
        public override Items.PrintedItem Lookup(string name) {
            return Printing.Bases.ReportSettingsBase.d().Find(name);
        }
        public override Items.PrintedItem Create() {
            // The base creates the item first, and ApplyDefaults then overwrites its format.
            return this.ApplyDefaults(base.Create());
        }
        public override Items.PrintedItem CreateFrom(string name) {
            return this.ApplyDefaults(base.CreateFrom(name));
        }
        /// <summary>
        /// The item must be a PrintedItems.PrintedReport, or the cast throws InvalidCastException.
        /// The header and the theme are always switched on, whatever they held before.
        /// </summary>
        internal Items.PrintedItem ApplyDefaults(Items.PrintedItem item) {
            var block = (PrintedItems.PrintedReport)item;
            block.bK().SetLayout(this.Layout);
            block.bK().SetMargin(this.Margin);
            block.bK().SetHeader(this.Header);
            block.bK().SetTheme(this.Theme);
            block.bK().SetHeaderVisible(true);
            block.bK().SetThemeApplied(true);
            return block;
        }
    }
}
