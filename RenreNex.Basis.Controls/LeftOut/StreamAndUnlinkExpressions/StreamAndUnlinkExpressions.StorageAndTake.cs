/*
 * Defines five expression nodes for a simulation language: three storage queries (content
 * utilisation stats, queue length and used content), an interpolating lookup table and a stream
 * take. Each node can render itself as a bind script for a scripting host, as CodeDom members and
 * statements, as a value expression object, or as a block operand. Public constructors leave the
 * evaluation context null. Generate and GenerateChained return context-bound nodes, and only bound
 * nodes carry a context into their CodeDom output. The two Resolve*Entity methods check the shape
 * of the operands: the target variant returns a fallback when the shape is wrong, and the source
 * variant throws a CompilationError.
 */
using System;
using System.CodeDom;
using System.Linq;
using Simulation.Qualeto;
using RenreNex.Lang.Simulations.Utils;
using RenreNex.Lang.Simulations;


namespace StreamAndUnlinkExpressions {
	public partial class StorageContentUtilisationStats : global::Translation.ComputationBase {
		/// <summary>
		/// The expression being queried. Its shape must be a storage for the node to type-check,
		/// and ToString prints it between the parentheses.
		/// </summary>
		private global::ExpressionTree.Operand operand;
		/// <summary>
		/// Stays null on instances built with the public constructor. It is set only through the
		/// protected constructor that GenerateChained uses, and it is passed to every
		/// ContentUtilisationStatsCode helper.
		/// </summary>
		private global::ExpressionSemantics.EvalContext context;
/// <summary>
/// Used by GenerateChained to build a copy that is tied to a context and holds an already
/// translated operand.
/// </summary>
protected StorageContentUtilisationStats (global::ExpressionSemantics.EvalContext context, global::ExpressionTree.Operand operand) {
 this.context = context;
 this.operand = operand;
}
/// <summary>
/// Entry point for building the node before any context exists, so the context field starts as
/// null.
/// </summary>
public StorageContentUtilisationStats (global::ExpressionTree.Operand operand) {
 this.context = null;
 this.operand = operand;
}
/// <summary>
/// Ignores the operand and resolves a fixed default against the given context: a TimeBound around
/// an IntTimingStatsAddBlock that combines an F.EmptyIntTimingStats with the integer constant 0.
/// </summary>
public override global::ExpressionTree.ExpressionNode Generate (global::ExpressionSemantics.EvalContext context) {
 return new global::TimeBound (new global::Blocks.IntTimingStatsAddBlock (new global::F.EmptyIntTimingStats (), new global::TypedExpressions.IntConstantExpression (((int) (0)))))
.Resolve (context);
}
/// <summary>
/// Translates the operand into the same context and wraps it in a new node bound to that context,
/// leaving the current instance unchanged.
/// </summary>
public override global::ExpressionTree.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext context) {
 return new StorageContentUtilisationStats (context, this.operand.TranslateDirect (context));
}
/// <summary>
/// Reads the operand's result kind leniently. A storage shape yields IntTimingStatsDynamics, and
/// any other shape yields TypeRef.None instead of an error, so callers can probe the type without
/// failing.
/// </summary>
public override global::ExpressionSemantics.TypeRef ResolveTargetEntity () {
 if (global::ExpressionSemantics.ActionShape.IsStorage (this.operand.ResultKind ().GetShape ())) {
 return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.IntTimingStatsDynamics);
 }
 else {
 return global::ExpressionSemantics.TypeRef.None;
 }
}
/// <summary>
/// This is the strict form of ResolveTargetEntity: it uses RequireKind and throws a
/// CompilationError attached to the operand when the shape is not a storage. For example, a stream
/// operand stops compilation with "Expected the storage entity".
/// </summary>
public override global::ExpressionSemantics.TypeRef ResolveSourceEntity () {
 if (global::ExpressionSemantics.ActionShape.IsStorage (this.operand.RequireKind ().GetShape ())) {
 return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.IntTimingStatsDynamics);
 }
 else {
 throw new global::ExpressionCompilation.CompilationError (this.operand, "Expected the storage entity");
 }
}
/// <summary>
/// The doubled braces are string.Format escapes for literal braces. With an operand script of "s",
/// the result is "simulation.Bind(s, function(r) {", then a return of
/// StorageContentUtilisationStatsDynamicsExpression(r), then "})", with the lines joined by \n.
/// </summary>
public override string BuildBindScript (string scope) {
 return string.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.StorageContentUtilisationStatsDynamicsExpression (r);\n}})", this.operand.ToScript (scope));
}
public override global::CodeExpressions.ValueExpression CreateExpression () {
return new ContentStatsExpression (this);
}
public override global::CodeExpressions.ValueExpression CreateExpression (global::System.CodeDom.CodeExpression[] arguments) {
return new ContentStatsExpression (this, arguments);
}
/// <summary>
/// Each Emit* method forwards to the matching ContentUtilisationStatsCode helper together with this
/// node's context and operand, so a node that was never bound passes a null context.
/// </summary>
public override void EmitTypeMembers (global::System.CodeDom.CodeTypeMemberCollection members, global::ExpressionSemantics.GenOptions options) {
global::Translation.ContentUtilisationStatsCode.AddMembers (members, options, this.context, this.operand);
}
public override void EmitStatements (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
global::Translation.ContentUtilisationStatsCode.AddStatements (statements, options, this.context, this.operand);
}
public override void EmitStatementsAt (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options, int index) {
global::Translation.ContentUtilisationStatsCode.AddIndexedStatements (statements, options, index, this.context, this.operand);
}
public override void EmitDeclarations (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
global::Translation.ContentUtilisationStatsCode.AddInitStatements (statements, options, this.context, this.operand);
}
public override void EmitPostStatements (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
global::Translation.ContentUtilisationStatsCode.AddFinalStatements (statements, options, this.context, this.operand);
}
/// <summary>
/// Wraps the operand in a ContentUtilisationStatsSelector, so the block form selects the statistic
/// from the storage instead of evaluating this node.
/// </summary>
public override global::ExpressionTree.Operand ResolveBlock () {
return new global::App.Expressions.ContentUtilisationStatsSelector (this.operand);
}
public override String ToString() {
 return "Storage.contentUtilisationStats(" + this.operand + ")";
}
/// <summary>
/// Unlike the queue-length and used-content expressions, this one exposes only BuildExpression and
/// has no init or final expression.
/// </summary>
protected class ContentStatsExpression : global::d.CodeBuilderStatsBase, global::CodeExpressions.ValueExpression {
		private global::ExpressionSemantics.EvalContext Context;
public ContentStatsExpression (StorageContentUtilisationStats owner) {
 // Captures the owner's context when it is created, so an expression made from an unbound owner
 // holds a null context.
 this.Context = owner.context;
}
public ContentStatsExpression (StorageContentUtilisationStats owner, global::System.CodeDom.CodeExpression[] arguments) {
 this.Context = owner.context;
}
/// <summary>
/// Builds the CodeDom value from the captured context only. The owner's operand is not consulted
/// here.
/// </summary>
public virtual global::System.CodeDom.CodeExpression BuildExpression () { return global::Translation.ContentUtilisationStatsCode.BuildExpression (this.Context);}
}
	}
	public partial class StorageQueueLength : global::Translation.ComputationBase {
		private global::ExpressionTree.Operand operand;
		private global::ExpressionSemantics.EvalContext context;
protected StorageQueueLength (global::ExpressionSemantics.EvalContext context, global::ExpressionTree.Operand operand) {
 this.context = context;
 this.operand = operand;
}
public StorageQueueLength (global::ExpressionTree.Operand operand) {
 this.context = null;
 this.operand = operand;
}
/// <summary>
/// Unlike the utilisation-stats node, the default here is just a TimeBound around the integer
/// constant 0, resolved against the context, with no stats block.
/// </summary>
public override global::ExpressionTree.ExpressionNode Generate (global::ExpressionSemantics.EvalContext context) {
 return new global::TimeBound (new global::TypedExpressions.IntConstantExpression (((int) (0))))
.Resolve (context);
}
public override global::ExpressionTree.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext context) {
 return new StorageQueueLength (context, this.operand.TranslateDirect (context));
}
/// <summary>
/// The same storage check as the other storage queries, but the value type is IntDynamics because
/// the result is a plain integer series.
/// </summary>
public override global::ExpressionSemantics.TypeRef ResolveTargetEntity () {
 if (global::ExpressionSemantics.ActionShape.IsStorage (this.operand.ResultKind ().GetShape ())) {
 return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.IntDynamics);
 }
 else {
 return global::ExpressionSemantics.TypeRef.None;
 }
}
public override global::ExpressionSemantics.TypeRef ResolveSourceEntity () {
 // Throws a CompilationError on the operand for any non-storage shape, so a type error stops
 // compilation instead of returning None.
 if (global::ExpressionSemantics.ActionShape.IsStorage (this.operand.RequireKind ().GetShape ())) {
 return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.IntDynamics);
 }
 else {
 throw new global::ExpressionCompilation.CompilationError (this.operand, "Expected the storage entity");
 }
}
/// <summary>
/// Produces the same Bind/function(r) wrapper as the other storage queries. Only the name of the
/// called dynamics expression differs.
/// </summary>
public override string BuildBindScript (string scope) {
 return string.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.StorageQueueLengthDynamicsExpression (r);\n}})", this.operand.ToScript (scope));
}
public override global::CodeExpressions.ValueExpression CreateExpression () {
return new QueueLengthExpression (this);
}
public override global::CodeExpressions.ValueExpression CreateExpression (global::System.CodeDom.CodeExpression[] arguments) {
return new QueueLengthExpression (this, arguments);
}
/// <summary>
/// The five emit hooks delegate to QueueLengthCode, each passing the same context and operand.
/// EmitStatementsAt also forwards the caller's index.
/// </summary>
public override void EmitTypeMembers (global::System.CodeDom.CodeTypeMemberCollection members, global::ExpressionSemantics.GenOptions options) {
global::Translation.QueueLengthCode.AddMembers (members, options, this.context, this.operand);
}
public override void EmitStatements (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
global::Translation.QueueLengthCode.AddStatements (statements, options, this.context, this.operand);
}
public override void EmitStatementsAt (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options, int index) {
global::Translation.QueueLengthCode.AddIndexedStatements (statements, options, index, this.context, this.operand);
}
public override void EmitDeclarations (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
global::Translation.QueueLengthCode.AddInitStatements (statements, options, this.context, this.operand);
}
public override void EmitPostStatements (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
global::Translation.QueueLengthCode.AddFinalStatements (statements, options, this.context, this.operand);
}
public override global::ExpressionTree.Operand ResolveBlock () {
return new global::App.Expressions.QueueLengthSelector (this.operand);
}
public override String ToString() {
 return "Storage.queueLength(" + this.operand + ")";
}
/// <summary>
/// Adds init and final builders next to BuildExpression. Each forwards the captured context to the
/// matching QueueLengthCode method.
/// </summary>
protected class QueueLengthExpression : global::ExpressionCompilation.ArgumentExpression, global::CodeExpressions.ValueExpression {
		private global::ExpressionSemantics.EvalContext Context;
public QueueLengthExpression (StorageQueueLength owner) {
 // The owner's context is copied when the expression is created. If the owner was never bound, the
 // QueueLengthCode builders receive null.
 this.Context = owner.context;
}
public QueueLengthExpression (StorageQueueLength owner, global::System.CodeDom.CodeExpression[] arguments) {
 this.Context = owner.context;
}
public virtual global::System.CodeDom.CodeExpression BuildExpression () { return global::Translation.QueueLengthCode.BuildExpression (this.Context);}
public virtual global::System.CodeDom.CodeExpression BuildInitExpression () { return global::Translation.QueueLengthCode.BuildInitExpression (this.Context);}
public virtual global::System.CodeDom.CodeExpression BuildFinalExpression () { return global::Translation.QueueLengthCode.BuildFinalExpression (this.Context);}
}
	}
	public partial class StorageUsedContent : global::Translation.ComputationBase {
		private global::ExpressionTree.Operand operand;
		private global::ExpressionSemantics.EvalContext context;
protected StorageUsedContent (global::ExpressionSemantics.EvalContext context, global::ExpressionTree.Operand operand) {
 this.context = context;
 this.operand = operand;
}
public StorageUsedContent (global::ExpressionTree.Operand operand) {
 this.context = null;
 this.operand = operand;
}
/// <summary>
/// Returns the same constant-zero TimeBound default as StorageQueueLength, resolved against the
/// given context, and ignores the operand.
/// </summary>
public override global::ExpressionTree.ExpressionNode Generate (global::ExpressionSemantics.EvalContext context) {
 return new global::TimeBound (new global::TypedExpressions.IntConstantExpression (((int) (0))))
.Resolve (context);
}
public override global::ExpressionTree.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext context) {
 return new StorageUsedContent (context, this.operand.TranslateDirect (context));
}
/// <summary>
/// A storage operand gives IntDynamics and any other shape gives None. The strict check below turns
/// that None case into an error.
/// </summary>
public override global::ExpressionSemantics.TypeRef ResolveTargetEntity () {
 if (global::ExpressionSemantics.ActionShape.IsStorage (this.operand.ResultKind ().GetShape ())) {
 return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.IntDynamics);
 }
 else {
 return global::ExpressionSemantics.TypeRef.None;
 }
}
public override global::ExpressionSemantics.TypeRef ResolveSourceEntity () {
 if (global::ExpressionSemantics.ActionShape.IsStorage (this.operand.RequireKind ().GetShape ())) {
 return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.IntDynamics);
 }
 else {
 throw new global::ExpressionCompilation.CompilationError (this.operand, "Expected the storage entity");
 }
}
/// <summary>
/// Names StorageUsedContentDynamicsExpression inside the same single-argument Bind wrapper that the
/// other storage queries use.
/// </summary>
public override string BuildBindScript (string scope) {
 return string.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.StorageUsedContentDynamicsExpression (r);\n}})", this.operand.ToScript (scope));
}
public override global::CodeExpressions.ValueExpression CreateExpression () {
return new UsedContentExpression (this);
}
public override global::CodeExpressions.ValueExpression CreateExpression (global::System.CodeDom.CodeExpression[] arguments) {
return new UsedContentExpression (this, arguments);
}
/// <summary>
/// Each emit step is delegated to UsedContentCode with this node's context and operand.
/// </summary>
public override void EmitTypeMembers (global::System.CodeDom.CodeTypeMemberCollection members, global::ExpressionSemantics.GenOptions options) {
global::Translation.UsedContentCode.AddMembers (members, options, this.context, this.operand);
}
public override void EmitStatements (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
global::Translation.UsedContentCode.AddStatements (statements, options, this.context, this.operand);
}
public override void EmitStatementsAt (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options, int index) {
global::Translation.UsedContentCode.AddIndexedStatements (statements, options, index, this.context, this.operand);
}
public override void EmitDeclarations (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
global::Translation.UsedContentCode.AddInitStatements (statements, options, this.context, this.operand);
}
public override void EmitPostStatements (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
global::Translation.UsedContentCode.AddFinalStatements (statements, options, this.context, this.operand);
}
/// <summary>
/// The selector comes from BlockExpressions here, while the other two storage queries use selectors
/// from App.Expressions.
/// </summary>
public override global::ExpressionTree.Operand ResolveBlock () {
return new global::BlockExpressions.UsedContentSelector (this.operand);
}
public override String ToString() {
 return "Storage.usedContent(" + this.operand + ")";
}
/// <summary>
/// Exposes value, init and final builders, all driven by the owner's captured context.
/// </summary>
protected class UsedContentExpression : global::ExpressionCompilation.ArgumentExpression, global::CodeExpressions.ValueExpression {
		private global::ExpressionSemantics.EvalContext Context;
public UsedContentExpression (StorageUsedContent owner) {
 this.Context = owner.context;
}
public UsedContentExpression (StorageUsedContent owner, global::System.CodeDom.CodeExpression[] arguments) {
 this.Context = owner.context;
}
public virtual global::System.CodeDom.CodeExpression BuildExpression () { return global::Translation.UsedContentCode.BuildExpression (this.Context);}
public virtual global::System.CodeDom.CodeExpression BuildInitExpression () { return global::Translation.UsedContentCode.BuildInitExpression (this.Context);}
public virtual global::System.CodeDom.CodeExpression BuildFinalExpression () { return global::Translation.UsedContentCode.BuildFinalExpression (this.Context);}
}
	}
	public partial class TableFunction : global::Translation.ComputationBase {
		private global::ExpressionTree.Operand operand;
		private global::ExpressionSemantics.EvalContext context;
		/// <summary>
		/// The three arrays are stored by reference. Copies made by Generate share them with the
		/// original, so changing an element changes every copy.
		/// </summary>
		private double[] ks;
		private double[] ys;
		private double[] xs;
/// <summary>
/// Private because only Generate and GenerateChained re-create the node, passing the same operand
/// and array references with a new context.
/// </summary>
private TableFunction (global::ExpressionSemantics.EvalContext context, global::ExpressionTree.Operand operand, double[] xs, double[] ys,
double[] ks) {
 this.context = context;
 this.operand = operand;
 this.xs = xs;
 this.ys = ys;
 this.ks = ks;
}
public TableFunction(global::ExpressionTree.Operand operand, double[] xs, double[] ys, double[] ks) {
 this.context = null;
 this.operand = operand;
 this.xs = xs;
 this.ys = ys;
 this.ks = ks;
}
/// <summary>
/// Reuses this instance when it is already bound to exactly the given context object (reference
/// equality, not value equality), and otherwise returns a copy bound to the new context.
/// </summary>
public  override global::ExpressionTree.ExpressionNode Generate (global::ExpressionSemantics.EvalContext context) {
 if (!object.ReferenceEquals (this.context, context)) {
 return new TableFunction (context, this.operand, this.xs, this.ys, this.ks);
 }
return this;
}
/// <summary>
/// Behaves like Generate. The operand is not translated, because the table data lives in the arrays
/// rather than in the operand.
/// </summary>
public override  global::ExpressionTree.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext context) {
 if (!object.ReferenceEquals (this.context, context)) {
 return new TableFunction (context, this.operand, this.xs, this.ys, this.ks);
 }
return this;
}
/// <summary>
/// Always reports the Table shape whatever the operand is, so neither resolve method can fail for
/// this node.
/// </summary>
public override global::ExpressionSemantics.TypeRef ResolveTargetEntity () {
 return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Table);
}
public override global::ExpressionSemantics.TypeRef ResolveSourceEntity () {
 return new global::ExpressionSemantics.TypeRef (global::ExpressionSemantics.ActionShape.Table);
}
/// <summary>
/// Only xs and ys reach the script, through TableModule's FromXY. The ks array and the operand are
/// not part of the bound value.
/// </summary>
public override string BuildBindScript (string scope) {
 return string.Format (
"simulation.Return(TranslationOptionModule.Table({0}.FromXY({1}, {2})))",
TableModule.JsName,
global::a.TextHelpers.ToArrayLiteral (this.xs),
global::a.TextHelpers.ToArrayLiteral (this.ys));
}
public override global::CodeExpressions.ValueExpression CreateExpression () {
return new TableFunctionExpression (this);
}
public override global::CodeExpressions.ValueExpression CreateExpression (global::System.CodeDom.CodeExpression[] arguments) {
return new TableFunctionExpression (this);
}
public override void EmitTypeMembers (global::System.CodeDom.CodeTypeMemberCollection members, global::ExpressionSemantics.GenOptions options) {
 // The loop runs over the indices of xs and reads ys and ks at the same index, so the three arrays
 // must line up entry for entry.
 CodeExpression[] x = new CodeExpression[this.xs.Length], y = new
CodeExpression[this.ys.Length], z = new CodeExpression[this.ks.Length];
 for (int i = 0; i < this.xs.Length; i++) {
 x [i] = new CodePrimitiveExpression (this.xs [i]);
 y [i] = new CodePrimitiveExpression (this.ys [i]);
 z [i] = new CodePrimitiveExpression (this.ks [i]);
 }
// The field names get the context's index as a suffix, so two tables in the same generated type do
// not clash. An index of 3 gives tableX3, tableY3 and tableK3. This method reads this.context, so
// it must run on a bound instance.
CodeMemberField fieldX = new CodeMemberField (typeof(double[]), "tableX" +
this.context.GetIndex ().ToString ());
CodeMemberField fieldY = new CodeMemberField (typeof(double[]), "tableY" +
this.context.GetIndex ().ToString ());
CodeMemberField fieldK = new CodeMemberField (typeof(double[]), "tableK" +
this.context.GetIndex ().ToString ());
// Each field is initialised inline with a double[] literal built from the primitive expressions
// above, so the table data is embedded as constants.
fieldX.InitExpression = new CodeArrayCreateExpression (typeof(double[]),
x);
fieldY.InitExpression = new CodeArrayCreateExpression (typeof(double[]),
y);
fieldK.InitExpression = new CodeArrayCreateExpression (typeof(double[]),
z);
// All three fields are added together because Evaluate refers to all three by name.
members.Add (fieldX);
members.Add (fieldY);
members.Add (fieldK);
}
/// <summary>
/// A table needs no per-step, declaration or post statements. Everything it uses lives in the
/// fields that EmitTypeMembers adds.
/// </summary>
public override void EmitStatements (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
}
public override void EmitStatementsAt (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options, int index) {
}
public override void EmitDeclarations (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
}
public override void EmitPostStatements (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
}
/// <summary>
/// Returns the operand itself instead of a selector, so the block form of a table is whatever
/// operand it was created with.
/// </summary>
public override global::ExpressionTree.Operand ResolveBlock () {
return this.operand;
}
/// <summary>
/// An unbound table and one bound to a non-initial context print the same way. Only an initial
/// context adds the "init (...)" wrapper.
/// </summary>
public override String ToString() {
 if (this.context == null) {
 return global::BlockExpressions.TableText.Format (this.xs, this.ys);
 }
 if (this.context.IsInitial ()) {
 return "init (" + global::BlockExpressions.TableText.Format (this.xs, this.ys) + ")";
 }
 return global::BlockExpressions.TableText.Format (this.xs, this.ys);
}
protected partial class TableFunctionExpression : global::Translation.FunctionExpressionBase, global::d.IArrayEvaluator, global::CodeExpressions.ValueExpression {
		private global::StreamAndUnlinkExpressions.TableFunction owner;
public TableFunctionExpression (TableFunction owner) {
 this.owner = owner;
}
/// <summary>
/// Rejects any call that does not have exactly one argument, throwing a TableException that names
/// the owning table. Zero or two arguments both fail here.
/// </summary>
public virtual CodeExpression Evaluate (global::ExpressionCompilation.ArgumentExpression[] arguments) {
 if (!(arguments.Length == 1)) {
 throw new global::d.TableException (this.owner, "The table function must have one scalar parameter");
 }
 CodeThisReferenceExpression self = new CodeThisReferenceExpression ();
 // These names must match the ones EmitTypeMembers builds from the same context index. If they
 // differ, the generated code refers to fields that do not exist.
 CodeExpression tableX = new CodeFieldReferenceExpression (self, "tableX" + this.owner.context.GetIndex().ToString());
 CodeExpression tableY = new CodeFieldReferenceExpression (self, "tableY" + this.owner.context.GetIndex().ToString());
 CodeExpression tableK = new CodeFieldReferenceExpression (self, "tableK" + this.owner.context.GetIndex().ToString());
 // Emits a static call to BuiltInFunctions.Interpolate with the three table fields followed by the
 // argument's own built expression, in the order X, Y, K, input.
 return new CodeMethodInvokeExpression (
new CodeTypeReferenceExpression (
typeof(RenreNex.Lang.Simulations.Utils.BuiltInFunctions)),
	"Interpolate",
	new CodeExpression[] { tableX, tableY, tableK, arguments[0].BuildExpression () });
}
/// <summary>
/// Give access to the X and Y fields through the same naming rule, so other code can reach the raw
/// table data. No builder is offered for K.
/// </summary>
public virtual CodeExpression BuildXExpression () {
 return new CodeFieldReferenceExpression (new CodeThisReferenceExpression (), "tableX" + this.owner.context.GetIndex().ToString());
}
public virtual CodeExpression BuildYExpression () {
 return new CodeFieldReferenceExpression (new CodeThisReferenceExpression (), "tableY" + this.owner.context.GetIndex().ToString());
}
}
	}
	public partial class StreamTake : global::Translation.ComputationBase {
		/// <summary>
		/// The number of items to take. Its shape must be an integer for the node to type-check.
		/// </summary>
		private global::ExpressionTree.Operand count;
		private global::ExpressionTree.Operand stream;
		private global::ExpressionSemantics.EvalContext context;
protected StreamTake (global::ExpressionSemantics.EvalContext context, global::ExpressionTree.Operand stream, global::ExpressionTree.Operand count) {
 this.context = context;
 this.stream = stream;
 this.count = count;
}
public StreamTake (global::ExpressionTree.Operand stream, global::ExpressionTree.Operand count) {
 this.context = null;
 this.stream = stream;
 this.count = count;
}
/// <summary>
/// Ignores both operands and copies an App.Translation.EmptyStream into the given context as the
/// default node.
/// </summary>
public override global::ExpressionTree.ExpressionNode Generate (global::ExpressionSemantics.EvalContext context) {
 return new global::App.Translation.EmptyStream ()
.CopyIntoSpace (context);
}
public override global::ExpressionTree.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext context) {
 // Translates both operands into the context, stream first and then count, and binds the new node
 // to that context.
 return new StreamTake (context, this.stream.TranslateDirect (context), this.count.TranslateDirect (context));
}
/// <summary>
/// Lenient shape rule: the result has the stream's own shape when the count is an integer, and
/// otherwise ComputationNothing's shape, which signals failure without throwing.
/// </summary>
private global::ExpressionSemantics.ActionShape InferShape (global::ExpressionSemantics.ActionShape streamShape, global::ExpressionSemantics.ActionShape countShape) {
 if (global::ExpressionSemantics.ActionShape.IsStream (streamShape) && global::ExpressionSemantics.ActionShape.IsInt (countShape)) {
 return streamShape;
 }
 else {
 return global::ExpressionTree.ComputationNothing.Shape;
 }
}
/// <summary>
/// Checks the stream first. If the first argument is a stream but the count is not an integer, the
/// error points at the count. In every other failing case it points at the stream, so an int stream
/// with an int count reports "Expected the first argument to be a stream".
/// </summary>
private global::ExpressionSemantics.ActionShape CheckShape (global::ExpressionSemantics.ActionShape streamShape, global::ExpressionSemantics.ActionShape countShape) {
 if (global::ExpressionSemantics.ActionShape.IsStream (streamShape) && global::ExpressionSemantics.ActionShape.IsInt (countShape)) {
 return streamShape;
 }
 else {
 if (global::ExpressionSemantics.ActionShape.IsStream (streamShape)) {
 throw new global::ExpressionCompilation.CompilationError (this.count, "Expected the second argument to be an integer count");
 }
 throw new global::ExpressionCompilation.CompilationError (this.stream, "Expected the first argument to be a stream");
 }
}
public override global::ExpressionSemantics.TypeRef ResolveTargetEntity () {
 return new global::ExpressionSemantics.TypeRef (this.InferShape (this.stream.ResultKind ().GetShape (), this.count.ResultKind ().GetShape ()));
}
public override global::ExpressionSemantics.TypeRef ResolveSourceEntity () {
 return new global::ExpressionSemantics.TypeRef (this.CheckShape (this.stream.RequireKind ().GetShape (), this.count.RequireKind ().GetShape ()));
}
/// <summary>
/// Nests two binds: the stream is bound as s, then the count as n inside it, and the innermost
/// function returns TakeStream(s, n). Doubled braces become literal braces.
/// </summary>
public override string BuildBindScript (string scope) {
 return string.Format ("simulation.Bind({0}, function(s) {{\n  return simulation.Bind({1}, function(n) {{\n    return simulation.Return (TranslationOptionModule.TakeStream(s, n));\n  }})\n}})", this.stream.ToScript (scope), this.count.ToScript (scope));
}
public override global::CodeExpressions.ValueExpression CreateExpression () {
return new StreamTakeExpression (this);
}
public override global::CodeExpressions.ValueExpression CreateExpression (global::System.CodeDom.CodeExpression[] arguments) {
return new StreamTakeExpression (this, arguments);
}
/// <summary>
/// StreamTake adds no members or statements. Its whole CodeDom form comes from
/// StreamTakeExpression.
/// </summary>
public override void EmitTypeMembers (global::System.CodeDom.CodeTypeMemberCollection members, global::ExpressionSemantics.GenOptions options) {
}
public override void EmitStatements (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
}
public override void EmitStatementsAt (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options, int index) {
}
public override void EmitDeclarations (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
}
public override void EmitPostStatements (global::System.CodeDom.CodeStatementCollection statements, global::ExpressionSemantics.GenOptions options) {
}
/// <summary>
/// An unbound node or one in a non-initial context becomes a StreamTakeOperation over both
/// operands. Only an initial context yields an F.EmptyStream instance.
/// </summary>
public override global::ExpressionTree.Operand ResolveBlock () {
 if (this.context == null || !this.context.IsInitial ()) {
 return new global::BlockExpressions.StreamTakeOperation (this.stream, this.count);
 }
return new global::F.EmptyStream ();
}
public override String ToString() {
 return "Stream.take(" + this.stream + ", " + this.count + ")";
}
protected partial class StreamTakeExpression : global::d.IEmptyStream, global::CodeExpressions.ValueExpression {
		/// <summary>
		/// Holds the count operand's code expression, cast to ArgumentExpression when the
		/// expression is created.
		/// </summary>
		private global::ExpressionCompilation.ArgumentExpression Count;
public StreamTakeExpression (StreamTake owner) {
 // The casts run in the constructor, so an operand whose code expression has a different runtime
 // type throws InvalidCastException here, before any code is built.
 this.Source = (global::d.IEmptyStream)owner.stream.CreateCodeExpression ();
 this.Count = (global::ExpressionCompilation.ArgumentExpression)owner.count.CreateCodeExpression ();
}
public StreamTakeExpression (StreamTake owner, global::System.CodeDom.CodeExpression[] arguments) {
 // The same argument array is handed to both operands when their code expressions are created.
 this.Source = (global::d.IEmptyStream)owner.stream.CreateCodeExpression (arguments);
 this.Count = (global::ExpressionCompilation.ArgumentExpression)owner.count.CreateCodeExpression (arguments);
}
/// <summary>
/// Hands the stream and count expressions captured in the constructor to
/// ExpressionFactory.TakeStream.
/// </summary>
public virtual global::System.CodeDom.CodeExpression BuildExpression () { return global::d.ExpressionFactory.TakeStream (this.Source, this.Count);}
}
	}
}
