/*
 * Emits CodeDom members and statements that give each guarded trigger a generated instance field
 * "inst{id}" and an input field "instInput{id}", then set them up, step them, correct them and
 * dispose them. When the trigger's context has no layer, each helper works on the plain fields.
 * When it has a layer, the helper asks the layer for a statement block (Declare or DeclareAll),
 * indexes the fields with that block's index expressions through RenderWithArgs, and appends the
 * block's statements. IsActive picks the path: active triggers get a fresh instance, "Initial"
 * input properties and PreInitialize, and nothing at iteration or correction. Inactive triggers
 * take their child's instance, call Initialize, and are iterated and corrected.
 * CreateArgumentExpression turns each guarded item into the value assigned to its input property.
 */
using System.CodeDom;

namespace CacheHoldingMetrics {
public class InstanceCodeBuilder : global::Model.CodeGenBase {
/// <summary>
/// Unindexed reference to this.inst{trigger id}, for example this.inst7 for id 7; the non-layered
/// paths use it directly, and the layered paths pass it to Declare and Assign as the base field.
/// </summary>
public static CodeExpression InstanceFieldReference(
global::ModelGraph.SimulationCodeTypes types, global::Model.Guarded guarded) {
return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "inst" + guarded.Trigger().GetId().ToString());
}

/// <summary>
/// Same field as InstanceFieldReference, indexed through the trigger layer's RenderWithArgs with
/// the caller's block indices; GetLayer() is called on without a null check, so only the layered
/// branches use it.
/// </summary>
public static CodeExpression InstanceCallExpression(
global::ModelGraph.SimulationCodeTypes types, global::Model.Guarded guarded, CodeExpression[] indices) {
CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "inst" + guarded.Trigger().GetId().ToString());
return guarded.Trigger().GetContext().GetLayer().RenderWithArgs(types, indices, field);
}

/// <summary>
/// Names the field after the trigger's init unit id rather than the trigger's own id, so the
/// generated code reads the instance field that belongs to that unit.
/// </summary>
public static CodeExpression ChildInstanceFieldReference(
global::ModelGraph.SimulationCodeTypes types, global::Model.Guarded guarded) {
return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "inst" + guarded.Trigger().GetInitUnit().GetId().ToString());
}

/// <summary>
/// Indexes the init unit's field through the init unit's own layer, using the indices handed in by
/// the caller's block.
/// </summary>
public static CodeExpression ChildInstanceCallExpression(
global::ModelGraph.SimulationCodeTypes types, global::Model.Guarded guarded, CodeExpression[] indices) {
CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "inst" + guarded.Trigger().GetInitUnit().GetId().ToString());
return guarded.Trigger().GetInitUnit().GetContext().GetLayer().RenderWithArgs(types, indices, field);
}

/// <summary>
/// Adds two fields per trigger, inst{id} and instInput{id}, typed from GetInstanceType and
/// GetInputType after mapping through types; for id 7 these are inst7 and instInput7.
/// </summary>
public static void AddInstanceFields(
System.CodeDom.CodeTypeMemberCollection members,
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.CodeGenOptions options,
global::Model.Guarded guarded) {
CodeTypeReference instanceType = types.MapDeclaringType(GetInstanceType(options, guarded));
CodeTypeReference inputType = types.MapDeclaringType(GetInputType(guarded));
// A layered trigger gets both types passed through the same layer's ResolveType, matching the
// layer whose Declare later fills these fields during initialization.
if (guarded.Trigger().GetContext().GetLayer() != null) {
instanceType = guarded.Trigger().GetContext().GetLayer().ResolveType(instanceType);
inputType = guarded.Trigger().GetContext().GetLayer().ResolveType(inputType);
}
CodeMemberField instanceField = new CodeMemberField();
CodeMemberField inputField = new CodeMemberField();
instanceField.Name = "inst" + guarded.Trigger().GetId().ToString();
instanceField.Type = instanceType;
inputField.Name = "instInput" + guarded.Trigger().GetId().ToString();
inputField.Type = inputType;
members.Add(instanceField);
members.Add(inputField);
}

