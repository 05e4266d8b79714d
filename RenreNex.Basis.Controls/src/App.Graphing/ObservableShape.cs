/*
 * Holds an active flag and two double values, and reports each change to subscribers and to an
 * optional undo history. Every setter does nothing when the value is unchanged. Otherwise it
 * raises the changing event, records the old value, assigns, records the new value and raises the
 * changed event, in that order. Each nested command stores either an old or a new value. A record
 * holding only the old value can take the new one from a later record of its kind through CanMerge
 * and CopyFrom. Writes go back through the same setters inside BeginRestore and EndRestore.
 */
using System;
using System.Threading;
using Abstractions;
using App.Layout;
using Arcs;
using Factories;

namespace App.Graphing
{
    public partial class ObservableShape : IAnimatable
    {
        private bool active;
        /// <summary>
        /// Both doubles start as NaN, the value GetUnsetFirstValue and GetUnsetSecondValue return,
        /// so NaN marks a value not yet set.
        /// </summary>
        private double firstValue;
        private double secondValue;
        /// <summary>
        /// Each event has its own delegate field, which is changed only through CombineHandler and
        /// RemoveHandler.
        /// </summary>
        private EventHandler activeChanging;
        private EventHandler activeChanged;
        private EventHandler firstValueChanging;
        private EventHandler firstValueChanged;
        private EventHandler secondValueChanging;
        private EventHandler secondValueChanged;

        public ObservableShape()
        {
            active = true;
            firstValue = double.NaN;
            secondValue = double.NaN;
            // With no history the Record methods add nothing, so changes are only raised as
            // events.
            history = null;
        }

        /// <summary>
        /// Always reports the shape as enabled; no field backs it.
        /// </summary>
        public bool GetEnabled()
        {
            return true;
        }

        public double GetUnsetFirstValue()
        {
            return double.NaN;
        }

        public double GetUnsetSecondValue()
        {
            return double.NaN;
        }

        public bool GetActive()
        {
            return active;
        }

        /// <summary>
        /// The before record runs ahead of the assignment and the after record behind it, so the
        /// first captures the old value and the second the new one. Raising the changing event
        /// first lets handlers read the old state.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active != value)
            {
                EventArgs e = EventArgs.Empty;
                OnActiveChanging(e);
                RecordActiveBefore(e);
                active = value;
                RecordActiveAfter(e);
                OnActiveChanged(e);
            }
        }

        public double GetFirstValue()
        {
            return firstValue;
        }

        public void SetFirstValue(double value)
        {
            // Because NaN != NaN is true, setting NaN while the value is already NaN is not
            // treated as unchanged. For example, a fresh shape given SetFirstValue(double.NaN)
            // still raises both events and records both values.
            if (firstValue != value)
            {
                EventArgs e = EventArgs.Empty;
                OnFirstValueChanging(e);
                RecordFirstValueBefore(e);
                firstValue = value;
                RecordFirstValueAfter(e);
                OnFirstValueChanged(e);
            }
        }

        public double GetSecondValue()
        {
            return secondValue;
        }

        public void SetSecondValue(double value)
        {
            if (secondValue != value)
            {
                EventArgs e = EventArgs.Empty;
                OnSecondValueChanging(e);
                RecordSecondValueBefore(e);
                secondValue = value;
                RecordSecondValueAfter(e);
                OnSecondValueChanged(e);
            }
        }

        /// <summary>
        /// Handlers can be added and removed from several threads at once; see CombineHandler.
        /// </summary>
        public void AddActiveChangingHandler(EventHandler handler)
        {
            CombineHandler(ref activeChanging, handler);
        }

        public void RemoveActiveChangingHandler(EventHandler handler)
        {
            RemoveHandler(ref activeChanging, handler);
        }

        public void AddActiveChangedHandler(EventHandler handler)
        {
            CombineHandler(ref activeChanged, handler);
        }

        public void RemoveActiveChangedHandler(EventHandler handler)
        {
            RemoveHandler(ref activeChanged, handler);
        }

        public void AddFirstValueChangingHandler(EventHandler handler)
        {
            CombineHandler(ref firstValueChanging, handler);
        }

        public void RemoveFirstValueChangingHandler(EventHandler handler)
        {
            RemoveHandler(ref firstValueChanging, handler);
        }

        public void AddFirstValueChangedHandler(EventHandler handler)
        {
            CombineHandler(ref firstValueChanged, handler);
        }

        public void RemoveFirstValueChangedHandler(EventHandler handler)
        {
            RemoveHandler(ref firstValueChanged, handler);
        }

        public void AddSecondValueChangingHandler(EventHandler handler)
        {
            CombineHandler(ref secondValueChanging, handler);
        }

        public void RemoveSecondValueChangingHandler(EventHandler handler)
        {
            RemoveHandler(ref secondValueChanging, handler);
        }

        public void AddSecondValueChangedHandler(EventHandler handler)
        {
            CombineHandler(ref secondValueChanged, handler);
        }

        public void RemoveSecondValueChangedHandler(EventHandler handler)
        {
            RemoveHandler(ref secondValueChanged, handler);
        }

