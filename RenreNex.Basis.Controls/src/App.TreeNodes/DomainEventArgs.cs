/*
 * Event data that carries one VariableBase, returned unchanged by Domain().
 */
namespace App.TreeNodes;

public class DomainEventArgs : global::System.EventArgs
{
    private global::Nodes.VariableBase domain;

    public global::Nodes.VariableBase Domain()
    {
        return domain;
    }

    public DomainEventArgs(global::Nodes.VariableBase domain)
    {
        this.domain = domain;
    }
}
