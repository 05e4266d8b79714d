/*
 * Keeps a shape's visibility, opacity, scale, maximum value, selection and size, and raises an
 * event for each change. The setters of IsVisible, Opacity and MaxValue each add a before-step and
 * an after-step to Steps through Record, which skips recording while the nested ChangeScope is
 * active. Scale and IsSelected change without recording, and derived classes react through the
 * OnStateChanged, OnRangeChanged and OnScaleChanged hooks.
 */
using System;
using System.Collections.Generic;
using Collections;
using Modifications;

namespace Diagrams.Styles
{
    /// <summary>
    /// The style of a shape: visibility, opacity, scale and maximum value. Each change outside
    /// the change scope is recorded as two undo steps, the value before and the value after; the
    /// steps replay their values inside the scope, so a replay is not recorded again.
    /// </summary>
    public partial class StyleChangeSet
    {
        private readonly object owner;
        /// <summary>
        /// Counts nested Begin and End calls; while the depth is above zero, Record drops new
        /// steps.
        /// </summary>
        private readonly ChangeScope changeScope = new ChangeScope();
        /// <summary>
        /// Steps returns this list itself rather than a copy, so callers see and can alter the
        /// recorded history.
        /// </summary>
        private readonly List<SelectionBase> steps = new List<SelectionBase>();
        private const bool defaultIsVisible = true;
        private const double defaultOpacity = 1.0;
        private const double defaultMaxValue = 0.0;
        private bool isVisible = defaultIsVisible;
        private double opacity = defaultOpacity;
        /// <summary>
        /// Scale has no default constant and no Default method, unlike the three recorded
        /// properties.
        /// </summary>
        private double scale = 1.0;
        private double maxValue = defaultMaxValue;
        /// <summary>
        /// Selection is false and width and height are zero until IsSelected or SetBounds change
        /// them.
        /// </summary>
        private bool isSelected;
        private double width;
        private double height;

        public StyleChangeSet(object owner)
        {
            this.owner = owner;
        }

        public object Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// The recorded steps, oldest first.
        /// </summary>
        public IList<SelectionBase> Steps
        {
            get { return steps; }
        }

        public event EventHandler VisibleChanged;

        public event EventHandler OpacityChanged;

        public event EventHandler ScaleChanged;

        public event EventHandler BoundsChanged;

        public event EventHandler SelectionChanged;

        public event EventHandler StyleChanged;

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                // Setting the current value records nothing and raises nothing.
                if (isVisible != value)
                {
                    // Changing true to false adds two steps: one built as (true, this) before the
                    // field changes and one built as (this, false) after it.
                    Record(new BoolChangeCommand(isVisible, this));
                    isVisible = value;
                    Record(new BoolChangeCommand(this, value));
                    // VisibleChanged fires first, then the OnStateChanged hook.
                    Raise(VisibleChanged);
                    OnStateChanged(EventArgs.Empty);
                }
            }
        }

        public double Opacity
        {
            get { return opacity; }
            set
            {
                // The comparison is exact, so 0.1 + 0.2 replacing 0.3 counts as a change and
                // records two steps.
                if (opacity != value)
                {
                    Record(new DoubleChangeCommand(opacity, this));
                    opacity = value;
                    Record(new DoubleChangeCommand(this, value));
                    // Opacity raises both OpacityChanged and StyleChanged and calls no virtual
                    // hook.
                    Raise(OpacityChanged);
                    Raise(StyleChanged);
                }
            }
        }

        public double Scale
        {
            get { return scale; }
            set
            {
                if (scale != value)
                {
                    // Scale records no steps, so its changes stay out of the Steps history.
                    scale = value;
                    Raise(ScaleChanged);
                    OnScaleChanged(EventArgs.Empty);
                }
            }
        }

        public double MaxValue
        {
            get { return maxValue; }
            set
            {
                if (maxValue != value)
                {
                    Record(new DoubleValueCommand(maxValue, this));
                    maxValue = value;
                    Record(new DoubleValueCommand(this, value));
                    // MaxValue raises no event; its change is reported only through the
                    // OnRangeChanged hook.
                    OnRangeChanged(EventArgs.Empty);
                }
            }
        }

        public bool DefaultIsVisible()
        {
            return defaultIsVisible;
        }

        public double DefaultOpacity()
        {
            return defaultOpacity;
        }

        public double DefaultMaxValue()
        {
            return defaultMaxValue;
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    // Selection changes are not recorded as steps.
                    isSelected = value;
                    Raise(SelectionChanged);
                }
            }
        }

        public double Width
        {
            get { return width; }
        }

        public double Height
        {
            get { return height; }
        }

        public void SetBounds(double width, double height)
        {
            // Unlike the other setters, this has no equality check, so BoundsChanged is raised
            // even when the size is the same.
            this.width = width;
            this.height = height;
            Raise(BoundsChanged);
        }

        protected virtual void OnStateChanged(EventArgs e)
        {
        }

        protected virtual void OnRangeChanged(EventArgs e)
        {
        }

        protected virtual void OnScaleChanged(EventArgs e)
        {
        }

        private void Record(SelectionBase step)
        {
            // Steps recorded inside an active scope are dropped for good, not kept for later.
            if (!changeScope.IsActive)
            {
                steps.Add(step);
            }
        }

        private void Raise(EventHandler handler)
        {
            // The delegate arrives as a parameter, so the null check and the call use the same
            // handler list even if subscribers change in between.
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A scope of replayed changes; scopes nest.
        /// </summary>
        private sealed class ChangeScope
        {
            /// <summary>
            /// An End without a matching Begin makes the depth negative, and IsActive then stays
            /// false until enough Begin calls bring it back above zero.
            /// </summary>
            private int depth;

            public bool IsActive
            {
                get { return depth > 0; }
            }

            public void Begin()
            {
                depth++;
            }

            public void End()
            {
                depth--;
            }
        }
    }
}
