/*
 * Turns Weighting notices from a Stock into undoable records. Submit runs before the type changes
 * and dispatches a log message, then a command holding the old type. SubmitInverse runs after the
 * change and dispatches a command holding the new type, then a ResetNotice. StockTypeChange writes
 * values back through SetStockType with the layer suppressed, so that replay records nothing new.
 */
using System;
using Abstractions;
using App.Layout;
using Arcs;
using Factories;

namespace Flows
{
    public class StockLayer : LayerBase
    {
        public StockLayer(Stock stock) : base(stock)
        {
        }

        public void Submit(Weighting member)
        {
            if (!base.HasListeners() || suppressed)
            {
                return;
            }

            // StockType is the only member handled; any other Weighting value throws
            // ArgumentException. The early return above means nothing throws when there are no
            // listeners or while suppressed.
            if (member == Weighting.StockType)
            {
                DispatchChange(new LogMessage("Changing the stock type"));
                DispatchChange(new StockTypeChange(HasListeners().StockType(), this));
                return;
            }
            throw new ArgumentException("Invalid stock layer member: " + member.ToString());
        }

        public void SubmitInverse(Weighting member)
        {
            if (!base.HasListeners() || suppressed)
            {
                return;
            }

            if (member == Weighting.StockType)
            {
                DispatchChange(new StockTypeChange(this, HasListeners().StockType()));
                DispatchChange(new ResetNotice());
                return;
            }
            throw new ArgumentException("Invalid stock layer member: " + member.ToString());
        }

        /// <summary>
        /// As in FlowLayer, hides the inherited HasListeners and returns the element cast to Stock,
        /// while base.HasListeners() stays the listener check.
        /// </summary>
        protected new Stock HasListeners()
        {
            return (Stock)element;
        }

        /// <summary>
        /// Holds an optional old type and an optional new type for one layer, with flags marking
        /// which are set. Merge fills the new side of a command built from the old side.
        /// </summary>
        protected class StockTypeChange : UndoableCommand
        {
            private readonly StockLayer layer;
            private readonly bool hasOldValue;
            private bool hasNewValue;
            private readonly Scale oldValue;
            private Scale newValue;

            public StockTypeChange(Scale oldValue, StockLayer layer)
            {
                this.layer = layer;
                hasOldValue = true;
                this.oldValue = oldValue;
            }

            public StockTypeChange(StockLayer layer, Scale newValue)
            {
                this.layer = layer;
                hasNewValue = true;
                this.newValue = newValue;
            }

            public override void Undo()
            {
                base.Undo();
                if (hasOldValue)
                {
                    // Suppression makes the Submit and SubmitInverse calls triggered by
                    // SetStockType return early. StockTypeChanged still fires for the restored
                    // value.
                    layer.suppressed = true;
                    layer.HasListeners().SetStockType(oldValue);
                    layer.suppressed = false;
                }
            }

            public override void Redo()
            {
                base.Redo();
                if (hasNewValue)
                {
                    layer.suppressed = true;
                    layer.HasListeners().SetStockType(newValue);
                    layer.suppressed = false;
                }
            }

            public override bool CanMerge(ChangeRecord record)
            {
                StockTypeChange other = record as StockTypeChange;
                // There is no exact-type test here, unlike ValueChange.CanMerge, so any
                // StockTypeChange on the same layer can be absorbed while the new side is still
                // missing.
                return other != null && !hasNewValue && other.layer == layer;
            }

            public override void Merge(ChangeRecord record)
            {
                StockTypeChange other = (StockTypeChange)record;
                hasNewValue = other.hasNewValue;
                newValue = other.newValue;
            }

            public override bool IsEmpty()
            {
                // For example, old Conveyer merged with new Conveyer is empty, while old Reservoir
                // merged with new Conveyer is not.
                return hasOldValue && hasNewValue && oldValue == newValue;
            }
        }
    }
}
