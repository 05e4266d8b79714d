using App.Controls.Base;
using App.Events;

namespace Adapters
{
    /// <summary>
    /// Creates the reference handles that a reference list holds; its root is a fresh handle.
    /// </summary>
    public class HandleFactory : IRecordRoot
    {
        public virtual IHandleSource CreateHandle()
        {
            return new ReferenceBase();
        }

        IHandleSource IRecordRoot.Root()
        {
            return CreateHandle();
        }
    }
}
