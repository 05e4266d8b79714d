using App.Contracts;

namespace App.Bases
{
    /// <summary>
    /// The step itself: Execute redoes the change and Undo takes it back. A step marked dirty no
    /// longer holds what it refers to.
    /// </summary>
    public abstract partial class PatchStepBase
    {
        internal bool dirty;

        public abstract void Execute(Marker marker, ElementMode mode);

        public abstract void Undo(Marker marker, ElementMode mode);

        public bool IsDirty()
        {
            return this.dirty;
        }

        public void Validate()
        {
            this.dirty = false;
        }
    }
}
