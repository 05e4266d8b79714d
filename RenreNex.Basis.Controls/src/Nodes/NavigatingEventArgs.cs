/*
 * Event data for a rename in MoveItem: the registry through the base class, plus the old name as
 * Node and the new name as To.
 */
namespace Nodes;

public class NavigatingEventArgs : global::App.TreeNodes.NavigationHostEventArgs {
    private global::Core.VersionedName node;
    private global::Core.VersionedName to;

    public global::Core.VersionedName Node() {
        return this.node;
    }


    public global::Core.VersionedName To() {
        return this.to;
    }

    public NavigatingEventArgs(global::App.TreeNodes.ItemRegistry registry, global::Core.VersionedName node, global::Core.VersionedName to) : base(registry) {
        this.node = node;
        this.to = to;
    }
}
