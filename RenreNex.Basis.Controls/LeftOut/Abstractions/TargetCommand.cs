/*
 * Records a value change on a target as an undoable step. It writes the first value on Attach and
 * the second on Detach, each between Suspend and Resume.
 */
using App.Layout;
using Factories;

namespace Abstractions
{
    public partial class TargetCommand : UndoableCommand
    {
        private bool hasFirstValue;
        private bool hasSecondValue;

        public override void Attach()
        {
            base.Attach();
            if (hasFirstValue)
            {
                target.Suspend();
                target.SetValue(firstValue);
                target.Resume();
            }
        }

        public override void Detach()
        {
            base.Detach();
            if (hasSecondValue)
            {
                target.Suspend();
                target.SetValue(secondValue);
                target.Resume();
            }
        }

        /// <summary>
        /// Allows a merge only into a record still missing its second value, and only from another
        /// TargetCommand whose target compares == to this one.
        /// </summary>
        public override bool CanMerge(ChangeRecord record)
        {
            TargetCommand other = record as TargetCommand;
            return other != null && !hasSecondValue && other.target == target;
        }

        public override void CopyFrom(ChangeRecord record)
        {
            TargetCommand other = (TargetCommand)record;
            secondValue = other.secondValue;
            hasSecondValue = other.hasSecondValue;
        }

        public override bool HasSameValue()
        {
            // Equality is decided by Matches on the first value rather than by ==.
            return hasFirstValue && hasSecondValue && firstValue.Matches(secondValue);
        }
    }
}