/// <summary>
/// Inactive path: creates the input object, copies each argument into its property, sets the
/// instance from the child's instance field, then emits instance.Initialize(run0, parameters,
/// input); run0 and parameters are emitted as argument names, so the method being generated has to
/// declare them.
/// </summary>
public static void AppendInstanceInitialization(
System.CodeDom.CodeStatementCollection statements,
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.CodeGenOptions options,
global::Model.Guarded guarded) {
// Active triggers are handed to AppendPreInitialization in full, and none of the statements below
// are emitted for them.
if (guarded.IsActive()) {
AppendPreInitialization(statements, types, options, guarded);
} else {
if (guarded.Trigger().GetContext().GetLayer() == null) {
CodeExpression input = InputFieldReference(types, guarded);
// The input object is built with the parameterless constructor of the input type, and its
// properties are then set one by one.
CodeExpression newInput = new CodeObjectCreateExpression(types.MapDeclaringType(GetInputType(guarded)), new CodeExpression[] {});
statements.Add(new CodeAssignStatement(input, newInput));
// Item i feeds property Inputs[i].Name, so Owner().Inputs needs at least Items().Length entries or
// the indexing fails.
for (int i = 0; i < guarded.Items().Length; i++) {
CodeExpression argumentValue = CreateArgumentExpression(types, guarded, i);
CodeExpression property = new CodePropertyReferenceExpression(input, guarded.Owner().Inputs[i].Name);
statements.Add(new CodeAssignStatement(property, argumentValue));
}
CodeExpression instance = InstanceFieldReference(types, guarded);
CodeExpression childInstance = ChildInstanceFieldReference(types, guarded);
// The instance is not constructed here; the emitted assignment copies whatever the init unit's
// field holds, so that field has to be set earlier in the emitted code before Initialize runs on
// it.
statements.Add(new CodeAssignStatement(instance, childInstance));
statements.Add(new CodeExpressionStatement(
new CodeMethodInvokeExpression(
instance,
"Initialize",
new CodeArgumentReferenceExpression("run0"),
new CodeArgumentReferenceExpression("parameters"),
input)));
} else {
// Layered case: Declare returns a block whose Expressions() are its index expressions and whose
// StatementCollection receives the per-element code; input and instance each get their own block.
global::ModelGraph.StatementBlock inputBlock = guarded.Trigger().GetContext().GetLayer().Declare(types, InputFieldReference(types, guarded), types.MapDeclaringType(GetInputType(guarded)));
CodeExpression[] inputIndices = inputBlock.Expressions();
CodeExpression input = InputCallExpression(types, guarded, inputIndices);
CodeExpression newInput = new CodeObjectCreateExpression(types.MapDeclaringType(GetInputType(guarded)), new CodeExpression[] {});
inputBlock.StatementCollection().Add(new CodeAssignStatement(input, newInput));
for (int i = 0; i < guarded.Items().Length; i++) {
CodeExpression argumentValue = CreateArgumentExpression(types, guarded, i);
CodeExpression property = new CodePropertyReferenceExpression(input, guarded.Owner().Inputs[i].Name);
inputBlock.StatementCollection().Add(new CodeAssignStatement(property, argumentValue));
}
global::ModelGraph.StatementBlock instanceBlock = guarded.Trigger().GetContext().GetLayer().Declare(types, InstanceFieldReference(types, guarded), types.MapDeclaringType(GetInstanceType(options, guarded)));
CodeExpression[] instanceIndices = instanceBlock.Expressions();
// The input is indexed again with the instance block's indices, because the index expressions from
// the input block belong to that block only.
CodeExpression indexedInput = InputCallExpression(types, guarded, instanceIndices);
CodeExpression instance = InstanceCallExpression(types, guarded, instanceIndices);
CodeExpression childInstance = ChildInstanceCallExpression(types, guarded, instanceIndices);
instanceBlock.StatementCollection().Add(new CodeAssignStatement(instance, childInstance));
instanceBlock.StatementCollection().Add(new CodeExpressionStatement(
new CodeMethodInvokeExpression(
instance,
"Initialize",
new CodeArgumentReferenceExpression("run0"),
new CodeArgumentReferenceExpression("parameters"),
indexedInput)));
// The input block is appended first, so every input element is filled before any Initialize call
// in the instance block reads it.
statements.AddRange(inputBlock.Statements());
statements.AddRange(instanceBlock.Statements());
}
}
}

