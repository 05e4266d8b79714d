/*
 * UndoManager that brackets a named transaction with history entries. BeginTransaction records a
 * GroupOpenAction and a start marker, and EndTransaction records an end marker and a
 * GroupCloseAction, so the transaction undoes as one group. Undoing or redoing a marker calls the
 * OnBeginTransaction and OnEndTransaction hooks again, mirrored so that replay keeps each begin
 * paired with its end.
 */
using App.Adapters;
using Wrappers;
using System;

namespace EditActions
{
    public class TransactionManager : UndoManager
    {
        private class TransactionStartAction : EditAction
        {
            private TransactionManager manager;
            private String name;
            private Boolean merged;

            public TransactionStartAction(TransactionManager manager, String name)
            {
                this.manager = manager;
                this.name = name;
                merged = false;
            }

            public override void Redo()
            {
                base.Redo();
                manager.OnBeginTransaction(name);
            }

            /// <summary>
            /// Undoing the start leaves the transaction, so it calls the end hook;
            /// TransactionEndAction mirrors this in the other direction.
            /// </summary>
            public override void Undo()
            {
                base.Undo();
                manager.OnEndTransaction(name);
            }

            /// <summary>
            /// Matches only an end marker from this same manager with the same name, so an end
            /// recorded straight after its start merges into it.
            /// </summary>
            public override Boolean CanMerge(IDataSession other)
            {
                TransactionEndAction end = other as TransactionEndAction;
                return end != null && manager == end.Manager && name == end.Name;
            }

            /// <summary>
            /// Being marked merged makes UndoManager remove this start entry without pushing the
            /// end entry. If nothing was recorded in between, the close then sits right after the
            /// bare open, RemoveTrailingBreaks drops both, and the empty transaction leaves no
            /// entries.
            /// </summary>
            public override void Merge(IDataSession other)
            {
                merged = true;
            }

            public override Boolean IsMerged =>
                merged;

            public override String Description =>
                "Start for " + name;

            public override String ToString() =>
                "Start for " + name;
        }

        private class TransactionEndAction : EditAction
        {
            private TransactionManager manager;
            private String name;

            public TransactionEndAction(TransactionManager manager, String name)
            {
                this.manager = manager;
                this.name = name;
            }

            public TransactionManager Manager =>
                manager;

            public String Name =>
                name;

            public override void Redo()
            {
                base.Redo();
                manager.OnEndTransaction(name);
            }

            public override void Undo()
            {
                base.Undo();
                manager.OnBeginTransaction(name);
            }

            public override String Description =>
                "End for " + name;

            public override String ToString() =>
                "End for " + name;
        }

        public void BeginTransaction(String name)
        {
            if (CanRecord)
            {
                Record(new GroupOpenAction("Starting an operation"));
                Record(new TransactionManager.TransactionStartAction(this, name));
            }

            // The hook runs even when recording is suspended; only the history entries are
            // skipped.
            OnBeginTransaction(name);
        }

        public void EndTransaction(String name)
        {
            if (CanRecord)
            {
                Record(new TransactionManager.TransactionEndAction(this, name));
                Record(new GroupCloseAction());
            }

            OnEndTransaction(name);
        }

        protected virtual void OnBeginTransaction(String name)
        {
        }

        protected virtual void OnEndTransaction(String name)
        {
        }
    }
}
