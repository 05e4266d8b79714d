namespace App.Kinds;

/// <summary>
/// It represents a singleton type of the "polygonal node".
/// </summary>
public partial class PolygonalNodeSpec : global::a.NodeType
{
    /// <summary>
    /// The constructor is public, so instances other than the shared one can be made.
    /// </summary>
    public PolygonalNodeSpec()
    {
    }

    #region Base Type Members

    /// <summary>
    /// Return the behavior types of this kind of elements.
    /// </summary>
    public override global::a.BehaviorType[] GetItemTypes()
    {
        // A new array is built on every call, and it holds only the polygon behaviour.
        return new global::a.BehaviorType[]
        {
            global::App.Containers.PolygonBehaviors.Polygon
        };
    }

    /// <summary>
    /// Return a displayed type name of this type of elements.
    /// </summary>
    public override string GetShortName()
    {
        return "TestPolygonalNode";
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
        // This name must stay unique across all node types, because it identifies the kind
        // internally.
        return "Test.TestPolygonalNode";
    }

    #endregion // Base Type Members

    #region Declaration Section

    /// <summary>
    /// The single instance of the type.
    /// </summary>
    public static PolygonalNodeSpec GetInstance()
    {
        return s_instance;
    }

    static PolygonalNodeSpec()
    {
        // Set once by the static constructor before first use, so GetInstance always returns this
        // object.
        s_instance = new global::App.Kinds.PolygonalNodeSpec();
    }

    #endregion // Declaration Section
}
