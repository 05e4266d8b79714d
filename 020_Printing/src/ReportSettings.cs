using System;
using RenreNex.Basis;
using RenreNex.Diagrams;

namespace Printing {
    [Serializable]
    public class ReportSettings : Bases.y {
        internal Settings.PageLayout Layout;
        internal PageText Theme;
        internal int Margin;
        internal PageText Header;
        public override string GetName() {
            return ((Settings.PrintItemRegistry)Printing.Bases.y.d()).A();
        }
        public override Items.k Lookup(string name) {
            return ((Settings.PrintItemRegistry)Printing.Bases.y.d()).a(name);
        }
        public override Items.k Create() {
            return this.ApplyDefaults(base.Create());
        }
        public override Items.k CreateFrom(string name) {
            return this.ApplyDefaults(base.CreateFrom(name));
        }
        internal Items.k ApplyDefaults(Items.k item) {
            var block = (PrintedItems.PrintedReport)item;
            block.bK().A(this.Layout);
            block.bK().A(this.Margin);
            block.bK().A(this.Header);
            block.bK().a(this.Theme);
            block.bK().A(true);
            block.bK().a(true);
            return block;
        }
    }
}
