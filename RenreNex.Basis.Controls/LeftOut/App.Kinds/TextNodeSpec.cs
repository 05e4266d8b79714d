namespace App.Kinds;

/// <summary>
/// It represents a singleton type of the "text node".
/// </summary>
public partial class TextNodeSpec : global::a.NodeType
{
    /// <summary>
    /// The constructor is public, so extra instances can be created besides the shared one.
    /// </summary>
    public TextNodeSpec()
    {
    }

    #region Base Type Members

    /// <summary>
    /// Return the behavior types of this kind of elements.
    /// </summary>
    public override global::a.BehaviorType[] GetItemTypes()
    {
        // A new array is returned on each call; it lists the same behaviours as the named node.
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
        return "TestTextNode";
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
        // This name must be unique application-wide, even though the behaviours match
        // NamedNodeSpec.
        return "Test.TestTextNode";
    }

    #endregion // Base Type Members

    #region Declaration Section

    /// <summary>
    /// The single instance of the type.
    /// </summary>
    public static TextNodeSpec GetInstance()
    {
        return s_instance;
    }

    static TextNodeSpec()
    {
        s_instance = new global::App.Kinds.TextNodeSpec();
    }

    #endregion // Declaration Section
}
