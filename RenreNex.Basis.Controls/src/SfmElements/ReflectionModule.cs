/*
 * Describes the reflection node type with a fixed identifier, a display name, a shared
 * three-factory component array and a private constructor that leaves the static field as the only
 * instance.
 */
namespace SfmElements;


using App.Layout;
using Captions;
using Model;

public class ReflectionModule : NodeDescriptor
{
    private static ReflectionModule instance = new ReflectionModule();

    /// <summary>
    /// Components returns this same array to every caller.
    /// </summary>
    private static IDescribable[] components = new IDescribable[]
    {
        ShuntLayerFactory.Instance9,
        ImageItemFactory.Instance,
        DescribedItemFactory.Instance
    };

    private ReflectionModule()
    {
    }

    public override string ModuleId()
    {
        return "RenreNex.SFM.Reflection";
    }

    public override string DisplayName()
    {
        return "SFM Reference";
    }

    public override IDescribable[] Components()
    {
        return components;
    }
}