/// <summary>
/// Active counterpart of the inactive initialization: it constructs a new instance of
/// GetInstanceType instead of reusing the child's, writes "Initial"-suffixed properties on an input
/// of type InputName + "Initial", and calls PreInitialize(run0, parameters, input).
/// </summary>
private static void AppendPreInitialization(
System.CodeDom.CodeStatementCollection statements,
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.CodeGenOptions options,
global::Model.Guarded guarded) {
if (guarded.Trigger().GetContext().GetLayer() == null) {
CodeExpression input = InputFieldReference(types, guarded);
CodeExpression newInput = new CodeObjectCreateExpression(types.MapDeclaringType(GetInputType(guarded)), new CodeExpression[] {});
statements.Add(new CodeAssignStatement(input, newInput));
for (int i = 0; i < guarded.Items().Length; i++) {
CodeExpression argumentValue = CreateArgumentExpression(types, guarded, i);
// The suffix matches the "Initial" input type picked by GetInputType for active triggers; an input
// named Rate is written as RateInitial.
CodeExpression property = new CodePropertyReferenceExpression(input, guarded.Owner().Inputs[i].Name + "Initial");
statements.Add(new CodeAssignStatement(property, argumentValue));
}
CodeExpression instance = InstanceFieldReference(types, guarded);
// Each active trigger gets its own new instance; unlike the inactive path, no child instance is
// read.
CodeExpression newInstance = new CodeObjectCreateExpression(types.MapDeclaringType(GetInstanceType(options, guarded)), new CodeExpression[] {});
statements.Add(new CodeAssignStatement(instance, newInstance));
statements.Add(new CodeExpressionStatement(
new CodeMethodInvokeExpression(
instance,
"PreInitialize",
new CodeArgumentReferenceExpression("run0"),
new CodeArgumentReferenceExpression("parameters"),
input)));
} else {
global::ModelGraph.StatementBlock inputBlock = guarded.Trigger().GetContext().GetLayer().Declare(types, InputFieldReference(types, guarded), types.MapDeclaringType(GetInputType(guarded)));
CodeExpression[] inputIndices = inputBlock.Expressions();
CodeExpression input = InputCallExpression(types, guarded, inputIndices);
CodeExpression newInput = new CodeObjectCreateExpression(types.MapDeclaringType(GetInputType(guarded)), new CodeExpression[] {});
inputBlock.StatementCollection().Add(new CodeAssignStatement(input, newInput));
for (int i = 0; i < guarded.Items().Length; i++) {
CodeExpression argumentValue = CreateArgumentExpression(types, guarded, i);
CodeExpression property = new CodePropertyReferenceExpression(input, guarded.Owner().Inputs[i].Name + "Initial");
inputBlock.StatementCollection().Add(new CodeAssignStatement(property, argumentValue));
}
global::ModelGraph.StatementBlock instanceBlock = guarded.Trigger().GetContext().GetLayer().Declare(types, InstanceFieldReference(types, guarded), types.MapDeclaringType(GetInstanceType(options, guarded)));
CodeExpression[] instanceIndices = instanceBlock.Expressions();
CodeExpression indexedInput = InputCallExpression(types, guarded, instanceIndices);
CodeExpression instance = InstanceCallExpression(types, guarded, instanceIndices);
CodeExpression newInstance = new CodeObjectCreateExpression(types.MapDeclaringType(GetInstanceType(options, guarded)), new CodeExpression[] {});
// Inside the layered block every element gets its own new instance before PreInitialize is called
// on it.
instanceBlock.StatementCollection().Add(new CodeAssignStatement(instance, newInstance));
instanceBlock.StatementCollection().Add(new CodeExpressionStatement(
new CodeMethodInvokeExpression(
instance,
"PreInitialize",
new CodeArgumentReferenceExpression("run0"),
new CodeArgumentReferenceExpression("parameters"),
indexedInput)));
// Input block before instance block, for the same reason as in AppendInstanceInitialization.
statements.AddRange(inputBlock.Statements());
statements.AddRange(instanceBlock.Statements());
}
}

