/*
 * Undoable steps that each set one property of a ValueSource. Each nested class stores an optional
 * new value used by OnApply and an optional old value used by OnRevert. The value is written
 * through the source's setter between SuspendSource and ResumeSource. A change counts as redundant
 * only when both values are present and equal. DoubleChange targets the start, ShiftChange the
 * position, ScaleChange the length and OffsetChange the value; FlagChange, ToggleChange and
 * SwitchChange also write the start.
 */
using Adapters;
using Modifications;

namespace Collections;

/// <summary>
/// A change of a property of a value source.
/// </summary>
public partial class PropertyChange : SelectionBase
{
    /// <summary>
    /// A change of the start.
    /// </summary>
    public class DoubleChange : PropertyChange
    {
        /// <summary>
        /// Each value has its own presence flag, because 0 is a valid double and cannot mark an
        /// absent value.
        /// </summary>
        private bool hasNewValue;
        private double newValue;
        private bool hasOldValue;
        private double oldValue;

        /// <summary>
        /// The value-first constructor records only the new value, so this instance changes the
        /// start on apply and does nothing on revert.
        /// </summary>
        public DoubleChange(double value, ValueSource source) : base(source)
        {
            hasNewValue = true;
            newValue = value;
        }

        /// <summary>
        /// The source-first constructor records only the old value, so this instance restores the
        /// start on revert and does nothing on apply.
        /// </summary>
        public DoubleChange(ValueSource source, double value) : base(source)
        {
            hasOldValue = true;
            oldValue = value;
        }

        /// <inheritdoc/>
        public override void OnApply()
        {
            base.OnApply();
            if (hasNewValue)
            {
                // The setter is bracketed by SuspendSource and ResumeSource; the setter itself
                // still skips the write and both events when the start already equals the new
                // value.
                SuspendSource();
                GetSource().SetStart(newValue);
                ResumeSource();
            }
        }

        /// <inheritdoc/>
        public override void OnRevert()
        {
            base.OnRevert();
            if (hasOldValue)
            {
                SuspendSource();
                GetSource().SetStart(oldValue);
                ResumeSource();
            }
        }

        /// <inheritdoc/>
        public override bool IsRedundant()
        {
            // Both values must be present: for example, new 5 and old 5 is redundant, but a change
            // holding only a new 5 is not.
            return hasNewValue && hasOldValue && newValue == oldValue;
        }
    }

    /// <summary>
    /// A change of the position.
    /// </summary>
    public class ShiftChange : PropertyChange
    {
        private bool hasNewValue;
        private bool hasOldValue;
        private double newValue;
        private double oldValue;

        /// <summary>
        /// As in DoubleChange, the argument order decides whether the value is the new one (value
        /// first) or the old one (source first).
        /// </summary>
        public ShiftChange(double value, ValueSource source) : base(source)
        {
            hasNewValue = true;
            newValue = value;
        }

        public ShiftChange(ValueSource source, double value) : base(source)
        {
            hasOldValue = true;
            oldValue = value;
        }

        /// <inheritdoc/>
        public override void OnApply()
        {
            base.OnApply();
            if (hasNewValue)
            {
                SuspendSource();
                // Goes through SetPosition, which raises the source's Changing and Changed events
                // with the Position flag only when the position differs.
                GetSource().SetPosition(newValue);
                ResumeSource();
            }
        }

        /// <inheritdoc/>
        public override void OnRevert()
        {
            base.OnRevert();
            if (hasOldValue)
            {
                SuspendSource();
                // Revert writes the recorded old position; without one, revert leaves the source
                // untouched.
                GetSource().SetPosition(oldValue);
                ResumeSource();
            }
        }

        /// <inheritdoc/>
        public override bool IsRedundant()
        {
            return hasNewValue && hasOldValue && newValue == oldValue;
        }
    }

    /// <summary>
    /// A change of the length.
    /// </summary>
    public class ScaleChange : PropertyChange
    {
        private bool hasNewValue;
        private double newValue;
        private bool hasOldValue;
        private double oldValue;

        /// <summary>
        /// Records the new length; the source-first overload below records the old length instead.
        /// </summary>
        public ScaleChange(double value, ValueSource source) : base(source)
        {
            hasNewValue = true;
            newValue = value;
        }

        public ScaleChange(ValueSource source, double value) : base(source)
        {
            hasOldValue = true;
            oldValue = value;
        }

        /// <inheritdoc/>
        public override void OnApply()
        {
            base.OnApply();
            if (hasNewValue)
            {
                SuspendSource();
                // Writes through SetLength, so the source raises its events with the Length flag.
                GetSource().SetLength(newValue);
                ResumeSource();
            }
        }

