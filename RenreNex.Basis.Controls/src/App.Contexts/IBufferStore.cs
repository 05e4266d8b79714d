/*
 * A notifying collection of notify sources that attaches or detaches one source, or a whole
 * collection of them at once.
 */
using System.Collections;

namespace App.Contexts
{
    public interface IBufferStore : Hosting.INotifyCollection, ICollection, IEnumerable
    {
        void Attach(Hosting.INotifySource p0);

        void AttachAll(System.Collections.ICollection p0);

        void Detach(Hosting.INotifySource p0);

        void DetachAll(System.Collections.ICollection p0);
    }
}
