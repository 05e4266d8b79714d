/*
 * Event data that carries the ItemRegistry the event is about.
 */
using System;

namespace App.TreeNodes;


public class NavigationHostEventArgs : EventArgs {
    private ItemRegistry node;

    public ItemRegistry Node() {
        return this.node;
    }

    public NavigationHostEventArgs(ItemRegistry node) : base() {
        this.node = node;
    }
}