        /// <summary>
        /// Updates the field without a lock. It builds the combined delegate from the value last
        /// read and installs it only if the field still holds that value. If another thread changed
        /// the field first, CompareExchange returns the newer value and the loop retries with it,
        /// so no concurrent add is lost.
        /// </summary>
        private static void CombineHandler(ref EventHandler field, EventHandler handler)
        {
            EventHandler current = field;
            EventHandler previous;
            do
            {
                previous = current;
                // Delegate.Combine returns a new delegate and leaves previous untouched, so a
                // failed exchange discards nothing shared.
                EventHandler updated = (EventHandler)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref field, updated, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Same retry loop as CombineHandler. Delegate.Remove returns the list unchanged when the
        /// handler is not in it, so removing an unknown handler does nothing. When the handler was
        /// added twice, it removes the last occurrence.
        /// </summary>
        private static void RemoveHandler(ref EventHandler field, EventHandler handler)
        {
            EventHandler current = field;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler updated = (EventHandler)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref field, updated, previous);
            }
            while (current != previous);
        }

        protected virtual void OnActiveChanging(EventArgs e)
        {
            // The null-conditional reads the field once, so a handler removed on another thread
            // between test and call does not lead to invoking null.
            activeChanging?.Invoke(this, e);
        }

        protected virtual void OnActiveChanged(EventArgs e)
        {
            activeChanged?.Invoke(this, e);
        }

        protected virtual void OnFirstValueChanging(EventArgs e)
        {
            firstValueChanging?.Invoke(this, e);
        }

        protected virtual void OnFirstValueChanged(EventArgs e)
        {
            firstValueChanged?.Invoke(this, e);
        }

        protected virtual void OnSecondValueChanging(EventArgs e)
        {
            secondValueChanging?.Invoke(this, e);
        }

