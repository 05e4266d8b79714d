/*
 * Gives patch steps a default behaviour: they never combine, are inactive, not compound and not
 * empty, and weigh 1. Each explicit IPatchStep member forwards to the matching virtual or class
 * member, so a derived override also takes effect when the step is used through the interface.
 * Invalidate and Dispose both end in SetDirty(true), which marks the step dirty.
 */
using System;
using App.Contracts;
using Microsoft.FSharp.Core;

namespace App.Bases
{
    /// <summary>
    /// A base patch step that cannot be combined with other steps.
    /// </summary>
    [Serializable]
    [AbstractClass]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public abstract partial class PatchStepBase : IPatchStep
    {
        public virtual bool CanCombine(IPatchStep e)
        {
            return false;
        }

        /// <summary>
        /// Always throws InvalidOperationException, in line with CanCombine returning false. A
        /// derived class that lets CanCombine return true must also override this method.
        /// </summary>
        public virtual IPatchStep Combine(IPatchStep e)
        {
            throw new InvalidOperationException();
        }

        public virtual bool IsActive
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsCompound
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsEmpty
        {
            get
            {
                return false;
            }
        }

        public virtual int Weight
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Only a true argument changes state. Passing false leaves dirty as it was, so nothing in
        /// this class clears the flag.
        /// </summary>
        public virtual void SetDirty(bool e)
        {
            if (e)
            {
                this.dirty = true;
            }
        }

        public void Invalidate()
        {
            this.SetDirty(true);
        }

        /// <summary>
        /// Calls the class's own Execute and Undo, so the undo path goes through the same member a
        /// derived class supplies.
        /// </summary>
        void IPatchStep.Execute(Marker e, ElementMode i)
        {
            this.Execute(e, i);
        }

        void IPatchStep.Undo(Marker e, ElementMode i)
        {
            this.Undo(e, i);
        }

        bool IPatchStep.CanCombine(IPatchStep e)
        {
            return this.CanCombine(e);
        }

        IPatchStep IPatchStep.Combine(IPatchStep e)
        {
            return this.Combine(e);
        }

        bool IPatchStep.IsActive
        {
            get
            {
                return this.IsActive;
            }
        }

        bool IPatchStep.IsCompound
        {
            get
            {
                return this.IsCompound;
            }
        }

        bool IPatchStep.IsEmpty
        {
            get
            {
                return this.IsEmpty;
            }
        }

        int IPatchStep.Weight
        {
            get
            {
                return this.Weight;
            }
        }

        void IDisposable.Dispose()
        {
            this.SetDirty(true);
        }
    }
}
