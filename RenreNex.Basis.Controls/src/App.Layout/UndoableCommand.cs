using Factories;

namespace App.Layout
{
    /// <summary>
    /// A change record whose undo, redo, merge and no-op test are made of hooks. A command
    /// overrides the pair of hooks it works with, the first of each pair restoring the value from
    /// before the change and the second the value after it (Apply and Revert, Attach and Detach,
    /// NotifyStart and NotifyEnd, Begin and End, B and b, RevertRecreation and ApplyRecreation),
    /// and the test and merge hooks that go with them; the hooks it leaves alone do nothing.
    /// </summary>
    public abstract class UndoableCommand : ChangeRecord
    {
        public override void Undo()
        {
            Apply();
            Attach();
            NotifyStart();
            Begin();
            B();
            RevertRecreation();
        }

        public override void Redo()
        {
            Revert();
            Detach();
            NotifyEnd();
            End();
            b();
            ApplyRecreation();
            Execute();
        }

        public override bool CanMerge(ChangeRecord record)
        {
            return CanMergeWith(record) || IsMergeableWith(record) || IsSameAs(record) || IsEquivalentTo(record) || A(record);
        }

        public override void Merge(ChangeRecord record)
        {
            MergeWith(record);
            MergeFrom(record);
            CopyFrom(record);
            B(record);
        }

        public override bool IsEmpty()
        {
            return IsNoOp() || IsRedundant() || HasSameValue() || IsSettled || IsComplete() || C;
        }

        public override bool Matches(ChangeRecord record)
        {
            return MatchesEditor(record);
        }

        public override void CompleteWith(ChangeRecord record)
        {
            MarkCompleted(record);
        }

        public override bool IsFinished
        {
            get { return IsCompleted; }
        }

        public virtual void Revert()
        {
        }

        public virtual void Apply()
        {
        }

        public virtual void Attach()
        {
        }

        public virtual void Detach()
        {
        }

        public virtual void NotifyStart()
        {
        }

        public virtual void NotifyEnd()
        {
        }

        public virtual void Begin()
        {
        }

        public virtual void End()
        {
        }

        public virtual void B()
        {
        }

        public virtual void b()
        {
        }

        public virtual void RevertRecreation()
        {
        }

        public virtual void ApplyRecreation()
        {
        }

        public virtual void Execute()
        {
        }

        public virtual bool CanMergeWith(ChangeRecord record)
        {
            return false;
        }

        public virtual bool IsMergeableWith(ChangeRecord record)
        {
            return false;
        }

        public virtual bool IsSameAs(ChangeRecord record)
        {
            return false;
        }

        public virtual bool IsEquivalentTo(ChangeRecord record)
        {
            return false;
        }

        public virtual bool A(ChangeRecord record)
        {
            return false;
        }

        public virtual void MergeWith(ChangeRecord record)
        {
        }

        public virtual void MergeFrom(ChangeRecord record)
        {
        }

        public virtual void CopyFrom(ChangeRecord record)
        {
        }

        public virtual void B(ChangeRecord record)
        {
        }

        public virtual bool IsNoOp()
        {
            return false;
        }

        public virtual bool IsRedundant()
        {
            return false;
        }

        public virtual bool HasSameValue()
        {
            return false;
        }

        public virtual bool IsSettled
        {
            get { return false; }
        }

        public virtual bool IsComplete()
        {
            return false;
        }

        public virtual bool C
        {
            get { return false; }
        }

        public virtual bool MatchesEditor(ChangeRecord record)
        {
            return false;
        }

        public virtual void MarkCompleted(ChangeRecord record)
        {
        }

        public virtual bool IsCompleted
        {
            get { return true; }
        }
    }
}
