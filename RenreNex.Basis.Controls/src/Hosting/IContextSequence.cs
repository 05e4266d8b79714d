using System.Collections;

namespace Hosting
{
    /// <summary>
    /// A sequence of image contexts (INotifyContext) along a route.
    /// </summary>
    public interface IContextSequence : IEnumerable
    {
    }
}