        protected virtual void OnSecondValueChanged(EventArgs e)
        {
            secondValueChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Copies all three values from source through the setters, so each one raises events and
        /// records history only if it differs. The import markers are added before and after even
        /// when nothing changes.
        /// </summary>
        public void LoadFrom(IAnimatable source)
        {
            RecordImportStart(EventArgs.Empty);
            SetActive(source.GetActive());
            SetFirstValue(source.GetFirstValue());
            SetSecondValue(source.GetSecondValue());
            RecordImportEnd(EventArgs.Empty);
        }

        /// <summary>
        /// Runs before the assignment, so active still holds the old value here; nothing is added
        /// unless a history exists and is recording.
        /// </summary>
        private void RecordActiveBefore(EventArgs e)
        {
            if (history != null && history.IsRecording())
            {
                history.Add(new FlagChangeCommand(active, this));
            }
        }

        /// <summary>
        /// Runs after the assignment, so the record gets the new value.
        /// </summary>
        private void RecordActiveAfter(EventArgs e)
        {
            if (history != null && history.IsRecording())
            {
                history.Add(new FlagChangeCommand(this, active));
            }
        }

        private void RecordFirstValueBefore(EventArgs e)
        {
            if (history != null && history.IsRecording())
            {
                history.Add(new FirstValueChangeCommand(firstValue, this));
            }
        }

        private void RecordFirstValueAfter(EventArgs e)
        {
            if (history != null && history.IsRecording())
            {
                history.Add(new FirstValueChangeCommand(this, firstValue));
            }
        }

        private void RecordSecondValueBefore(EventArgs e)
        {
            if (history != null && history.IsRecording())
            {
                history.Add(new SecondValueChangeCommand(secondValue, this));
            }
        }

        private void RecordSecondValueAfter(EventArgs e)
        {
            if (history != null && history.IsRecording())
            {
                history.Add(new SecondValueChangeCommand(this, secondValue));
            }
        }

        /// <summary>
        /// Marks the start of an import in the history with a LogMessage; RecordImportEnd closes it
        /// with a ResetNotice.
        /// </summary>
        private void RecordImportStart(EventArgs e)
        {
            if (history != null && history.IsRecording())
            {
                history.Add(new LogMessage("Importing"));
            }
        }

        private void RecordImportEnd(EventArgs e)
        {
            if (history != null && history.IsRecording())
            {
                history.Add(new ResetNotice());
            }
        }

        /// <summary>
        /// Undo record for the active flag; the constructor used decides whether it holds the old
        /// value or the new one.
        /// </summary>
        private class FlagChangeCommand : UndoableCommand
        {
            private ObservableShape owner;
            private bool oldValue;
            private bool newValue;
            private bool hasOldValue;
            private bool hasNewValue;

            /// <summary>
            /// Value-first form, used for the old value before a change.
            /// </summary>
            public FlagChangeCommand(bool value, ObservableShape owner)
            {
                this.owner = owner;
                oldValue = value;
                hasOldValue = true;
            }

            /// <summary>
            /// Owner-first form, used for the new value after a change.
            /// </summary>
            public FlagChangeCommand(ObservableShape owner, bool value)
            {
                this.owner = owner;
                newValue = value;
                hasNewValue = true;
            }

            /// <summary>
            /// Writes the old value back through SetActive, so the changing and changed events fire
            /// again; BeginRestore and EndRestore bracket the write on the owner's history.
            /// </summary>
            public override void Attach()
            {
                base.Attach();
                if (hasOldValue)
                {
                    owner.history.BeginRestore();
                    owner.SetActive(oldValue);
                    owner.history.EndRestore();
                }
            }

            public override void Detach()
            {
                base.Detach();
                if (hasNewValue)
                {
                    owner.history.BeginRestore();
                    owner.SetActive(newValue);
                    owner.history.EndRestore();
                }
            }

            /// <summary>
            /// Accepts only a record of the same type and owner, and only while this record lacks a
            /// new value. For example, SetActive(false) on an active shape adds an old-value record
            /// holding true, which can take the following new-value record holding false.
            /// </summary>
            public override bool CanMerge(ChangeRecord record)
            {
                FlagChangeCommand other = record as FlagChangeCommand;
                return other != null && !hasNewValue && other.owner == owner;
            }

            /// <summary>
            /// The cast cannot fail once CanMerge has accepted the record; only the new value and
            /// its flag are copied.
            /// </summary>
            public override void CopyFrom(ChangeRecord record)
            {
                FlagChangeCommand other = (FlagChangeCommand)record;
                hasNewValue = other.hasNewValue;
                newValue = other.newValue;
            }

            /// <summary>
            /// True when both values are present and equal, for example true then true.
            /// </summary>
            public override bool HasSameValue()
            {
                return hasOldValue && hasNewValue && oldValue == newValue;
            }
        }

        /// <summary>
        /// Same pattern as FlagChangeCommand, applied to the first value and restored through
        /// SetFirstValue.
        /// </summary>
        private class FirstValueChangeCommand : UndoableCommand
        {
            private ObservableShape owner;
            private double oldValue;
            private double newValue;
            private bool hasOldValue;
            private bool hasNewValue;

            public FirstValueChangeCommand(double value, ObservableShape owner)
            {
                this.owner = owner;
                oldValue = value;
                hasOldValue = true;
            }

            public FirstValueChangeCommand(ObservableShape owner, double value)
            {
                this.owner = owner;
                newValue = value;
                hasNewValue = true;
            }

            public override void Attach()
            {
                base.Attach();
                if (hasOldValue)
                {
                    owner.history.BeginRestore();
                    owner.SetFirstValue(oldValue);
                    owner.history.EndRestore();
                }
            }

            public override void Detach()
            {
                base.Detach();
                if (hasNewValue)
                {
                    owner.history.BeginRestore();
                    owner.SetFirstValue(newValue);
                    owner.history.EndRestore();
                }
            }

            public override bool CanMerge(ChangeRecord record)
            {
                FirstValueChangeCommand other = record as FirstValueChangeCommand;
                return other != null && !hasNewValue && other.owner == owner;
            }

            public override void CopyFrom(ChangeRecord record)
            {
                FirstValueChangeCommand other = (FirstValueChangeCommand)record;
                hasNewValue = other.hasNewValue;
                newValue = other.newValue;
            }

            /// <summary>
            /// Uses ==, so NaN against NaN counts as different: a record of NaN then NaN is not
            /// reported as the same value.
            /// </summary>
            public override bool HasSameValue()
            {
                return hasOldValue && hasNewValue && oldValue == newValue;
            }
        }

        /// <summary>
        /// Same pattern, applied to the second value and restored through SetSecondValue.
        /// </summary>
        private class SecondValueChangeCommand : UndoableCommand
        {
            private ObservableShape owner;
            private double oldValue;
            private double newValue;
            private bool hasOldValue;
            private bool hasNewValue;

            public SecondValueChangeCommand(double value, ObservableShape owner)
            {
                this.owner = owner;
                oldValue = value;
                hasOldValue = true;
            }

            public SecondValueChangeCommand(ObservableShape owner, double value)
            {
                this.owner = owner;
                newValue = value;
                hasNewValue = true;
            }

            public override void Attach()
            {
                base.Attach();
                if (hasOldValue)
                {
                    owner.history.BeginRestore();
                    owner.SetSecondValue(oldValue);
                    owner.history.EndRestore();
                }
            }

            public override void Detach()
            {
                base.Detach();
                if (hasNewValue)
                {
                    owner.history.BeginRestore();
                    owner.SetSecondValue(newValue);
                    owner.history.EndRestore();
                }
            }

            public override bool CanMerge(ChangeRecord record)
            {
                SecondValueChangeCommand other = record as SecondValueChangeCommand;
                return other != null && !hasNewValue && other.owner == owner;
            }

            public override void CopyFrom(ChangeRecord record)
            {
                SecondValueChangeCommand other = (SecondValueChangeCommand)record;
                hasNewValue = other.hasNewValue;
                newValue = other.newValue;
            }

            public override bool HasSameValue()
            {
                return hasOldValue && hasNewValue && oldValue == newValue;
            }
        }
    }
}
