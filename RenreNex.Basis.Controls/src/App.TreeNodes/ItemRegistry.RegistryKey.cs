/*
 * Holds a keyed registry entry: its registry, position index, versioned key, display name and
 * flag. Equality and hashing look only at the key, so two entries at different indexes with equal
 * keys are equal. RegistryEntry keeps an active key node and renames it from the new key whenever
 * its own key changes, before the base handling runs.
 */
namespace App.TreeNodes;
/// <summary>Represents a registry of keyed items.</summary>
public partial class ItemRegistry
{
    protected partial class RegistryKey
    {
        private ItemRegistry registry;
        private int index;
        private global::Core.VersionedName key;
        private string name;
        private bool flag;

        public RegistryKey(ItemRegistry registry, int index, global::Core.VersionedName key, string name, bool flag)
        {
            this.registry = registry;
            this.index = index;
            this.key = key;
            this.name = name;
            this.flag = flag;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public ItemRegistry GetRegistry()
        {
            return this.registry;
        }
        public global::Core.VersionedName GetKey()
        {
            return this.key;
        }
        public int Index()
        {
            return this.index;
        }
        public bool IsFlagged()
        {
            return this.flag;
        }
        /// <summary>
        /// Moves the entry and resets its flag, keeping its key and name.
        /// </summary>
        internal void Place(int index, bool flag)
        {
            this.index = index;
            this.flag = flag;
        }
        /// <summary>
        /// Takes the other node's key, name and flag; the registry and the position stay this
        /// node's own.
        /// </summary>
        internal void CopyFrom(ItemRegistry.RegistryKey other)
        {
            this.key = other.key;
            this.name = other.name;
            this.flag = other.flag;
        }
        /// <summary>
        /// Changes key and name together so that ToString, which returns the name, stays paired
        /// with the key.
        /// </summary>
        internal void SetKey(global::Core.VersionedName key, string name)
        {
            this.key = key;
            this.name = name;
        }
        public override string ToString()
        {
            return this.name;
        }
        /// <summary>
        /// Example: two keys that both hold a null key are equal. An object that is not a
        /// RegistryKey falls back to object reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            ItemRegistry.RegistryKey other = obj as ItemRegistry.RegistryKey;
            if (other != null)
            {
                if (this.key != null)
                {
                    return this.key.Equals(other.key);
                }
                return other.key == null;
            }
            return base.Equals(obj);
        }
        /// <summary>
        /// A null key hashes to 0, consistent with Equals treating all null keys as equal.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.key != null)
            {
                return this.key.GetHashCode();
            }
            return 0;
        }
    }
    protected partial class RegistryEntry : global::Adapters.ControlElement
    {
        private ItemRegistry.RegistryKey activeNode;

        [System.Runtime.CompilerServices.SpecialName]
        public ItemRegistry.RegistryKey ActiveNode()
        {
            return this.activeNode;
        }
        /// <summary>
        /// The active node takes the new key and its string form as name before base handling runs.
        /// </summary>
        protected override void OnKeyChanged(global::Core.VersionedName oldKey, global::Core.VersionedName newKey)
        {
            this.activeNode.SetKey(newKey, newKey.ToString());
            base.OnKeyChanged(oldKey, newKey);
        }
    }
}
