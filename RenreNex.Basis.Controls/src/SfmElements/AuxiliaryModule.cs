/*
 * Describes the auxiliary node type with a fixed identifier, a display name and a shared array of
 * three component factories. The private constructor limits creation to the static field.
 */
namespace SfmElements;


using App.Layout;
using Captions;
using Model;

public class AuxiliaryModule : NodeDescriptor
{
    private static AuxiliaryModule instance = new AuxiliaryModule();

    /// <summary>
    /// Components returns this same array to every caller.
    /// </summary>
    private static IDescribable[] components = new IDescribable[]
    {
        PrimaryFlowFactory.Instance11,
        ImageItemFactory.Instance,
        DescribedItemFactory.Instance
    };

    private AuxiliaryModule()
    {
    }

    public override string ModuleId()
    {
        return "RenreNex.SFM.Auxiliary";
    }

    public override string DisplayName()
    {
        return "SFM Auxiliary";
    }

    public override IDescribable[] Components()
    {
        return components;
    }
}
