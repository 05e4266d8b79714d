/*
 * Wraps one operand expression as a compute node that binds the operand and advances it. Prepend
 * ties a new node to an output unit by taking the operand's Gradient for that unit. Append drops
 * this node and starts a fresh ExpressionBuilder instead. Type queries read the operand's options.
 * Code generation goes through a nested emitter that passes the operand's generated expression to
 * ArrayTimePointHoldGenerator. The Emit hooks are empty, so the node adds no members or statements
 * of its own.
 */
namespace App.Translation
{
    using Core = global::Core;
    using ModelGraph = global::ModelGraph;
public class AdvanceBlock : App.CodeGeneration.ComputeNodeBase {
  private readonly ModelGraph.DataUnit outArg;
  private readonly CodeDomAdapters.Expression op0;

  protected AdvanceBlock(ModelGraph.DataUnit outArg, CodeDomAdapters.Expression op0) {
    this.outArg = outArg;
    this.op0 = op0;
  }

  /// <summary>
  /// With no output unit, GetStatements always returns AdvanceBlockTerm, because the init-unit
  /// check needs a non-null outArg.
  /// </summary>
  public AdvanceBlock(CodeDomAdapters.Expression op0) {
    this.outArg = null;
    this.op0 = op0;
  }

  public override CodeDomAdapters.CodeGenerator Append(ModelGraph.DataUnit prm) {
    return new App.Blocks.ExpressionBuilder().Append(prm);
  }

  public override CodeDomAdapters.CodeGenerator Prepend(ModelGraph.DataUnit prm) {
    return new AdvanceBlock(prm, this.op0.Gradient(prm));
  }

  private ModelGraph.TypeMask ResolveMask(ModelGraph.TypeMask ts)
  {
    // Optional operand types map to TaggedOptional. Any other type is replaced by the
    // CounterDefaults.a mask instead of being rejected.
    return ModelGraph.TypeMask.IsOptional(ts) ? ModelGraph.TypeMask.TaggedOptional : CodeDomAdapters.CounterDefaults.a;
  }
  
  private ModelGraph.TypeMask RequireScalarMask(ModelGraph.TypeMask ts)
  {
    // Unlike ResolveMask, a non-optional operand type is an error here: the throw expression
    // raises InvalidTermException, naming op0.
    return ModelGraph.TypeMask.IsOptional(ts) ? ModelGraph.TypeMask.TaggedOptional : throw new CacheMetricExpressions.InvalidTermException(this.op0, "Expected a scalar expression");
  }

  public override ModelGraph.Marker ToDescriptor() {
    return new ModelGraph.Marker(this.ResolveMask(this.op0.Simplify().Options()));
  }

  public override ModelGraph.Marker ToReference() {
    return new ModelGraph.Marker(this.RequireScalarMask(this.op0.Normalize().Options()));
  }

  public override string Translate(string prm) {
    // Doubled braces are literal braces for string.Format. If op0.Describe(prm) gives "x", the
    // text starts "simulation.Bind(x, function(d) {", then has the return line, and ends with
    // "})".
    return string.Format("simulation.Bind({0}, function(d) {{\n  return simulation.Return (TranslationOptionModule.AdvanceBlock(d));\n}})", this.op0.Describe(prm));
  }

  public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes c) {
    return new AdvanceBlock.AdvanceBlockEmitter(this, c);
  }

  public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes c, System.CodeDom.CodeExpression[] eps) {
    return new AdvanceBlock.AdvanceBlockEmitter(this, c, eps);
  }

  public override void EmitMember(System.CodeDom.CodeTypeMemberCollection members, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
  {
  }

  public override void EmitStatements(System.CodeDom.CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
  {
  }

  public override void EmitStatementsAt(System.CodeDom.CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options, int times)
  {
  }

  public override void EmitInitialization(System.CodeDom.CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
  {
  }

  public override void EmitFinalization(System.CodeDom.CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
  {
  }

  public override CodeDomAdapters.Expression GetStatements() {
    // An output unit that is an init unit gets an IdentityBlock in place of the advance term.
    return this.outArg != null && this.outArg.IsInitUnit() ? new App.Facility.IdentityBlock() : new App.Evaluation.AdvanceBlockTerm(this.op0);
  }

  public override string ToString() {
    // A null op0 concatenates as empty text, giving "Block.advance ()".
    return "Block.advance (" + this.op0?.ToString() + ")";
  }

  protected class AdvanceBlockEmitter : CacheMetricExpressions.ISubtractOperator, Core.ICodeGenerator
  {
    private global::CacheMetricExpressions.IRoundOperator A;
    public AdvanceBlockEmitter(AdvanceBlock activity, ModelGraph.SimulationCodeTypes ts)
    {
      // The cast goes through object, so it compiles for any generator type. It throws
      // InvalidCastException if the operand's generator does not implement IRoundOperator.
      this.A = (CacheMetricExpressions.IRoundOperator) (object) activity.op0.CreateExpression(ts);
    }

    public AdvanceBlockEmitter(AdvanceBlock activity, ModelGraph.SimulationCodeTypes ts, System.CodeDom.CodeExpression[] eps)
    {
      this.A = (CacheMetricExpressions.IRoundOperator) (object) activity.op0.CreateIndexedExpression(ts, eps);
    }

    public virtual System.CodeDom.CodeExpression Render(ModelGraph.SimulationCodeTypes ts)
    {
      return App.Generators.ArrayTimePointHoldGenerator.Generate(ts, this.A);
    }
  }
}
}