        /// <inheritdoc/>
        public override void OnRevert()
        {
            base.OnRevert();
            if (hasOldValue)
            {
                SuspendSource();
                GetSource().SetLength(oldValue);
                ResumeSource();
            }
        }

        /// <inheritdoc/>
        public override bool IsRedundant()
        {
            // Values are compared with ==, so a NaN on both sides is never redundant.
            return hasNewValue && hasOldValue && newValue == oldValue;
        }
    }

    /// <summary>
    /// A change of the value.
    /// </summary>
    public class OffsetChange : PropertyChange
    {
        private bool hasNewValue;
        private double newValue;
        private bool hasOldValue;
        private double oldValue;

        /// <summary>
        /// Records the new value for SetValue; the other overload records the old one.
        /// </summary>
        public OffsetChange(double value, ValueSource source) : base(source)
        {
            hasNewValue = true;
            newValue = value;
        }

        public OffsetChange(ValueSource source, double value) : base(source)
        {
            hasOldValue = true;
            oldValue = value;
        }

        /// <inheritdoc/>
        public override void OnApply()
        {
            base.OnApply();
            if (hasNewValue)
            {
                SuspendSource();
                // Writes through SetValue, whose events carry the Value flag.
                GetSource().SetValue(newValue);
                ResumeSource();
            }
        }

        /// <inheritdoc/>
        public override void OnRevert()
        {
            base.OnRevert();
            if (hasOldValue)
            {
                SuspendSource();
                GetSource().SetValue(oldValue);
                ResumeSource();
            }
        }

        /// <inheritdoc/>
        public override bool IsRedundant()
        {
            return hasNewValue && hasOldValue && newValue == oldValue;
        }
    }

    /// <summary>
    /// A change of the start.
    /// </summary>
    public class FlagChange : PropertyChange
    {
        private bool hasNewValue;
        private double newValue;
        private bool hasOldValue;
        private double oldValue;

        /// <inheritdoc/>
        public override void OnApply()
        {
            base.OnApply();
            if (hasNewValue)
            {
                SuspendSource();
                // Writes the start as DoubleChange does, so the source's events carry the Start
                // flag.
                GetSource().SetStart(newValue);
                ResumeSource();
            }
        }

        /// <inheritdoc/>
        public override void OnRevert()
        {
            base.OnRevert();
            if (hasOldValue)
            {
                SuspendSource();
                GetSource().SetStart(oldValue);
                ResumeSource();
            }
        }

        /// <inheritdoc/>
        public override bool IsRedundant()
        {
            return hasNewValue && hasOldValue && newValue == oldValue;
        }
    }

    /// <summary>
    /// A change of the start.
    /// </summary>
    public class ToggleChange : PropertyChange
    {
        private bool hasNewValue;
        private double newValue;
        private bool hasOldValue;
        private double oldValue;

        /// <inheritdoc/>
        public override void OnApply()
        {
            base.OnApply();
            if (hasNewValue)
            {
                SuspendSource();
                // Also writes the start, raising the source's events with the Start flag when the
                // value differs.
                GetSource().SetStart(newValue);
                ResumeSource();
            }
        }

        /// <inheritdoc/>
        public override void OnRevert()
        {
            base.OnRevert();
            if (hasOldValue)
            {
                SuspendSource();
                GetSource().SetStart(oldValue);
                ResumeSource();
            }
        }

        /// <inheritdoc/>
        public override bool IsRedundant()
        {
            return hasNewValue && hasOldValue && newValue == oldValue;
        }
    }

    /// <summary>
    /// A change of the start.
    /// </summary>
    public class SwitchChange : PropertyChange
    {
        private bool hasNewValue;
        private double newValue;
        private bool hasOldValue;
        private double oldValue;

        /// <inheritdoc/>
        public override void OnApply()
        {
            base.OnApply();
            if (hasNewValue)
            {
                SuspendSource();
                // Writes the start inside the same suspend and resume bracket as the other
                // changes.
                GetSource().SetStart(newValue);
                ResumeSource();
            }
        }

        /// <inheritdoc/>
        public override void OnRevert()
        {
            base.OnRevert();
            if (hasOldValue)
            {
                SuspendSource();
                GetSource().SetStart(oldValue);
                ResumeSource();
            }
        }

        /// <inheritdoc/>
        public override bool IsRedundant()
        {
            // Redundant only when both a new and an old value are present and equal.
            return hasNewValue && hasOldValue && newValue == oldValue;
        }
    }
}
