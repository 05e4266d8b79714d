/*
 * Emits CodeDom for a unit whose value comes from a NormalGenerator. Each public helper builds a
 * fresh NormalGeneratorSource from the unit, mean and deviation, then passes it to the shared
 * IndexedFieldGenerator routines. Those routines produce the field declaration, the initial
 * assignment, the per-phase assignment and the value references. Pre-initialization and correction
 * call IndexedFieldGenerator without building a source. The source fixes the declared type and the
 * constructor call, and scales the generator's Next() by the deviation and the mean.
 */
using System.CodeDom;

using RenreNex.Lang.Simulations.Generators;

namespace CacheHoldingMetrics {
public class NormalGeneratorCodeBuilder : global::Model.CodeGenBase {
/// <summary>
/// The primary, secondary and tertiary value expressions all use the same kind of source; they
/// differ only in which IndexedFieldGenerator getter is called.
/// </summary>
public static CodeExpression CreateGeneratorExpression(
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.DataUnit unit,
global::CodeDomAdapters.Expression mean,
global::CodeDomAdapters.Expression deviation) {
return global::App.Generators.IndexedFieldGenerator.GetPrimaryValueExpression(types, unit, new NormalGeneratorSource(unit, mean, deviation));
}

public static CodeExpression CreateStartExpression(
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.DataUnit unit,
global::CodeDomAdapters.Expression mean,
global::CodeDomAdapters.Expression deviation) {
return global::App.Generators.IndexedFieldGenerator.GetSecondaryValueExpression(types, unit, new NormalGeneratorSource(unit, mean, deviation));
}

public static CodeExpression CreateStopExpression(
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.DataUnit unit,
global::CodeDomAdapters.Expression mean,
global::CodeDomAdapters.Expression deviation) {
return global::App.Generators.IndexedFieldGenerator.GetTertiaryValueExpression(types, unit, new NormalGeneratorSource(unit, mean, deviation));
}

/// <summary>
/// The default expression and the indexed expression refer to the unit's field directly, and no
/// source is built.
/// </summary>
public static CodeExpression CreateDefaultExpression(
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.DataUnit unit) {
return global::App.Generators.IndexedFieldGenerator.GetIndexlessFieldReference(types, unit);
}

public static CodeExpression CreateExpressionWithArguments(
global::ModelGraph.SimulationCodeTypes types,
CodeExpression[] indices,
global::ModelGraph.DataUnit unit) {
return global::App.Generators.IndexedFieldGenerator.GetIndexedFieldReference(types, indices, unit);
}

public static void AddGeneratorMembers(
System.CodeDom.CodeTypeMemberCollection members,
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.CodeGenOptions options,
global::ModelGraph.DataUnit unit,
global::CodeDomAdapters.Expression mean,
global::CodeDomAdapters.Expression deviation) {
global::App.Generators.IndexedFieldGenerator.AddGeneratedField(members, types, options, unit, new NormalGeneratorSource(unit, mean, deviation));
}

public static void AppendGeneratorInitialization(
System.CodeDom.CodeStatementCollection statements,
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.CodeGenOptions options,
global::ModelGraph.DataUnit unit,
global::CodeDomAdapters.Expression mean,
global::CodeDomAdapters.Expression deviation) {
global::App.Generators.IndexedFieldGenerator.AddFieldAssignment(statements, types, options, unit, new NormalGeneratorSource(unit, mean, deviation));
}

/// <summary>
/// The phase is passed on to AddFieldAssignmentAtZero together with a fresh source.
/// </summary>
public static void AppendGeneratorIteration(
System.CodeDom.CodeStatementCollection statements,
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.CodeGenOptions options,
int phase,
global::ModelGraph.DataUnit unit,
global::CodeDomAdapters.Expression mean,
global::CodeDomAdapters.Expression deviation) {
global::App.Generators.IndexedFieldGenerator.AddFieldAssignmentAtZero(statements, types, options, phase, unit, new NormalGeneratorSource(unit, mean, deviation));
}

/// <summary>
/// Pre-initialization passes no source; the mean and deviation are not used here, and the statement
/// comes from AddUnsupportedStatement.
/// </summary>
public static void AppendGeneratorPreInitialization(
System.CodeDom.CodeStatementCollection statements,
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.CodeGenOptions options,
global::ModelGraph.DataUnit unit,
global::CodeDomAdapters.Expression mean,
global::CodeDomAdapters.Expression deviation) {
global::App.Generators.IndexedFieldGenerator.AddUnsupportedStatement(statements, types, options, unit);
}

public static void AppendGeneratorCorrection(
System.CodeDom.CodeStatementCollection statements,
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.CodeGenOptions options,
global::ModelGraph.DataUnit unit,
global::CodeDomAdapters.Expression mean,
global::CodeDomAdapters.Expression deviation) {
global::App.Generators.IndexedFieldGenerator.AddFieldUpdate(statements, types, options, unit);
}

/// <summary>
/// Holds the unit, mean and deviation, and gives IndexedFieldGenerator the type, the initial value
/// and the per-step value of the generated field.
/// </summary>
public class NormalGeneratorSource : global::App.Generators.IndexedFieldGenerator.IndexedFieldSource {
private readonly global::ModelGraph.DataUnit unit;
private readonly global::CodeDomAdapters.Expression mean;
private readonly global::CodeDomAdapters.Expression deviation;

public NormalGeneratorSource(
global::ModelGraph.DataUnit unit,
global::CodeDomAdapters.Expression mean,
global::CodeDomAdapters.Expression deviation) {
this.unit = unit;
this.mean = mean;
this.deviation = deviation;
}

public override CodeTypeReference GetDeclaredType () {
return new CodeTypeReference(typeof(NormalGenerator));
}

/// <summary>
/// Emits new NormalGenerator(run0), so the method where this is placed needs a run0 argument.
/// </summary>
public override CodeExpression GetInitialValue() {
CodeExpression run = new CodeArgumentReferenceExpression("run0");
return new CodeObjectCreateExpression(typeof(NormalGenerator), run);
}

/// <summary>
/// Builds the sampled value from gen{unit id}.Next(). If the mean has no index at 0, the value is
/// deviation * Next() + mean. Otherwise, if the deviation has no index at 1, it is deviation *
/// Next(). If neither applies, it is Next() alone. For example, with mean 5, deviation 2 and Next()
/// returning 0.5, the value is 2 * 0.5 + 5 = 6.
/// </summary>
public override CodeExpression BuildValue (global::ModelGraph.SimulationCodeTypes types) {
global::ModelGraph.IExpressionNode node = unit.GetContext().GetLayer();
CodeExpression[] parameters = (node != null) ? node.Parameters() : null;
CodeExpression generator = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "gen" + unit.GetId().ToString());
// For a layered unit the generator field is indexed with the layer's parameters, and the mean and
// deviation are built with the same parameters.
if (node != null) {
generator = node.RenderWithArgs(types, parameters, generator);
}
CodeExpression next = new CodeMethodInvokeExpression(generator, "Next");
if (!mean.HasIndexAt(0)) {
global::CacheMetricExpressions.IRoundOperator meanOperator = (node != null) ? (global::CacheMetricExpressions.IRoundOperator) mean.CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.IRoundOperator) mean.CreateExpression(types);
// Mean and deviation are both cast to IRoundOperator and rendered with Render5, so both
// expressions have to support that cast.
CodeExpression meanValue = meanOperator.Render5(types);
return new CodeBinaryOperatorExpression(
new CodeBinaryOperatorExpression(
(node != null) ? ((global::CacheMetricExpressions.IRoundOperator) deviation.CreateIndexedExpression(types, parameters)).Render5(types) : ((global::CacheMetricExpressions.IRoundOperator) deviation.CreateExpression(types)).Render5(types),
CodeBinaryOperatorType.Multiply,
next),
CodeBinaryOperatorType.Add,
meanValue);
} else {
if (!deviation.HasIndexAt(1)) {
return new CodeBinaryOperatorExpression(
(node != null) ? ((global::CacheMetricExpressions.IRoundOperator) deviation.CreateIndexedExpression(types, parameters)).Render5(types) : ((global::CacheMetricExpressions.IRoundOperator) deviation.CreateExpression(types)).Render5(types),
CodeBinaryOperatorType.Multiply,
next);
} else {
return next;
}
}
}
}
}
}