/// <summary>
/// Emits instance.Iterate(point0) only for inactive triggers, and nothing at all for active ones;
/// phase is not read.
/// </summary>
public static void AppendIteration(
CodeStatementCollection statements,
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.CodeGenOptions options,
int phase,
global::Model.Guarded guarded) {
if (!guarded.IsActive ()) {
if (guarded.Trigger().GetContext().GetLayer() == null) {
CodeExpression instance = InstanceFieldReference(types, guarded);
statements.Add(new CodeExpressionStatement(
new CodeMethodInvokeExpression(
instance,
"Iterate",
new CodeArgumentReferenceExpression("point0"))));
} else {
// DeclareAll gives a block over all of the layer's indices, so Iterate is called once for each
// element of the layered field.
global::ModelGraph.StatementBlock block = guarded.Trigger().GetContext().GetLayer().DeclareAll(types);
CodeExpression[] indices = block.Expressions();
CodeExpression instance = InstanceCallExpression(types, guarded, indices);
block.StatementCollection().Add(new CodeExpressionStatement(
new CodeMethodInvokeExpression(
instance,
"Iterate",
new CodeArgumentReferenceExpression("point0"))));
statements.AddRange(block.Statements());
}
}
}

/// <summary>
/// Same shape as AppendIteration, but the emitted call is Correct(parameters, point0); active
/// triggers emit nothing.
/// </summary>
public static void AppendCorrection(
System.CodeDom.CodeStatementCollection statements,
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.CodeGenOptions options,
global::Model.Guarded guarded) {
if (!guarded.IsActive ()) {
if (guarded.Trigger().GetContext().GetLayer() == null) {
CodeExpression instance = InstanceFieldReference(types, guarded);
statements.Add(new CodeExpressionStatement(
new CodeMethodInvokeExpression(
instance,
"Correct",
new CodeArgumentReferenceExpression("parameters"),
new CodeArgumentReferenceExpression("point0"))));
} else {
global::ModelGraph.StatementBlock block = guarded.Trigger().GetContext().GetLayer().DeclareAll(types);
CodeExpression[] indices = block.Expressions();
CodeExpression instance = InstanceCallExpression(types, guarded, indices);
block.StatementCollection().Add(new CodeExpressionStatement(
new CodeMethodInvokeExpression(
instance,
"Correct",
new CodeArgumentReferenceExpression("parameters"),
new CodeArgumentReferenceExpression("point0"))));
statements.AddRange(block.Statements());
}
}
}

/// <summary>
/// Only layered triggers emit anything: the layer's Assign statements for the instance field,
/// followed by those for the input field.
/// </summary>
public static void AppendSubElementInputs(
System.CodeDom.CodeStatementCollection statements,
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.CodeGenOptions options,
global::Model.Guarded guarded) {
if (guarded.Trigger().GetContext().GetLayer() != null) {
CodeExpression input = InputFieldReference(types, guarded);
statements.AddRange(guarded.Trigger().GetContext().GetLayer().Assign(types, InstanceFieldReference(types, guarded)));
statements.AddRange(guarded.Trigger().GetContext().GetLayer().Assign(types, input));
}
}

/// <summary>
/// Unlike iteration and correction, disposal is emitted whether the trigger is active or not; the
/// instance is cast to System.IDisposable in the generated code before Dispose is called.
/// </summary>
public static void AppendDisposal(
System.CodeDom.CodeStatementCollection statements,
global::ModelGraph.SimulationCodeTypes types,
global::ModelGraph.CodeGenOptions options,
global::Model.Guarded guarded) {
if (guarded.Trigger().GetContext().GetLayer() == null) {
CodeExpression instance = InstanceFieldReference(types, guarded);
CodeExpression disposable = new CodeCastExpression(typeof (System.IDisposable), instance);
statements.Add(new CodeExpressionStatement(
new CodeMethodInvokeExpression(
disposable,
"Dispose")));
} else {
// Layered instances are disposed element by element inside a DeclareAll block.
global::ModelGraph.StatementBlock block = guarded.Trigger().GetContext().GetLayer().DeclareAll(types);
CodeExpression[] indices = block.Expressions();
CodeExpression instance = InstanceCallExpression(types, guarded, indices);
CodeExpression disposable = new CodeCastExpression(typeof (System.IDisposable), instance);
block.StatementCollection().Add(new CodeExpressionStatement(
new CodeMethodInvokeExpression(
disposable,
"Dispose")));
statements.AddRange(block.Statements());
}
}

