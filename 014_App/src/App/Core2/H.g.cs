namespace App.Core2;
/// <summary>Represents a registry of keyed items.</summary>
public partial class ItemRegistry
{
    protected partial class RegistryKey : App.Controls.Contexts2.RegistryKeyBase
    {
        public RegistryKey(ItemRegistry registry, int index, App.Controls.Events2.KeyType key, string name, bool flag)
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
        internal void SetKey(App.Controls.Events2.KeyType key, string name)
        {
            this.key = key;
            this.name = name;
        }
        public override string ToString()
        {
            return this.name;
        }
        public override bool Equals(object obj)
        {
            ItemRegistry.RegistryKey other = obj as ItemRegistry.RegistryKey;
            if (other != null)
            {
                if (this.key != (App.Controls.Events2.KeyType)null)
                {
                    return this.key.Matches(other.key);
                }
                return other.key == (App.Controls.Events2.KeyType)null;
            }
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            if (this.key != (App.Controls.Events2.KeyType)null)
            {
                return this.key.GetHashCode();
            }
            return 0;
        }
    }
    protected partial class RegistryEntry : global::Adapters.ControlElement
    {
        [System.Runtime.CompilerServices.SpecialName]
        public ItemRegistry.RegistryNode ActiveNode()
        {
            return this.activeNode;
        }
        protected override void OnKeyChanged(App.Controls.Events2.KeyType oldKey, App.Controls.Events2.KeyType newKey)
        {
            this.activeNode.SetKey(newKey, newKey.ToString());
            base.OnKeyChanged(oldKey, newKey);
        }
    }
}
