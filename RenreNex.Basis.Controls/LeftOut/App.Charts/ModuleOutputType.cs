namespace App.Charts;

/// <summary>
/// It represents the type of a module instance output.
/// </summary>
public partial class ModuleOutputType : global::a.NodeType
{
    /// <summary>
    /// The private constructor keeps the single instance made in the static constructor the only
    /// one.
    /// </summary>
    private ModuleOutputType()
    {
    }

    /// <summary>
    /// Return an internal name of this type of elements.
    /// </summary>
    public override string GetFullName()
    {
        return "RenreNex.Modules.ModuleInstanceOutput";
    }

    /// <summary>
    /// Return a displayed type name of this type of elements.
    /// </summary>
    public override string GetShortName()
    {
        return "Module Instance Output";
    }

    /// <summary>
    /// Return the behavior types of this kind of elements.
    /// </summary>
    public override global::a.BehaviorType[] GetItemTypes()
    {
        // Returns the shared array itself, so changes made through it affect every later caller.
        return s_itemTypes;
    }

    static ModuleOutputType()
    {
        s_instance = new global::App.Charts.ModuleOutputType();
        // The same layout as the module instance, but with the output behaviour in first place.
        s_itemTypes = new global::a.BehaviorType[]
        {
            global::StockFlow.Labels.ModuleOutputBehaviors.Output,
            global::Switching.PortBehaviors.Ports,
            global::Switching.ContainerBehaviors.Children
        };
    }
}
