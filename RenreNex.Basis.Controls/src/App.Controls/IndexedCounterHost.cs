namespace App.Controls;
/// <summary>Represents a node whose item entry is a default panel.</summary>
public class IndexedCounterHost : VariableNode
{
    public IndexedCounterHost(App.Events.ModelElement parent, global::Core.IStorageProvider item) : base(parent, item)
    {
        this.SetEnabled(true);
    }
    protected override App.TreeNodes.TreeItem CreateEntry()
    {
        return new DefaultPanel(this);
    }
}
