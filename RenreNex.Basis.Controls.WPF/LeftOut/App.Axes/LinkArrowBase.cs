/*
 * Draws a link arrow on top of ArrowedBase. The layout object it creates subscribes this control
 * to its adapter's changed and completed events, and model or arrow changes redraw through
 * UpdateView. A resize decorator adds a line and a chevron head to a canvas. Both shapes take
 * their orientation from the direction of the ToggleableElement returned by GetLinkState.
 */
namespace App.Axes {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;
    using Contracts;
    using Microsoft.FSharp.Control;

    public abstract partial class LinkArrowBase : global::Presentation.ArrowedBase {
        /// <summary>
        /// Link state whose direction picks how the line and head are drawn; GetLinkState hands it
        /// out as is.
        /// </summary>
        private ToggleableElement element;
        private bool initialized;

        private event EventHandler firstChanged;
        private event EventHandler secondChanged;

        /// <summary>
        /// Replaces the kind-one layout that ArrowedBase creates with LinkArrowState, which wires
        /// this control to the adapter's events while it is built.
        /// </summary>
        protected override LayoutHelper CreateLayout() {
            return new LinkArrowBase.LinkArrowState(this);
        }

        private void HandleHostChanged(object sender, EventArgs e) {
            GetHost().Invalidate();
        }

        public ToggleableElement GetLinkState() {
            return element;
        }

        public void AddFirstChangedHandler(EventHandler handler) {
            firstChanged += handler;
        }

        public void RemoveFirstChangedHandler(EventHandler handler) {
            firstChanged -= handler;
        }

        public void AddSecondChangedHandler(EventHandler handler) {
            secondChanged += handler;
        }

        public void RemoveSecondChangedHandler(EventHandler handler) {
            secondChanged -= handler;
        }

