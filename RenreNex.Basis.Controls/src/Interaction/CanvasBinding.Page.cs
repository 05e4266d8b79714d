/*
 * Refresh makes the view's extent at least its minimum and its viewport, and grows it to cover
 * every frame plus a margin. It then empties the canvas and draws a light gray page rectangle of
 * that size. CompositeSubscription stores three subscriptions together.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Documents;
using Frames;
using Microsoft.FSharp.Core;

namespace Interaction
{
    public static partial class CanvasBinding
    {
        /// <summary>
        /// The room kept beyond the elements.
        /// </summary>
        internal const double Margin = 40.0;

        /// <summary>
        /// Fits the extent of the view to its elements and its viewport, and draws the outline of
        /// the page on the canvas.
        /// </summary>
        internal static void Refresh(CenteringView view, EventSource events, Canvas canvas, Unit unit)
        {
            // The starting size is the larger of the minimum and the viewport, so the page never
            // gets smaller than what is visible.
            double width = Math.Max(CenteringView.MinimumWidth, view.ViewportWidth);
            double height = Math.Max(CenteringView.MinimumHeight, view.ViewportHeight);
            foreach (CanvasEntries.EntryHandle handle in view.Workflow.Store().Entries)
            {
                // Entries that are not frames have no bounds and do not change the extent.
                FrameModel frame = handle as FrameModel;
                if (frame != null)
                {
                    // For example, a frame with left 100 and width 50 needs 190; with an 800-wide
                    // viewport, the width stays 800.
                    width = Math.Max(width, frame.Left() + frame.Width() + Margin);
                    height = Math.Max(height, frame.Top() + frame.Height() + Margin);
                }
            }

            // The extent is set before drawing, so the page rectangle matches it.
            view.SetExtent(width, height);
            // Every child of the canvas is removed, so the page is its only child afterwards.
            canvas.Children.Clear();
            Rectangle page = new Rectangle();
            page.Width = width;
            page.Height = height;
            page.Stroke = Brushes.LightGray;
            page.StrokeThickness = 1.0;
            canvas.Children.Add(page);
        }

        internal sealed partial class CompositeSubscription
        {
            internal CompositeSubscription(IDisposable layoutSubscription, IDisposable itemSubscription, IDisposable sizeSubscription)
            {
                LayoutSubscription = layoutSubscription;
                ItemSubscription = itemSubscription;
                SizeSubscription = sizeSubscription;
            }
        }
    }
}
