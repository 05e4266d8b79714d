/*
 * Event data carrying a single tree node, set once at construction.
 */
using System;

namespace App.TreeNodes;

public class ItemEventArgs : EventArgs {
    private TreeNode data;

    public TreeNode Data() {
        return this.data;
    }

    public ItemEventArgs(TreeNode data) {
        this.data = data;
    }
}
