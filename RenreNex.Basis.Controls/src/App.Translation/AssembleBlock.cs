/*
 * Turns one operand expression into a compute node that binds the operand and assembles it.
 * Prepend makes a new node tied to an output unit, using the operand's Gradient for that unit.
 * Append ignores this node and starts from a new ExpressionBuilder. Descriptor and reference types
 * come from the operand's simplified or normalized options. Code generation is delegated to a
 * nested emitter that hands the operand's expression to ArrayTimePointReturnGenerator. The Emit
 * hooks do nothing, so every statement comes from the operand or from GetStatements.
 */
namespace App.Translation
{
    using Core = global::Core;
    using ModelGraph = global::ModelGraph;
public class AssembleBlock : App.CodeGeneration.ComputeNodeBase
{
  private readonly ModelGraph.DataUnit outArg;
  private readonly CodeDomAdapters.Expression op0;

  protected AssembleBlock(ModelGraph.DataUnit outArg, CodeDomAdapters.Expression op0)
  {
    this.outArg = outArg;
    this.op0 = op0;
  }

  public AssembleBlock(CodeDomAdapters.Expression op0)
  {
    // Nodes built this way have no output unit, so GetStatements can only yield AssembleBlockTerm
    // for them.
    this.outArg = null;
    this.op0 = op0;
  }

  public override CodeDomAdapters.CodeGenerator Append(ModelGraph.DataUnit prm)
  {
    return new App.Blocks.ExpressionBuilder().Append(prm);
  }

  public override CodeDomAdapters.CodeGenerator Prepend(ModelGraph.DataUnit prm)
  {
    return new AssembleBlock(prm, this.op0.Gradient(prm));
  }

  private ModelGraph.TypeMask ResolveMask(ModelGraph.TypeMask ts)
  {
    // TaggedOptional is kept for optional operand types. Every other type silently becomes
    // CounterDefaults.a.
    return ModelGraph.TypeMask.IsOptional(ts) ? ModelGraph.TypeMask.TaggedOptional : CodeDomAdapters.CounterDefaults.a;
  }
  
  private ModelGraph.TypeMask RequireScalarMask(ModelGraph.TypeMask ts)
  {
    // Here a non-optional type is rejected: InvalidTermException is thrown with op0 and the scalar
    // message.
    return ModelGraph.TypeMask.IsOptional(ts) ? ModelGraph.TypeMask.TaggedOptional : throw new CacheMetricExpressions.InvalidTermException(this.op0, "Expected a scalar expression");
  }

  public override ModelGraph.Marker ToDescriptor() {
    return new ModelGraph.Marker(this.ResolveMask(this.op0.Simplify().Options()));
  }

  public override ModelGraph.Marker ToReference() {
    return new ModelGraph.Marker(this.RequireScalarMask(this.op0.Normalize().Options()));
  }

  public override string Translate(string prm) {
    // For an operand described as "y", the output is "simulation.Bind(y, function(d) {", a line
    // returning TranslationOptionModule.AssembleBlock(d), then "})". The doubled braces escape
    // string.Format.
    return string.Format("simulation.Bind({0}, function(d) {{\n  return simulation.Return (TranslationOptionModule.AssembleBlock(d));\n}})", this.op0.Describe(prm));
  }

  public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes c) {
    return new AssembleBlock.AssembleBlockEmitter(this, c);
  }

  public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes c, System.CodeDom.CodeExpression[] eps) {
    return new AssembleBlock.AssembleBlockEmitter(this, c, eps);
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
    // If the output unit is an init unit, the node is replaced by IdentityBlock. Otherwise the
    // operand is wrapped in AssembleBlockTerm.
    return this.outArg != null && this.outArg.IsInitUnit() ? new App.Facility.IdentityBlock() : new App.Evaluation.AssembleBlockTerm(this.op0);
  }

  public override string ToString() {
    // Unlike the advance form, there is no space before the parenthesis. A null op0 prints as
    // "Block.assemble()".
    return "Block.assemble(" + this.op0?.ToString() + ")";
  }

  protected class AssembleBlockEmitter : CacheMetricExpressions.ISubtractOperator, Core.ICodeGenerator
  {
    private global::CacheMetricExpressions.IRoundOperator A;
    public AssembleBlockEmitter(AssembleBlock activity, ModelGraph.SimulationCodeTypes ts)
    {
      // The operand's generator is cast through object to IRoundOperator. The cast fails at
      // construction if the generator lacks that interface.
      this.A = (CacheMetricExpressions.IRoundOperator) (object) activity.op0.CreateExpression(ts);
    }

    public AssembleBlockEmitter(AssembleBlock activity, ModelGraph.SimulationCodeTypes ts, System.CodeDom.CodeExpression[] eps)
    {
      this.A = (CacheMetricExpressions.IRoundOperator) (object) activity.op0.CreateIndexedExpression(ts, eps);
    }

    public virtual System.CodeDom.CodeExpression Render(ModelGraph.SimulationCodeTypes ts)
    {
      return App.Generators.ArrayTimePointReturnGenerator.Generate(ts, this.A);
    }
  }
}
}
