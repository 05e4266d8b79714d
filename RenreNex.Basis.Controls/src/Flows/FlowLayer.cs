/*
 * Turns edits to a FlowModel's properties into undoable commands. Submit reads a member's current
 * value from the model and dispatches a command holding it as the old value. SubmitInverse reads
 * the current value again and dispatches a command of the same kind holding it as the new value. A
 * pending old-value command can absorb a later new-value command of the same type through CanMerge
 * and Merge, giving one record with both ends. Undo and Redo write a stored value back through the
 * matching model setter while the layer's suppressed flag is set, so Submit and SubmitInverse
 * return early instead of recording again.
 */
using System;
using System.Collections.Generic;
using App.Layout;
using Contracts;
using Factories;

namespace Flows
{
    public class FlowLayer : LayerBase
    {
        public FlowLayer(FlowModel model) : base(model)
        {
        }

        /// <summary>
        /// Looks up the member's current value in the model and wraps it as the old value of the
        /// matching command. For example, Orientation.SourcePriority reads GetSourcePriority and
        /// dispatches a RateChange holding that int.
        /// </summary>
        public void Submit(Orientation member)
        {
            // base.HasListeners() is the inherited listener check. The unqualified HasListeners()
            // below is this class's hiding accessor that returns the model. Nothing is recorded
            // when no one listens, or while a command is writing a value back.
            if (!base.HasListeners() || suppressed)
            {
                return;
            }

            // Each of the ten members maps to one command class whose Apply calls the matching
            // setter. The class names do not follow the member names: SourceSpecialized goes to
            // PriorityChange, TargetSpecialized to AutoChange, and TargetSpeciality to
            // SpeedTypeChange.
            switch (member)
            {
                case Orientation.Bidirectional:
                    DispatchChange(new EnableChange(HasListeners().GetBidirectional(), this));
                    return;
                case Orientation.Inverted:
                    DispatchChange(new ReverseChange(HasListeners().GetInverted(), this));
                    return;
                case Orientation.SourcePrioritized:
                    DispatchChange(new LockChange(HasListeners().GetSourcePrioritized(), this));
                    return;
                case Orientation.TargetPrioritized:
                    DispatchChange(new HoldChange(HasListeners().GetTargetPrioritized(), this));
                    return;
                case Orientation.SourcePriority:
                    DispatchChange(new RateChange(HasListeners().GetSourcePriority(), this));
                    return;
                case Orientation.TargetPriority:
                    DispatchChange(new LimitChange(HasListeners().GetTargetPriority(), this));
                    return;
                case Orientation.SourceSpecialized:
                    DispatchChange(new PriorityChange(HasListeners().GetSourceSpecialized(), this));
                    return;
                case Orientation.TargetSpecialized:
                    DispatchChange(new AutoChange(HasListeners().GetTargetSpecialized(), this));
                    return;
                case Orientation.SourceSpeciality:
                    DispatchChange(new TypeChange(HasListeners().GetSourceSpeciality(), this));
                    return;
                case Orientation.TargetSpeciality:
                    DispatchChange(new SpeedTypeChange(HasListeners().GetTargetSpeciality(), this));
                    return;
                default:
                    // Any member without a case throws ArgumentException. A new Orientation member
                    // therefore needs a case both here and in SubmitInverse.
                    throw new ArgumentException("Invalid flow layer member: " + member.ToString());
            }
        }

        /// <summary>
        /// Mirrors Submit with the same guard and the same member-to-command map. The value just
        /// read goes in as the new value, selected by the constructor overload whose first argument
        /// is the layer.
        /// </summary>
        public void SubmitInverse(Orientation member)
        {
            if (!base.HasListeners() || suppressed)
            {
                return;
            }

            switch (member)
            {
                case Orientation.Bidirectional:
                    DispatchChange(new EnableChange(this, HasListeners().GetBidirectional()));
                    return;
                case Orientation.Inverted:
                    DispatchChange(new ReverseChange(this, HasListeners().GetInverted()));
                    return;
                case Orientation.SourcePrioritized:
                    DispatchChange(new LockChange(this, HasListeners().GetSourcePrioritized()));
                    return;
                case Orientation.TargetPrioritized:
                    DispatchChange(new HoldChange(this, HasListeners().GetTargetPrioritized()));
                    return;
                case Orientation.SourcePriority:
                    DispatchChange(new RateChange(this, HasListeners().GetSourcePriority()));
                    return;
                case Orientation.TargetPriority:
                    DispatchChange(new LimitChange(this, HasListeners().GetTargetPriority()));
                    return;
                case Orientation.SourceSpecialized:
                    DispatchChange(new PriorityChange(this, HasListeners().GetSourceSpecialized()));
                    return;
                case Orientation.TargetSpecialized:
                    DispatchChange(new AutoChange(this, HasListeners().GetTargetSpecialized()));
                    return;
                case Orientation.SourceSpeciality:
                    DispatchChange(new TypeChange(this, HasListeners().GetSourceSpeciality()));
                    return;
                case Orientation.TargetSpeciality:
                    DispatchChange(new SpeedTypeChange(this, HasListeners().GetTargetSpeciality()));
                    return;
                default:
                    throw new ArgumentException("Invalid flow layer member: " + member.ToString());
            }
        }