        /// <summary>
        /// Invokes the handlers added through AddFirstChangedHandler, with this control as sender;
        /// with none registered nothing happens.
        /// </summary>
        protected virtual void OnFirstChanged(EventArgs e) {
            if (firstChanged != null) {
                firstChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// Same pattern for the handlers added through AddSecondChangedHandler.
        /// </summary>
        protected virtual void OnSecondChanged(EventArgs e) {
            if (secondChanged != null) {
                secondChanged.Invoke(this, e);
            }
        }

        private void HandleArrowChanged(object sender, EventArgs e) {
            UpdateView();
        }

        private void HandleModelChanged(object sender, EventArgs e) {
            UpdateView();
        }

        public override void OnEnabledChanged(EventArgs e) {
            base.OnEnabledChanged(e);
            // Re-reads base.IsInitialized() after the base has handled the enabled change, so the
            // cached flag matches the base at that moment.
            initialized = base.IsInitialized();
        }

        /// <summary>
        /// Layout object whose GetKind reports the fixed value 4.
        /// </summary>
        protected class LinkArrowState : global::Presentation.ResizableNode.ResizableNodeBounds {
            private static readonly int kind = 4;
            private readonly LinkArrowBase owner;

            /// <summary>
            /// Each construction attaches the owner's HandleModelChanged and HandleModelCompleted
            /// to the adapter's changed and completed events through IDelegateEvent.AddHandler, so
            /// the owner hears model events as soon as the layout exists; nothing here detaches
            /// them.
            /// </summary>
            public LinkArrowState(LinkArrowBase owner) : base(owner) {
                this.owner = owner;
                ((IDelegateEvent<EventHandler>)GetAdapter().GetChangedEvent()).AddHandler(new EventHandler(owner.HandleModelChanged));
                ((IDelegateEvent<EventHandler>)GetAdapter().GetCompletedEvent()).AddHandler(new EventHandler(owner.HandleModelCompleted));
            }

            public override int GetKind() {
                return kind;
            }
        }

        protected partial class LinkArrowDecorator : global::Presentation.ResizableNode.ResizeHandleDecorator {
            private readonly LinkArrowBase owner;

            public LinkArrowDecorator(LinkArrowBase owner) : base(owner) {
                this.owner = owner;
            }

            /// <summary>
            /// Builds the line-and-head pair for the given canvas; disposing the result takes those
            /// shapes off the same canvas.
            /// </summary>
            private IDisposable CreateDecoration(Canvas canvas) {
                return new LinkArrowBase.LinkArrowDecorator.LinkArrowPair(owner, canvas);
            }

            private partial class LinkArrowPair : IDisposable {
                private Canvas canvas;
                private Shape line;
                private Shape head;

                /// <summary>
                /// Removes only the shapes that exist, skipping a null line or head.
                /// </summary>
                public void Dispose() {
                    if (line != null) {
                        canvas.Children.Remove(line);
                    }
                    if (head != null) {
                        canvas.Children.Remove(head);
                    }
                }

                /// <summary>
                /// Trims half the border width from each side of the box. Dashed and Dotted give a
                /// horizontal segment from 25% to 75% of the width at mid height, and DashDot and
                /// Hidden give the vertical counterpart. Example: left 0, right 100, spacings 0 and
                /// 50 and border 2 give inset 1, left 1, width 98, top 1 and height 48, so Dashed
                /// runs from (25.5, 25) to (74.5, 25).
                /// </summary>
                private static Shape CreateLine(LinkArrowBase owner) {
                    double inset = 0.5 * owner.GetShapeLayer().GetBorderWidth();
                    double left = owner.GetLeft() + inset;
                    double top = owner.GetBaseSpacing() + inset;
                    double width = owner.GetRight() - left - inset;
                    double height = owner.GetExtendedSpacing() - top - inset;
                    double x1 = 0d;
                    double y1 = 0d;
                    double x2 = 0d;
                    double y2 = 0d;
                    // Any other direction leaves all four coordinates at zero, so both points are
                    // (0, 0).
                    switch (owner.GetLinkState().GetDirection()) {
                    case LineStyle.Dashed:
                    case LineStyle.Dotted:
                        x1 = left + 0.25 * width;
                        y1 = top + 0.5 * height;
                        x2 = left + 0.75 * width;
                        y2 = top + 0.5 * height;
                        break;
                    case LineStyle.DashDot:
                    case LineStyle.Hidden:
                        x1 = left + 0.5 * width;
                        y1 = top + 0.25 * height;
                        x2 = left + 0.5 * width;
                        y2 = top + 0.75 * height;
                        break;
                    }
                    return CreatePolyline(owner, new Point[] { new Point(x1, y1), new Point(x2, y2) });
                }

                /// <summary>
                /// Builds a three-point chevron whose middle point is the tip, set a quarter of the
                /// box in from one edge. Dashed points left and Dotted right, with arms at the
                /// centre x a quarter height above and below. DashDot points up and Hidden down,
                /// with arms a quarter width either side of the centre. With the line's numbers,
                /// Dashed gives (50, 13), (25.5, 25) and (50, 37), so the tip sits on the line's
                /// left end.
                /// </summary>
                private static Shape CreateHead(LinkArrowBase owner) {
                    double inset = 0.5 * owner.GetShapeLayer().GetBorderWidth();
                    double left = owner.GetLeft() + inset;
                    double top = owner.GetBaseSpacing() + inset;
                    double width = owner.GetRight() - left - inset;
                    double height = owner.GetExtendedSpacing() - top - inset;
                    double x1 = 0d;
                    double y1 = 0d;
                    double x2 = 0d;
                    double y2 = 0d;
                    double x3 = 0d;
                    double y3 = 0d;
                    // Other directions leave all six coordinates at zero.
                    switch (owner.GetLinkState().GetDirection()) {
                    case LineStyle.Dashed:
                        x1 = left + 0.5 * width;
                        y1 = top + 0.5 * height - 0.25 * height;
                        x2 = left + 0.25 * width;
                        y2 = top + 0.5 * height;
                        x3 = left + 0.5 * width;
                        y3 = top + 0.5 * height + 0.25 * height;
                        break;
                    case LineStyle.Dotted:
                        x1 = left + 0.5 * width;
                        y1 = top + 0.5 * height - 0.25 * height;
                        x2 = left + 0.75 * width;
                        y2 = top + 0.5 * height;
                        x3 = left + 0.5 * width;
                        y3 = top + 0.5 * height + 0.25 * height;
                        break;
                    case LineStyle.DashDot:
                        x1 = left + 0.5 * width - 0.25 * width;
                        y1 = top + 0.5 * height;
                        x2 = left + 0.5 * width;
                        y2 = top + 0.25 * height;
                        x3 = left + 0.5 * width + 0.25 * width;
                        y3 = top + 0.5 * height;
                        break;
                    case LineStyle.Hidden:
                        x1 = left + 0.5 * width - 0.25 * width;
                        y1 = top + 0.5 * height;
                        x2 = left + 0.5 * width;
                        y2 = top + 0.75 * height;
                        x3 = left + 0.5 * width + 0.25 * width;
                        y3 = top + 0.5 * height;
                        break;
                    }
                    return CreatePolyline(owner, new Point[] { new Point(x1, y1), new Point(x2, y2), new Point(x3, y3) });
                }
            }
        }
    }
}
