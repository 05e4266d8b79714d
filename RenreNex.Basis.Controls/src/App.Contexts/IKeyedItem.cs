using Core;

namespace App.Contexts
{
    /// <summary>
    /// An item whose key can be set from outside, as undoing a key change does.
    /// </summary>
    public interface IKeyedItem
    {
        void SetKey(VersionedName key);
    }
}
