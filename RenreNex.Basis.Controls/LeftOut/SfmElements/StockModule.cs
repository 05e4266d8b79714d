/*
 * Describes the stock node type to the module system through a single static Instance, with a
 * fixed identifier, a display name and a shared array of four component factories.
 */
namespace SfmElements;


using Abstractions;
using App.Layout;
using App.Panels;
using Captions;
using Flows;
using Model;

public class StockModule : NodeDescriptor
{
    private static StockModule instance = new StockModule();

    /// <summary>
    /// Shared by every caller, since Components returns this same array, so a change to one of its
    /// entries affects all users.
    /// </summary>
    private static IDescribable[] components = new IDescribable[]
    {
        ManagedLayerFactory.Instance14,
        ReturnBranchFactory.Instance10,
        DescribedItemFactory.Instance,
        StockFactory.Instance
    };

    public StockModule()
    {
    }

    public static StockModule Instance
    {
        get
        {
            return instance;
        }
    }

    public override string ModuleId()
    {
        return "RenreNex.SFM.Stock";
    }

    public override string DisplayName()
    {
        return "SFM Stock";
    }

    public override IDescribable[] Components()
    {
        return components;
    }

    /// <summary>
    /// The three lookup methods ignore their argument: the first two return null, and the kind
    /// lookup returns Scale.Default.
    /// </summary>
    public StockPanel FindStockItem(Scale scale)
    {
        return null;
    }

    public string FindStockLabel(Scale scale)
    {
        return null;
    }

    public Scale FindStockKind(StockPanel panel)
    {
        return Scale.Default;
    }
}
