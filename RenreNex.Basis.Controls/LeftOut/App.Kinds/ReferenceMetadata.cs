namespace App.Kinds;

/// <summary>
/// Provides the metadata of the SFM reference.
/// </summary>
public class ReferenceMetadata : global::a.T
{
    private static readonly ReferenceMetadata instance;

    private static readonly global::a.O[] features;

    ReferenceMetadata()
    {
    }

    /// <summary>
    /// Gets an instance of the class.
    /// </summary>
    public static ReferenceMetadata Instance => instance;

    /// <inheritdoc/>
    public override string GetIdentifier() => "RenreNex.SFM.Reference";

    /// <inheritdoc/>
    public override string GetDisplayName() => "SFM Reference Name";

    /// <inheritdoc/>
    public override global::a.O[] GetFeatures() => features;

    static ReferenceMetadata()
    {
        // The instance is created before features is filled, so the constructor must not read
        // features.
        instance = new ReferenceMetadata();

        // The order of the features array follows the order these are added.
        global::a.O firstFeature = App.Containers.E.cil;
        global::a.O secondFeature = StockFlow.Labels.S.ddu;

        List<global::a.O> listOfTypes = new List<global::a.O>();

        listOfTypes.Add(firstFeature);
        listOfTypes.Add(secondFeature);

        features = listOfTypes.ToArray();
    }
}
