/*
 * Lets a subclass apply its state to an ItemRegistry through an internal entry point.
 */
namespace App.TreeNodes;

public abstract class NodeState {
    protected virtual void Apply(ItemRegistry registry) { }


    /// <summary>
    /// Only code in this assembly can call this; it forwards to the overridable Apply, which does
    /// nothing unless a subclass overrides it.
    /// </summary>
    internal void ApplyTo(ItemRegistry registry) {
        this.Apply(registry);
    }
}