        /// <summary>
        /// Hides the inherited HasListeners with an accessor that casts the shared element to
        /// FlowModel. Inside this class and its nested commands, HasListeners() therefore means the
        /// model, not a listener check.
        /// </summary>
        protected new FlowModel HasListeners()
        {
            return (FlowModel)element;
        }

        /// <summary>
        /// Base for one recorded property change on one layer. Each constructor fills only one
        /// side, old or new, and sets the flag saying that side is present. A Merge can later
        /// supply the new side. Subclasses choose only which model setter Apply calls.
        /// </summary>
        protected abstract class ValueChange<T> : UndoableCommand
        {
            private readonly FlowLayer layer;
            private readonly bool hasOldValue;
            /// <summary>
            /// The new value and its flag are not readonly because Merge copies them in from a
            /// later command.
            /// </summary>
            private bool hasNewValue;
            private readonly T oldValue;
            private T newValue;

            /// <summary>
            /// Old-value form, built by Submit from the value the model holds at that moment.
            /// </summary>
            protected ValueChange(T oldValue, FlowLayer layer)
            {
                this.layer = layer;
                hasOldValue = true;
                this.oldValue = oldValue;
            }

            /// <summary>
            /// New-value form, built by SubmitInverse. With a generic T, the argument order, layer
            /// first, is what tells this overload apart from the old-value one.
            /// </summary>
            protected ValueChange(FlowLayer layer, T newValue)
            {
                this.layer = layer;
                hasNewValue = true;
                this.newValue = newValue;
            }

            protected abstract void Apply(FlowModel model, T value);

            /// <summary>
            /// The suppressed flag is raised around Apply, so notifications the model setter sends
            /// back to this layer hit the early return in Submit and SubmitInverse and create no
            /// new commands.
            /// </summary>
            private void ApplySuppressed(T value)
            {
                layer.suppressed = true;
                Apply(layer.HasListeners(), value);
                layer.suppressed = false;
            }

            /// <summary>
            /// After the base undo, the old value is written back only if this command captured
            /// one. A command made by SubmitInverse alone has nothing to restore.
            /// </summary>
            public override void Undo()
            {
                base.Undo();
                if (hasOldValue)
                {
                    ApplySuppressed(oldValue);
                }
            }

            /// <summary>
            /// The new value is written only when it was captured directly or merged in. An
            /// old-value command that never absorbed a partner does nothing here beyond base.Redo.
            /// </summary>
            public override void Redo()
            {
                base.Redo();
                if (hasNewValue)
                {
                    ApplySuppressed(newValue);
                }
            }

            /// <summary>
            /// Merging is allowed only into a command still lacking a new value, from a command of
            /// exactly the same runtime type on the same layer. The GetType test keeps an
            /// EnableChange from absorbing a ReverseChange, although both are
            /// ValueChange&lt;bool&gt;.
            /// </summary>
            public override bool CanMerge(ChangeRecord record)
            {
                ValueChange<T> other = record as ValueChange<T>;
                return other != null && other.GetType() == GetType() && !hasNewValue && other.layer == layer;
            }

            /// <summary>
            /// Copies the other command's new value and flag; the cast relies on CanMerge having
            /// returned true. For example, a RateChange holding old 3 that absorbs a RateChange
            /// holding new 5 becomes one command that undoes to 3 and redoes to 5.
            /// </summary>
            public override void Merge(ChangeRecord record)
            {
                ValueChange<T> other = (ValueChange<T>)record;
                hasNewValue = other.hasNewValue;
                newValue = other.newValue;
            }

