/*
 * A named marker whose ToString returns its name, with VariableDomain as one shared instance.
 */
namespace App.TreeNodes;

public class DomainName
{
    public DomainName(string name)
    {
        this.name = name;
    }

    public override string ToString()
    {
        return name;
    }

    private string name;

    public static readonly DomainName VariableDomain = new DomainName("VariableDomain");
}
