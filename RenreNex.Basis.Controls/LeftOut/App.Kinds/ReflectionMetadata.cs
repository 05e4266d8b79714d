/*
 * Describes one diagram element kind with a fixed identifier, display name and three features; the
 * single instance and the feature array are built once in the static constructor and shared by
 * every caller.
 */
namespace App.Kinds;

/// <summary>
/// Provides the metadata of the SFM reflection.
/// </summary>
public class ReflectionMetadata : global::a.T
{
    private static readonly ReflectionMetadata instance;

    private static readonly global::a.O[] features;

    /// <summary>
    /// Has no access modifier, so it is private and only the static constructor creates an
    /// instance.
    /// </summary>
    ReflectionMetadata()
    {
    }

    /// <inheritdoc/>
    public override string GetIdentifier() => "RenreNex.SFM.Reflection";

    /// <inheritdoc/>
    public override string GetDisplayName() => "SFM Reference";

    /// <inheritdoc/>
    public override global::a.O[] GetFeatures() => features;

    static ReflectionMetadata()
    {
        instance = new ReflectionMetadata();

        global::a.O firstFeature = StockFlow.Labels.T.ddv;
        global::a.O secondFeature = Switching.x.cfb;
        global::a.O thirdFeature = Switching.v.ceo;

        List<global::a.O> listOfTypes = new List<global::a.O>();

        listOfTypes.Add(firstFeature);
        listOfTypes.Add(secondFeature);
        listOfTypes.Add(thirdFeature);

        features = listOfTypes.ToArray();
    }
}