            /// <summary>
            /// Only a command holding both sides with equal values counts as empty, compared with
            /// the default comparer. For example, old false and new false is empty, while a
            /// one-sided command never is.
            /// </summary>
            public override bool IsEmpty()
            {
                return hasOldValue && hasNewValue && EqualityComparer<T>.Default.Equals(oldValue, newValue);
            }
        }

        /// <summary>
        /// This class and the nine below it pass both constructors straight through and differ only
        /// in the value type and the FlowModel setter that Apply calls.
        /// </summary>
        protected class EnableChange : ValueChange<bool>
        {
            public EnableChange(bool oldValue, FlowLayer layer) : base(oldValue, layer)
            {
            }

            public EnableChange(FlowLayer layer, bool newValue) : base(layer, newValue)
            {
            }

            protected override void Apply(FlowModel model, bool value)
            {
                model.SetBidirectional(value);
            }
        }

        protected class ReverseChange : ValueChange<bool>
        {
            public ReverseChange(bool oldValue, FlowLayer layer) : base(oldValue, layer)
            {
            }

            public ReverseChange(FlowLayer layer, bool newValue) : base(layer, newValue)
            {
            }

            protected override void Apply(FlowModel model, bool value)
            {
                model.SetInverted(value);
            }
        }

        protected class LockChange : ValueChange<bool>
        {
            public LockChange(bool oldValue, FlowLayer layer) : base(oldValue, layer)
            {
            }

            public LockChange(FlowLayer layer, bool newValue) : base(layer, newValue)
            {
            }

            protected override void Apply(FlowModel model, bool value)
            {
                model.SetSourcePrioritized(value);
            }
        }

        protected class HoldChange : ValueChange<bool>
        {
            public HoldChange(bool oldValue, FlowLayer layer) : base(oldValue, layer)
            {
            }

            public HoldChange(FlowLayer layer, bool newValue) : base(layer, newValue)
            {
            }

            protected override void Apply(FlowModel model, bool value)
            {
                model.SetTargetPrioritized(value);
            }
        }

        /// <summary>
        /// RateChange and LimitChange carry int values. Writing the same number twice, such as 4
        /// then 4, merges into an empty record.
        /// </summary>
        protected class RateChange : ValueChange<int>
        {
            public RateChange(int oldValue, FlowLayer layer) : base(oldValue, layer)
            {
            }

            public RateChange(FlowLayer layer, int newValue) : base(layer, newValue)
            {
            }

            protected override void Apply(FlowModel model, int value)
            {
                model.SetSourcePriority(value);
            }
        }

        protected class LimitChange : ValueChange<int>
        {
            public LimitChange(int oldValue, FlowLayer layer) : base(oldValue, layer)
            {
            }

            public LimitChange(FlowLayer layer, int newValue) : base(layer, newValue)
            {
            }

            protected override void Apply(FlowModel model, int value)
            {
                model.SetTargetPriority(value);
            }
        }

        protected class PriorityChange : ValueChange<bool>
        {
            public PriorityChange(bool oldValue, FlowLayer layer) : base(oldValue, layer)
            {
            }

            public PriorityChange(FlowLayer layer, bool newValue) : base(layer, newValue)
            {
            }

            protected override void Apply(FlowModel model, bool value)
            {
                model.SetSourceSpecialized(value);
            }
        }

        protected class AutoChange : ValueChange<bool>
        {
            public AutoChange(bool oldValue, FlowLayer layer) : base(oldValue, layer)
            {
            }

            public AutoChange(FlowLayer layer, bool newValue) : base(layer, newValue)
            {
            }

            protected override void Apply(FlowModel model, bool value)
            {
                model.SetTargetSpecialized(value);
            }
        }

        /// <summary>
        /// TypeChange and SpeedTypeChange carry Density values, so re-setting the same speciality
        /// merges into an empty record.
        /// </summary>
        protected class TypeChange : ValueChange<Density>
        {
            public TypeChange(Density oldValue, FlowLayer layer) : base(oldValue, layer)
            {
            }

            public TypeChange(FlowLayer layer, Density newValue) : base(layer, newValue)
            {
            }

            protected override void Apply(FlowModel model, Density value)
            {
                model.SetSourceSpeciality(value);
            }
        }

        protected class SpeedTypeChange : ValueChange<Density>
        {
            public SpeedTypeChange(Density oldValue, FlowLayer layer) : base(oldValue, layer)
            {
            }

            public SpeedTypeChange(FlowLayer layer, Density newValue) : base(layer, newValue)
            {
            }

            protected override void Apply(FlowModel model, Density value)
            {
                model.SetTargetSpeciality(value);
            }
        }
    }
}
