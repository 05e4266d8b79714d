/*
 * Declares Core's record-list contracts: handler delegates for nested, added, value, removed,
 * state and item changes, and three lookup interfaces. IRecordList pairs Exists with GetItem, so a
 * caller can test a VersionedName before fetching its IStorageProvider.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Text;

namespace Core
{
    public delegate void NestedChangedHandler(object sender, global::EditActions.ToggleItem e);

    public delegate void ItemAddedHandler(object sender, NodeEventArgs e);

    public delegate void ValueChangedHandler(object sender, global::Wrappers.SwitchOption e);

    public delegate void RecordRemovedHandler(object sender, CollectionEventArgs e);

    public delegate void StateChangedHandler(object sender, global::Nodes.OwnedItemsEventArgs e);

    [global::System.Reflection.DefaultMember("Item")]
    public interface IRecordList : global::System.Collections.ICollection, global::System.Collections.IEnumerable
    {
        bool Exists(VersionedName name);

        IStorageProvider GetItem(VersionedName name);
    }

    public interface IRecordSource
    {
        IStorageProvider Fetch();
    }

    public interface IValueHolder
    {
        global::Wrappers.IBindingSource Value();
    }

    public delegate void ItemChangedHandler(object sender, global::Nodes.IndexedItem e);
}
