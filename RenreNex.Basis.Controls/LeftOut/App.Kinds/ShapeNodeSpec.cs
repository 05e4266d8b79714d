namespace App.Kinds;

/// <summary>
/// It represents a singleton type of the "shape node".
/// </summary>
public partial class ShapeNodeSpec : global::a.NodeType
{
    /// <summary>
    /// The constructor is public, so instances beyond the shared one are possible.
    /// </summary>
    public ShapeNodeSpec()
    {
    }

    #region Base Type Members

    /// <summary>
    /// Return the behavior types of this kind of elements.
    /// </summary>
    public override global::a.BehaviorType[] GetItemTypes()
    {
        // A new array is returned each call, listing only the node behaviour and no label.
        return new global::a.BehaviorType[]
        {
            global::App.Containers.ShapeBehaviors.Node
        };
    }

    /// <summary>
    /// Return a displayed type name of this type of elements.
    /// </summary>
    public override string GetShortName()
    {
        return "TestShapeNode";
    }

    /// <summary>
    /// Return an internal name of this type of elements.
    /// </summary>
    /// 
    /// <remarks>
    /// Fully-qualified type names must be unique in the application.
    /// </remarks>
    public override string GetFullName()
    {
        // This name must be unique among all node types in the application.
        return "Test.TestShapeNode";
    }

    #endregion // Base Type Members

    #region Declaration Section

    /// <summary>
    /// The single instance of the type.
    /// </summary>
    public static ShapeNodeSpec GetInstance()
    {
        return s_instance;
    }

    static ShapeNodeSpec()
    {
        // Created once in the static constructor, before any GetInstance call can observe the
        // field.
        s_instance = new global::App.Kinds.ShapeNodeSpec();
    }

    #endregion // Declaration Section
}
