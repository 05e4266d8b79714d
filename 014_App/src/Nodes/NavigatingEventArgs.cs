namespace Nodes;

/// <summary>
/// Navigation event data; Node is the source key and To is the destination key.
/// </summary>
public class NavigatingEventArgs : global::App.Core2.NavigationHostEventArgs {
    private global::Core.ItemKey node;
    private global::Core.ItemKey to;

    public global::Core.ItemKey Node() {
        return this.node;
    }


    public global::Core.ItemKey To() {
        return this.to;
    }

    /// <summary>
    /// The registry goes to the base args, while the keys stay here.
    /// </summary>
    public NavigatingEventArgs(global::App.Core2.ItemRegistry registry, global::Core.ItemKey node, global::Core.ItemKey to) : base(registry) {
        this.node = node;
        this.to = to;
    }
}
