namespace App.Kinds;

/// <summary>
/// It represents a singleton type of the "named node".
/// </summary>
public partial class NamedNodeSpec : global::a.NodeType
{
    /// <summary>
    /// The constructor is public, so instances other than the one returned by GetInstance can be
    /// made.
    /// </summary>
    public NamedNodeSpec()
    {
    }

    #region Base Type Members

    /// <summary>
    /// Return the behavior types of this kind of elements.
    /// </summary>
    public override global::a.BehaviorType[] GetItemTypes()
    {
        // A new array is built on every call, so callers may change it without affecting later
        // calls.
        return new global::a.BehaviorType[]
        {
            global::App.Containers.ShapeBehaviors.Node,
            global::Switching.TextBehaviors.Label
        };
    }

    /// <summary>
    /// Return a displayed type name of this type of elements.
    /// </summary>
    public override string GetShortName()
    {
        return "TestNamedNode";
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
        // This name must be unique across all node types in the application; the short name is
        // only shown.
        return "Test.TestNamedNode";
    }

    #endregion // Base Type Members

    #region Declaration Section

    /// <summary>
    /// The single instance of the type.
    /// </summary>
    public static NamedNodeSpec GetInstance()
    {
        return s_instance;
    }

    static NamedNodeSpec()
    {
        // The static constructor runs once, before the first access, so GetInstance never returns
        // null.
        s_instance = new global::App.Kinds.NamedNodeSpec();
    }

    #endregion // Declaration Section
}
