/*
 * Describes the flow node type through a single static Instance, with a fixed identifier, a
 * display name and a shared two-entry component array.
 */
namespace SfmElements;


using Captions;
using Flows;
using Model;

public class FlowModule : NodeDescriptor
{
    private static FlowModule instance = new FlowModule();

    /// <summary>
    /// Shared by all callers, since Components hands out this same array on every call.
    /// </summary>
    private static IDescribable[] components = new IDescribable[]
    {
        BasicLayerFactory.Instance,
        FlowModelFactory.Instance
    };

    private FlowModule()
    {
    }

    public static FlowModule Instance
    {
        get
        {
            return instance;
        }
    }

    public override string ModuleId()
    {
        return "RenreNex.SFM.Flow";
    }

    public override string DisplayName()
    {
        return "SFM Flow";
    }

    public override IDescribable[] Components()
    {
        return components;
    }
}
