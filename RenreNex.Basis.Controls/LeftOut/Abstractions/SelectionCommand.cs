/*
 * Records a change of the item selected on a target as an undoable step. Attach puts the first
 * value into the target's selection and Detach puts the second, each inside BeginUpdate and
 * EndUpdate.
 */
using System;
using App.Layout;
using Factories;

namespace Abstractions
{
    public partial class SelectionCommand : UndoableCommand
    {
        private bool hasFirstValue;
        private bool hasSecondValue;

        public override void Attach()
        {
            base.Attach();
            if (hasFirstValue)
            {
                target.BeginUpdate();
                target.GetSelection().SetItem(firstValue);
                target.EndUpdate();
            }
        }

        public override void Detach()
        {
            base.Detach();
            if (hasSecondValue)
            {
                target.BeginUpdate();
                target.GetSelection().SetItem(secondValue);
                target.EndUpdate();
            }
        }

        public override void CopyFrom(ChangeRecord record)
        {
            // Takes only the second value; the direct cast throws for any other record type.
            SelectionCommand other = (SelectionCommand)record;
            secondValue = other.secondValue;
            hasSecondValue = other.hasSecondValue;
        }

        public override bool HasSameValue()
        {
            // object.Equals treats two null items as equal and otherwise defers to the items' own
            // Equals.
            return hasFirstValue && hasSecondValue && object.Equals(firstValue, secondValue);
        }
    }
}