/// <summary>
/// Builds the value for input index by pairing Items()[index] with Owner().Inputs[index]. The
/// argument's Kind selects which operator type the unit's value expression is cast to and which
/// Render method is called. The first match in the chain wins, and a kind that no branch matches
/// throws InvalidOperationException.
/// </summary>
private static CodeExpression CreateArgumentExpression(
global::ModelGraph.SimulationCodeTypes types,
global::Model.Guarded guarded,
int index) {
global::ModelGraph.DataUnit unit = guarded.Items()[index];
global::ModelGraph.IExpressionNode node = unit.GetContext().GetLayer();
// Indexing comes from the item unit's own layer, not from the trigger's layer; when there is none,
// parameters stays null and CreateExpression is used instead of CreateIndexedExpression.
CodeExpression[] parameters = (node != null) ? node.Parameters() : null;
global::Model.Argument argument = guarded.Owner().Inputs[index];
global::ModelGraph.Marker kind = argument.Kind;
global::ModelGraph.Status bound = argument.LowerBound;
// Kinds 4, 3, 2, 26, 27, 28, 29 and 32 differ only in the cast and in which Render method is
// called; each of them can be wrapped in a lambda.
if (kind.IsOption4 ()) {
global::CacheMetricExpressions.IRoundOperator expr = (parameters != null) ? (global::CacheMetricExpressions.IRoundOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.IRoundOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.RenderAlt(types);
// Wrapping happens only when LowerBound is Value4 and the trigger is inactive. A result printed as
// x becomes the snippet "() => x", or "(point) => x" when types.IsArray() is true; in every other
// case the rendered expression is returned as it is.
if (bound != global::ModelGraph.Status.Value4) {
return result;
} else {
if (guarded.IsActive ()) {
return result;
} else {
if (types.IsArray ()) {
// The lambda is built as snippet text from GenerateExpression, so the result is no longer a
// structured CodeDom tree that later code can inspect.
return new CodeSnippetExpression("(point) => " + global::Core.CodeGenerator.GenerateExpression(result));
} else {
return new CodeSnippetExpression("() => " + global::Core.CodeGenerator.GenerateExpression(result));
}
}
}
} else {
if (kind.IsOption3 ()) {
global::CacheMetricExpressions.IRoundOperator expr = (parameters != null) ? (global::CacheMetricExpressions.IRoundOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.IRoundOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.RenderNegated(types);
if (bound != global::ModelGraph.Status.Value4) {
return result;
} else {
if (guarded.IsActive ()) {
return result;
} else {
if (types.IsArray ()) {
return new CodeSnippetExpression("(point) => " + global::Core.CodeGenerator.GenerateExpression(result));
} else {
return new CodeSnippetExpression("() => " + global::Core.CodeGenerator.GenerateExpression(result));
}
}
}
} else {
if (kind.IsOption2 ()) {
global::CacheMetricExpressions.IRoundOperator expr = (parameters != null) ? (global::CacheMetricExpressions.IRoundOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.IRoundOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render5(types);
if (bound != global::ModelGraph.Status.Value4) {
return result;
} else {
if (guarded.IsActive ()) {
return result;
} else {
if (types.IsArray ()) {
return new CodeSnippetExpression("(point) => " + global::Core.CodeGenerator.GenerateExpression(result));
} else {
return new CodeSnippetExpression("() => " + global::Core.CodeGenerator.GenerateExpression(result));
}
}
}
} else {
if (kind.IsOption26 ()) {
global::CacheMetricExpressions.ISqrtOperator expr = (parameters != null) ? (global::CacheMetricExpressions.ISqrtOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.ISqrtOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render3(types);
if (bound != global::ModelGraph.Status.Value4) {
return result;
} else {
if (guarded.IsActive ()) {
return result;
} else {
if (types.IsArray ()) {
return new CodeSnippetExpression("(point) => " + global::Core.CodeGenerator.GenerateExpression(result));
} else {
return new CodeSnippetExpression("() => " + global::Core.CodeGenerator.GenerateExpression(result));
}
}
}
} else {
if (kind.IsOption27 ()) {
global::CacheMetricExpressions.IMultiplyOperator expr = (parameters != null) ? (global::CacheMetricExpressions.IMultiplyOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.IMultiplyOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render4(types);
if (bound != global::ModelGraph.Status.Value4) {
return result;
} else {
if (guarded.IsActive ()) {
return result;
} else {
if (types.IsArray ()) {
return new CodeSnippetExpression("(point) => " + global::Core.CodeGenerator.GenerateExpression(result));
} else {
return new CodeSnippetExpression("() => " + global::Core.CodeGenerator.GenerateExpression(result));
}
}
}
} else {
if (kind.IsOption28 ()) {
global::CacheMetricExpressions.IRangeNode expr = (parameters != null) ? (global::CacheMetricExpressions.IRangeNode) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.IRangeNode) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
if (bound != global::ModelGraph.Status.Value4) {
return result;
} else {
if (guarded.IsActive ()) {
return result;
} else {
if (types.IsArray ()) {
return new CodeSnippetExpression("(point) => " + global::Core.CodeGenerator.GenerateExpression(result));
} else {
return new CodeSnippetExpression("() => " + global::Core.CodeGenerator.GenerateExpression(result));
}
}
}
} else {
if (kind.IsOption29 ()) {
global::CacheMetricExpressions.IAbsOperator expr = (parameters != null) ? (global::CacheMetricExpressions.IAbsOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.IAbsOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
if (bound != global::ModelGraph.Status.Value4) {
return result;
} else {
if (guarded.IsActive ()) {
return result;
} else {
if (types.IsArray ()) {
return new CodeSnippetExpression("(point) => " + global::Core.CodeGenerator.GenerateExpression(result));
} else {
return new CodeSnippetExpression("() => " + global::Core.CodeGenerator.GenerateExpression(result));
}
}
}
} else {
if (kind.IsOption32 ()) {
global::App.Expressions.ExpressionRenderer expr = (parameters != null) ? (global::App.Expressions.ExpressionRenderer) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::App.Expressions.ExpressionRenderer) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
if (bound != global::ModelGraph.Status.Value4) {
return result;
} else {
if (guarded.IsActive ()) {
return result;
} else {
if (types.IsArray ()) {
return new CodeSnippetExpression("(point) => " + global::Core.CodeGenerator.GenerateExpression(result));
} else {
return new CodeSnippetExpression("() => " + global::Core.CodeGenerator.GenerateExpression(result));
}
}
}
} else {
// From kind 13 down through kind 12, the rendered expression is always returned directly and never
// wrapped, whatever the lower bound is.
if (kind.IsOption13 ()) {
global::CacheMetricExpressions.ISubtractOperator expr = (parameters != null) ? (global::CacheMetricExpressions.ISubtractOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.ISubtractOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
return result;
} else {
if (kind.IsOption14 ()) {
global::CacheMetricExpressions.ISubtractOperator expr = (parameters != null) ? (global::CacheMetricExpressions.ISubtractOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.ISubtractOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
return result;
} else {
if (kind.IsOption16 ()) {
global::App.Expressions.CodeStreamBase expr = (parameters != null) ? (global::App.Expressions.CodeStreamBase) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::App.Expressions.CodeStreamBase) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
return result;
} else {
if (kind.IsOption17 ()) {
global::CacheMetricExpressions.ExpressionBase expr = (parameters != null) ? (global::CacheMetricExpressions.ExpressionBase) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.ExpressionBase) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
return result;
} else {
if (kind.IsOption20 ()) {
global::CacheMetricExpressions.ICeilOperator expr = (parameters != null) ? (global::CacheMetricExpressions.ICeilOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.ICeilOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
return result;
} else {
if (kind.IsOption21 ()) {
global::CacheMetricExpressions.IDivideOperator expr = (parameters != null) ? (global::CacheMetricExpressions.IDivideOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.IDivideOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
return result;
} else {
if (kind.IsOption22 ()) {
global::CacheMetricExpressions.ValueWrapper expr = (parameters != null) ? (global::CacheMetricExpressions.ValueWrapper) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.ValueWrapper) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
return result;
} else {
if (kind.IsOption23 ()) {
global::CacheMetricExpressions.INegateOperator expr = (parameters != null) ? (global::CacheMetricExpressions.INegateOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.INegateOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
return result;
} else {
if (kind.IsOption24 ()) {
global::CacheMetricExpressions.ILogOperator expr = (parameters != null) ? (global::CacheMetricExpressions.ILogOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.ILogOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
return result;
} else {
if (kind.IsOption12 ()) {
global::App.Expressions.ExpressionEmitter expr = (parameters != null) ? (global::App.Expressions.ExpressionEmitter) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::App.Expressions.ExpressionEmitter) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
return result;
} else {
if (kind.IsOption33 ()) {
// Kind 33 is accepted only when its ClrTypeDescriptor qualifier has at least one of the six listed
// flags; otherwise it throws InvalidOperationException.
global::ModelGraph.TypeMask mask = ((global::CodeDomAdapters.ClrTypeDescriptor) kind.Options()).GetQualifier();
if (mask.HasSized() || mask.HasOptional () || mask.HasWeak () || mask.HasGlobal () || mask.HasLazy () || mask.HasStatic ()) {
global::CacheMetricExpressions.IFloorOperator expr = (parameters != null) ? (global::CacheMetricExpressions.IFloorOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.IFloorOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
return result;
} else {
throw new System.InvalidOperationException();
}
} else {
if (kind.IsOption11 ()) {
// Kind 11 tests its ArrayValueType qualifier twice: a first group of flags gives a min-operator
// result that can be wrapped in a lambda like the early kinds, and a second group gives an
// unwrapped result; with neither it throws.
global::ModelGraph.TypeMask mask = ((global::CodeDomAdapters.ArrayValueType) kind.Options()).GetQualifier();
if (mask.HasPinned() || mask.HasSized() || mask.HasOptional () || mask.HasPooled () || mask.HasWeak () || mask.HasGlobal () || mask.HasLazy () || mask.HasStatic ()) {
global::CacheMetricExpressions.IMinOperator expr = (parameters != null) ? (global::CacheMetricExpressions.IMinOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.IMinOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
if (bound != global::ModelGraph.Status.Value4) {
return result;
} else {
if (guarded.IsActive ()) {
return result;
} else {
if (types.IsArray ()) {
return new CodeSnippetExpression("(point) => " + global::Core.CodeGenerator.GenerateExpression(result));
} else {
return new CodeSnippetExpression("() => " + global::Core.CodeGenerator.GenerateExpression(result));
}
}
}
} else {
// The flags checked here are tested only after the first group has failed, so a mask holding flags
// from both groups takes the wrappable branch above.
if (mask.HasTagged() || mask.HasAligned () || mask.HasTyped () || mask.HasRanged () || mask.HasBoxed () || mask.HasLooped () || mask.HasNamed () || mask.HasDynamic () || mask.HasCached () || mask.HasPacked () || mask.HasAsync ()) {
global::CacheMetricExpressions.IMinOperator expr = (parameters != null) ? (global::CacheMetricExpressions.IMinOperator) unit.GetValue().CreateIndexedExpression(types, parameters) : (global::CacheMetricExpressions.IMinOperator) unit.GetValue().CreateExpression(types);
CodeExpression result = expr.Render(types);
return result;
} else {
throw new System.InvalidOperationException();
}
}
} else {
// This throw is reached by any kind that none of the Option checks above matched.
throw new System.InvalidOperationException();
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}

/// <summary>
/// Unindexed this.instInput{trigger id}, the counterpart of InstanceFieldReference for the input
/// field.
/// </summary>
private static CodeExpression InputFieldReference(global::ModelGraph.SimulationCodeTypes types, global::Model.Guarded guarded) {
return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "instInput" + guarded.Trigger().GetId().ToString());
}

/// <summary>
/// Indexed input element through the trigger's layer, like InstanceCallExpression; it is only used
/// when a layer exists.
/// </summary>
private static CodeExpression InputCallExpression(global::ModelGraph.SimulationCodeTypes types, global::Model.Guarded guarded, CodeExpression[] indices) {
CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "instInput" + guarded.Trigger().GetId().ToString());
return guarded.Trigger().GetContext().GetLayer().RenderWithArgs(types, indices, field);
}

/// <summary>
/// The instance type name is Owner().Name followed by the process name from options; both branches
/// build the same name.
/// </summary>
private static CodeTypeReference GetInstanceType(
global::ModelGraph.CodeGenOptions options,
global::Model.Guarded guarded) {
if (!guarded.IsActive()) {
return new CodeTypeReference(guarded.Owner().Name + global::Model.SimulationIteratorGenerator.GetProcessName(options));
} else {
return new CodeTypeReference(guarded.Owner().Name + global::Model.SimulationIteratorGenerator.GetProcessName(options));
}
}

/// <summary>
/// Active triggers use InputName + "Initial", matching the "Initial" property names written in
/// AppendPreInitialization; inactive ones use InputName as it is.
/// </summary>
private static CodeTypeReference GetInputType(
global::Model.Guarded guarded) {
if (!guarded.IsActive()) {
return new CodeTypeReference(guarded.Owner().InputName);
} else {
return new CodeTypeReference(guarded.Owner().InputName + "Initial");
}
}
}
}
