/*
 * Keeps a node's label and shape arranged on a canvas. Shape changes, shape resets and host layout
 * changes re-arrange the shape, and refreshes and label resets re-arrange the label. Border
 * changes resize the description box below the node's position.
 */
using System;

using Avalonia.Controls;
using Collections;
using ShapeRendering;

namespace App.Diagrams.Elements
{
    public abstract partial class CanvasLabelNode : ChartNodeBase
    {
        public CanvasLabelNode(string name) : base(name)
        {
            // Subscribes for the node's lifetime; each host layout change calls ArrangeShape.
            GetHost().GetLayoutChanged().AddHandler(new EventHandler<EventArgs>(OnHostLayoutChanged));
        }

        protected Panel GetCanvas()
        {
            return canvas;
        }

        protected virtual void OnBeforeLayout(EventArgs e)
        {
        }

        protected virtual void OnAfterLayout(EventArgs e)
        {
        }

        protected void ArrangeAll()
        {
            ArrangeLabel();
            ArrangeShape();
        }

        public override void OnShapeChanged(EventArgs e)
        {
            base.OnShapeChanged(e);
            if (!base.IsLoading())
            {
                ArrangeShape();
            }
        }

        public override void Refresh(EventArgs e)
        {
            base.Refresh(e);
            if (!base.IsLoading())
            {
                ArrangeLabel();
            }
        }

        /// <summary>
        /// Unlike OnShapeChanged, this re-arranges even while loading.
        /// </summary>
        public override void OnShapeReset(EventArgs e)
        {
            base.OnShapeReset(e);
            ArrangeShape();
        }

        public override void OnLabelReset(EventArgs e)
        {
            base.OnLabelReset(e);
            ArrangeLabel();
        }

        private void OnHostLayoutChanged(object sender, EventArgs e)
        {
            ArrangeShape();
        }

        protected override void OnChanged(BorderFlags flags)
        {
            base.OnChanged(flags);
            if (canvas != null)
            {
                // The box starts 7 units below the position but never past the maximum, and fills
                // down to it: position 20 with maximum 100 gives top 27 and height 73, while
                // position 98 gives top 100 and height 0.
                double top = Math.Min(GetPosition() + 7d, GetMaximum());
                double height = GetMaximum() - top;
                Canvas.SetLeft(descriptionBox, GetStart());
                Canvas.SetTop(descriptionBox, top);
                descriptionBox.Width = GetLength();
                descriptionBox.Height = height;
            }
        }

        public override void OnLayoutInvalidated(EventArgs e)
        {
            base.OnLayoutInvalidated(e);
            GetHost().Invalidate();
        }

        protected class CanvasLayerAdapter : CanvasRenderer.LayerAdapter
        {
            public CanvasLayerAdapter(CanvasLabelNode node) : base(node)
            {
            }
        }
    }
}
