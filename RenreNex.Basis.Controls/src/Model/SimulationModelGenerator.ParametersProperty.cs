namespace Model;

using System.CodeDom;
using ModelGraph;

/// <summary>
/// Represents a factory of C# simulation models.
/// </summary>
public partial class SimulationModelGenerator
{
    /// <summary>
    /// Creates a property that returns the parameters of a C# model.
    /// </summary>
    private static CodeTypeMember CreateParametersProperty()
    {
        // The property returns the "parameters" field, so the field name here must match the one
        // declared in CreateParameters.
        var field = new CodeFieldReferenceExpression(
            new CodeThisReferenceExpression(),
            "parameters");
        var prop = new CodeMemberProperty();
        prop.Type = new CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationParameterCollection));
        prop.Name = "Parameters";
        prop.Attributes = MemberAttributes.Public | MemberAttributes.Override;
        prop.GetStatements.Add(
            new CodeMethodReturnStatement(field));
        return prop;
    }

    /// <summary>
    /// Creates a field that stores the parameters.
    /// </summary>
    /// <param name="config">The code types.</param>
    /// <param name="parameters">The model's parameters.</param>
    private static CodeTypeMember CreateParameters(SimulationCodeTypes config, ParameterSet parameters)
    {
        var array = new CodeArrayCreateExpression();
        array.CreateType = new CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationParameter));
        // The array initializer keeps the order of the ParameterSet. An empty set produces an
        // empty array and a collection with no parameters.
        AddParameters(config, parameters, array.Initializers);
        var par = new CodeObjectCreateExpression();
        par.CreateType = new CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationParameterCollection));
        par.Parameters.Add(array);
        var member = new CodeMemberField();
        member.Type = new CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationParameterCollection));
        member.Name = "parameters";
        // The collection is built once, in the field initializer, when the model instance is
        // constructed. Every call to Simulate(run0) then reuses that same collection.
        member.InitExpression = par;
        return member;
    }
}
