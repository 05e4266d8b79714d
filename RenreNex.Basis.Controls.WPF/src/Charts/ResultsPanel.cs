using System;
using System.Windows.Controls;
using Microsoft.FSharp.Core;

namespace Charts
{
    /// <summary>
    /// A panel of labelled read-only value boxes, each of the given box size.
    /// </summary>
    [Serializable]
    public class ResultsPanel
    {
        internal FSharpRef<ResultsPanel> br;
        internal Panel bq;
        private readonly int boxWidth;
        private readonly int boxHeight;

        /// <summary>
        /// Value boxes shown in the given panel.
        /// </summary>
        public ResultsPanel(Panel panel)
        {
            this.br = new FSharpRef<ResultsPanel>(null);
            this.bq = panel;
            this.boxWidth = 640;
            this.boxHeight = 400;
            this.br.contents = this;
        }

        /// <summary>
        /// The width of a value box.
        /// </summary>
        public int b()
        {
            return boxWidth;
        }

        /// <summary>
        /// The height of a value box.
        /// </summary>
        public int cd()
        {
            return boxHeight;
        }
    }
}
