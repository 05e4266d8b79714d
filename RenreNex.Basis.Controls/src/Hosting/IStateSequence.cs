using System.Collections;

namespace Hosting
{
    /// <summary>
    /// A sequence of font states (INotifyState) owned by a container.
    /// </summary>
    public interface IStateSequence : IEnumerable
    {
    }
}
