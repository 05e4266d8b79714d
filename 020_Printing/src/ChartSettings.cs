using System;
using RenreNex.Basis;
using RenreNex.Diagrams;

namespace Printing {
    [Serializable]
    public class ChartSettings : d.W {
        internal Settings.U Layout;
        internal PageText Theme;
        internal int Margin;
        internal PageText Header;
        public override string GetName() {
            return ((Settings.D)Printing.d.W.d()).A();
        }
        public override b.k Lookup(string name) {
            return ((Settings.D)Printing.d.W.d()).a(name);
        }
        public override b.k Create() {
            return this.ApplyDefaults(base.Create());
        }
        public override b.k CreateFrom(string name) {
            return this.ApplyDefaults(base.CreateFrom(name));
        }
        internal b.k ApplyDefaults(b.k item) {
            var block = (PrintedItems.PrintedChart)item;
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
