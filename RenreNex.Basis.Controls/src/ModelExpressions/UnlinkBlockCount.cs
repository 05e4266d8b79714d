/*
 * Expands an unlink-a-count expression into uniquely named timer, delay, transact and calculation
 * nodes. It then assigns the chain, a BlockInvoker for the target, and the count to their argument
 * units. A single ComputeNodes.UnlinkBlockN reads those units. It is stored in the value unit and,
 * wrapped in NoOpUnlinkBlock, in the entity unit, and the returned MapReference points at the
 * value unit.
 */
namespace ModelExpressions
{
public class UnlinkBlockCount : App.Expressions.ComputationFunction {
  private static long counter = 1L;
  private readonly CodeDomAdapters.Expression block;
  private readonly CodeDomAdapters.Expression target;
  private readonly CodeDomAdapters.Expression count;

  public UnlinkBlockCount(CodeDomAdapters.Expression block, CodeDomAdapters.Expression target, CodeDomAdapters.Expression count) {
    this.block = block;
    this.target = target;
    this.count = count;
  }
  public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit) {
    // Derivatives do not depend on the operands and come straight from IdentityBlock.
    return new App.Facility.IdentityBlock().Derivative(unit);
  }
  public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit) {
    ModelGraph.ChangeArgs context = unit.GetContext();
    string name = "(unlink-block-n-";
    long id = counter;
    // Each Gradient call takes the next value of the static counter, giving names
    // "(unlink-block-n-1)", "(unlink-block-n-2)" and so on across all instances.
    ++counter;
    CodeDomAdapters.ChangeNotice bodyActivity = new Models.TimerNode(context, name + id.ToString() + ")");
    // The delay node belongs to the unit's context, with bodyActivity's path used only for its
    // name.
    CodeDomAdapters.ChangeNotice subactivity = new Models.ResultNode(unit.GetContext(), bodyActivity.FullPath() + ".(delay)");
    CodeDomAdapters.ChangeNotice delayActivity = new App.Expressions.TransactScope(subactivity, subactivity.FullPath() + ".(transact)");
    Models.ExprNode eventActivity = new Models.ExprNode(subactivity, subactivity.FullPath() + ".(calc-transact)");
    ModelGraph.DataUnit valueArg = bodyActivity.Value().Lookup("(value)");
    ModelGraph.DataUnit chainArg = delayActivity.Value().Lookup("(link-chain)");
    ModelGraph.DataUnit blockArg = eventActivity.Value().Lookup("(block)");
    // The block and count units are both taken from the same calc-transact node.
    ModelGraph.DataUnit countArg = eventActivity.Value().Lookup("(count)");
    ModelGraph.DataUnit entityArg = bodyActivity.Value().Lookup("(entity)");
    unit.GetInputs().AddUnit(valueArg);
    ComputeNodes.UnlinkBlockN inputValue = new ComputeNodes.UnlinkBlockN(valueArg, chainArg, blockArg, countArg, entityArg);
    ComputeNodes.UnlinkBlockN.NoOpUnlinkBlock lazinessValue = new ComputeNodes.UnlinkBlockN.NoOpUnlinkBlock(inputValue);
    // The casts to CodeGenerator throw if the block or count expression is not a CodeGenerator.
    chainArg.SetValue((CodeDomAdapters.CodeGenerator)block);
    blockArg.SetValue((CodeDomAdapters.CodeGenerator)new Expressions.BlockInvoker(target));
    entityArg.SetValue(lazinessValue);
    countArg.SetValue((CodeDomAdapters.CodeGenerator)count);
    valueArg.SetValue(inputValue);
    return new Expressions.MapReference(valueArg);
  }
  public override string ToString() {
    // For block b, target t and count 3, this prints "Block.unlinkN(b, transfer(t), 3)".
    return "Block.unlinkN(" + block?.ToString () + ", transfer(" + target?.ToString () + "), " + count?.ToString () + ")";
  }
}
}
