/*
 * Base class for history entries that tracks whether the entry is applied and whether it is still
 * alive. Undo and Redo only flip the applied flag, and they throw InvalidOperationException when
 * the flip is not allowed. The overrides shown call base first, so a disallowed call throws before
 * their own work runs. Merging and absorbing stay off unless a subclass overrides both the test
 * and the action.
 */
using App.Adapters;
using System;

namespace Wrappers
{
    public abstract class EditAction : IDataSession, IDisposable
    {
        private bool done;
        private bool alive;

        /// <summary>
        /// Starts applied, for an entry that is recorded after its change has been made.
        /// </summary>
        protected EditAction()
        {
            done = true;
            alive = true;
        }

        protected EditAction(bool done)
        {
            this.done = done;
            alive = true;
        }

        /// <summary>
        /// A disposed entry can be neither undone nor redone.
        /// </summary>
        public virtual bool CanUndo =>
            alive && done;

        public virtual bool CanRedo =>
            alive && !done;

        public virtual void Undo()
        {
            if (CanUndo)
            {
                done = false;
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        public virtual void Redo()
        {
            if (CanRedo)
            {
                done = true;
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Skips DisposeCore once alive is false, which the base DisposeCore sets.
        /// </summary>
        public void Dispose()
        {
            if (alive)
            {
                DisposeCore(true);
            }
        }

        protected virtual void DisposeCore(Boolean disposing)
        {
            if (disposing)
            {
                alive = false;
            }
        }

        public virtual Boolean CanMerge(IDataSession other) => 
            false;

        public virtual Boolean CanAbsorb(IDataSession other) => 
            false;

        public virtual void Merge(IDataSession other) 
        {
            throw new NotSupportedException();
        }

        public virtual void Absorb(IDataSession other)
        {
            throw new NotSupportedException();
        }

        public virtual Boolean IsMerged =>
            false;

        public virtual Boolean IsPostAction =>
            false;

        public virtual Boolean IsPreAction =>
            false;

        public virtual String Description =>
            "";

        /// <summary>
        /// Explicit IDataSession members expose these properties as the methods that UndoManager
        /// and Recorder call.
        /// </summary>
        Boolean IDataSession.CanUndo() =>
            CanUndo;

        Boolean IDataSession.CanRedo() =>
            CanRedo;

        Boolean IDataSession.IsMerged() =>
            IsMerged;

        Boolean IDataSession.IsPostAction() =>
            IsPostAction;

        Boolean IDataSession.IsPreAction() =>
            IsPreAction;

        String IDataSession.Description() =>
            Description;
    }
}
