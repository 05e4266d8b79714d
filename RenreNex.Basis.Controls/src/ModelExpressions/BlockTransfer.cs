namespace ModelExpressions
{
/// <summary>
/// The transfer of transacts to the specified block: <c>Block.transfer</c>. Each transfer has its
/// own block node "(transfer-block-N)" holding the value and the entity, and under its delay node a
/// transact scope holding the block it transfers to.
/// </summary>
public class BlockTransfer : App.Expressions.ComputationFunction {
  private static long counter = 1L;
  private readonly CodeDomAdapters.Expression target;

  public BlockTransfer(CodeDomAdapters.Expression target) {
    this.target = target;
  }
  /// <summary>
  /// Outside a transact the transfer is the identity block.
  /// </summary>
  public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit) {
    return new App.Facility.IdentityBlock().Derivative(unit);
  }
  public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit) {
    ModelGraph.ChangeArgs context = unit.GetContext();
    long id = counter;
    ++counter;
    CodeDomAdapters.ChangeNotice blockActivity = new Models.TimerNode(context, "(transfer-block-" + id.ToString() + ")");
    // The delay node hangs off the caller's context; only its name derives from the block node.
    CodeDomAdapters.ChangeNotice delayActivity = new Models.ResultNode(unit.GetContext(), blockActivity.FullPath() + ".(delay)");
    CodeDomAdapters.ChangeNotice transactActivity = new App.Expressions.TransactScope(delayActivity, delayActivity.FullPath() + ".(transact)");
    ModelGraph.DataUnit valueArg = blockActivity.Value().Lookup("(value)");
    ModelGraph.DataUnit blockArg = transactActivity.Value().Lookup("(block)");
    ModelGraph.DataUnit entityArg = blockActivity.Value().Lookup("(entity)");
    // Only the value is an input of the unit; the block and the entity are reached through the
    // transfer block.
    unit.GetInputs().AddUnit(valueArg);
    ComputeNodes.TransferBlock transfer = new ComputeNodes.TransferBlock(valueArg, blockArg, entityArg);
    ComputeNodes.TransferBlock.TransferEntityUnit entity = new ComputeNodes.TransferBlock.TransferEntityUnit(transfer);
    blockArg.SetValue((CodeDomAdapters.CodeGenerator)new Expressions.BlockInvoker(target));
    entityArg.SetValue(entity);
    // The value is assigned after all inputs it reads.
    valueArg.SetValue(transfer);
    return new Expressions.MapReference(valueArg);
  }
  public override string ToString() {
    return "Block.transfer (" + target + ")";
  }
}
}
