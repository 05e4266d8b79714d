/*
 * Abstract canvas label node for graphs that, after each layout pass, switches its mode back to
 * Normal and refreshes the layout.
 */
using System;

using App.Diagrams.Elements;
using Collections;
using Simulation.Qualeto.Experiments;

namespace App.Diagrams.Nodes
{
    public abstract partial class GraphNodeBase : CanvasLabelNode, IExperimentProvider<ExperimentWriter>
    {
        public GraphNodeBase(string name) : base(name)
        {
        }

        protected override void OnAfterLayout(EventArgs e)
        {
            base.OnAfterLayout(e);
            SetMode(ModeKind.Normal);
            RefreshLayout();
        }
    }
}
