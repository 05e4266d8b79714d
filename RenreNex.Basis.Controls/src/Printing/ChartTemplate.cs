using System;
using RenreNex.Basis;

namespace Printing {
    [Serializable]
    public partial class ChartTemplate : Bases.ChartTemplateBase {
        /// <summary>
        /// Both creation paths run ApplyDefaults, so new and named items get the same settings.
        /// </summary>
        public override Items.PrintedItem Create() {
            return this.ApplyDefaults(base.Create());
        }
        public override Items.PrintedItem CreateFrom(string name) {
            return this.ApplyDefaults(base.CreateFrom(name));
        }
    }
}
