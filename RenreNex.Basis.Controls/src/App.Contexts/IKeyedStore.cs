using System.Collections;

namespace App.Contexts
{
    /// <summary>
    /// Indexed by node link.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public interface IKeyedStore : App.Events.IEntryCollection, ICollection, IEnumerable
    {
        /// <summary>
        /// FindElement only looks up; GetOrCreateLink adds a missing element.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        App.Events.ModelElement FindElement(global::App.TreeNodes.CacheBase p0);

        App.Events.ModelElement GetOrCreateLink(global::App.TreeNodes.CacheBase p0);
    }
}
