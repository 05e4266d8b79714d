/*
 * Two trackers record a first and a second value for a target. Attaching applies the first value
 * if one was recorded, and detaching applies the second, each wrapped in BeginUpdate and
 * EndUpdate. ForwardTracker applies values with ApplyValue and BackwardTracker with
 * ApplyReverseValue; otherwise the two behave the same.
 */
using App.Layout;
using Factories;
using SfmNodes;

namespace Abstractions
{
    /// <summary>
    /// Represents a command that remembers a value before and after a change.
    /// </summary>
    public abstract partial class ChangeTracked : UndoableCommand
    {
        /// <summary>
        /// Tracks a change that is applied in the forward direction.
        /// </summary>
        public class ForwardTracker : ChangeTracked
        {
            /// <summary>
            /// Both argument orders pass straight to the matching base constructor.
            /// </summary>
            public ForwardTracker(DiagramContext context, DiagramModel model) : base(context, model)
            {
            }

            public ForwardTracker(DiagramModel model, DiagramContext context) : base(model, context)
            {
            }

            public override void Attach()
            {
                base.Attach();
                if (hasFirstValue)
                {
                    // The value is applied between BeginUpdate and EndUpdate so the target treats
                    // it as one update; with no first value recorded, Attach does only the base
                    // work.
                    target.BeginUpdate();
                    target.ApplyValue(firstValue);
                    target.EndUpdate();
                }
            }

            public override void Detach()
            {
                base.Detach();
                if (hasSecondValue)
                {
                    target.BeginUpdate();
                    target.ApplyValue(secondValue);
                    target.EndUpdate();
                }
            }

            public override void CopyFrom(ChangeRecord record)
            {
                // Merges a later record into this one by keeping its own first value and taking
                // the other record's second value. For example, first 3 and second 7 merged with a
                // record whose second value is 9 gives first 3 and second 9, so Detach then
                // applies 9. The cast throws if the record is not a ForwardTracker.
                ForwardTracker other = (ForwardTracker)record;
                hasSecondValue = other.hasSecondValue;
                secondValue = other.secondValue;
            }

            public override bool HasSameValue()
            {
                // object.Equals treats two nulls as equal and otherwise calls Equals on a non-null
                // first value, so a change from 3 to 3 counts as no change.
                return object.Equals(firstValue, secondValue);
            }
        }

        /// <summary>
        /// Tracks a change that is applied in the backward direction.
        /// </summary>
        public class BackwardTracker : ChangeTracked
        {
            public BackwardTracker(DiagramContext context, DiagramModel model) : base(context, model)
            {
            }

            public BackwardTracker(DiagramModel model, DiagramContext context) : base(model, context)
            {
            }

            public override void Attach()
            {
                base.Attach();
                if (hasFirstValue)
                {
                    target.BeginUpdate();
                    target.ApplyReverseValue(firstValue);
                    target.EndUpdate();
                }
            }

            public override void Detach()
            {
                base.Detach();
                if (hasSecondValue)
                {
                    target.BeginUpdate();
                    target.ApplyReverseValue(secondValue);
                    target.EndUpdate();
                }
            }

            public override void CopyFrom(ChangeRecord record)
            {
                // This is the same merge as in ForwardTracker; here the record must be a
                // BackwardTracker.
                BackwardTracker other = (BackwardTracker)record;
                hasSecondValue = other.hasSecondValue;
                secondValue = other.secondValue;
            }

            public override bool HasSameValue()
            {
                return object.Equals(firstValue, secondValue);
            }
        }
    }
}
