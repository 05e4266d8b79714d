/*
 * Carries one PageNode to event handlers, either passed in directly or built from a TreeItem
 * through its CreateLayout result.
 */
namespace App.TreeNodes;

public class PageNodeEventArgs : global::System.EventArgs
{
    private PageNode node;

    public PageNode Node()
    {
        return this.node;
    }

    public PageNodeEventArgs(PageNode node)
    {
        this.node = node;
    }

    /// <summary>
    /// This overload stores the given node reference unchanged.
    /// </summary>
    public static PageNodeEventArgs ForNode(PageNode node)
    {
        return new PageNodeEventArgs(node);
    }

    /// <summary>
    /// Wraps whatever item.CreateLayout returns rather than an existing PageNode.
    /// </summary>
    public static PageNodeEventArgs ForNode(TreeItem item)
    {
        return new PageNodeEventArgs(item.CreateLayout());
    }
}
