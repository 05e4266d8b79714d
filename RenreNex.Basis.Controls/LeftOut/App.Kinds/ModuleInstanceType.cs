namespace App.Kinds;

/// <summary>
/// It represents the type of a module instance.
/// </summary>
public partial class ModuleInstanceType : global::a.NodeType
{
    /// <summary>
    /// The private constructor means only the static constructor creates an instance.
    /// </summary>
    private ModuleInstanceType()
    {
    }

    /// <summary>
    /// Return an internal name of this type of elements.
    /// </summary>
    public override string GetFullName()
    {
        return "RenreNex.Modules.ModuleInstance";
    }

    /// <summary>
    /// Return a displayed type name of this type of elements.
    /// </summary>
    public override string GetShortName()
    {
        return "Module Instance";
    }

    /// <summary>
    /// Return the behavior types of this kind of elements.
    /// </summary>
    public override global::a.BehaviorType[] GetItemTypes()
    {
        // The same shared array is returned on every call, so a caller that edits it changes the
        // result for everyone.
        return s_itemTypes;
    }

    static ModuleInstanceType()
    {
        s_instance = new global::App.Kinds.ModuleInstanceType();
        // Order of behaviours: the module instance first, then the ports, then the children.
        s_itemTypes = new global::a.BehaviorType[]
        {
            global::StockFlow.Labels.ModuleBehaviors.Instance,
            global::Switching.PortBehaviors.Ports,
            global::Switching.ContainerBehaviors.Children
        };
    }
}
