/*
 * Expands an unlink-by-predicate expression into a small graph of uniquely named nodes. It fills
 * their argument units with the chain, the transfer target, and the predicate, and returns a
 * reference to the resulting value unit. The named units "(value)", "(entity)", "(link-chain)",
 * "(block)" and "(pred)" are looked up on the new nodes. They are wired to one
 * ComputeNodes.UnlinkBlockByPredicate instance, and the value unit becomes an input of the
 * requesting unit.
 */
namespace ModelExpressions
{
public class UnlinkBlockByPredicate : App.Expressions.ComputationFunction {
  private static long counter = 1L;
  private readonly CodeDomAdapters.Expression block;
  private readonly CodeDomAdapters.Expression target;
  private readonly CodeDomAdapters.Expression predicate;

  public UnlinkBlockByPredicate(CodeDomAdapters.Expression block, CodeDomAdapters.Expression target, CodeDomAdapters.Expression predicate) {
    this.block = block;
    this.target = target;
    this.predicate = predicate;
  }
  public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit) {
    // The derivative ignores all three operands and is whatever IdentityBlock gives for the unit.
    return new App.Facility.IdentityBlock().Derivative(unit);
  }
  public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit) {
    ModelGraph.ChangeArgs context = unit.GetContext();
    string name = "(unlink-block-by-predicate-";
    long id = counter;
    // The static counter is shared by all instances, so every Gradient call gets a new suffix. The
    // first call builds "(unlink-block-by-predicate-1)", and the next uses 2.
    ++counter;
    CodeDomAdapters.ChangeNotice bodyActivity = new Models.TimerNode(context, name + id.ToString() + ")");
    // The delay node is created in the unit's context, not under bodyActivity. Only its name is
    // derived from bodyActivity's path.
    CodeDomAdapters.ChangeNotice subactivity = new Models.ResultNode(unit.GetContext(), bodyActivity.FullPath() + ".(delay)");
    CodeDomAdapters.ChangeNotice delayActivity = new App.Expressions.TransactScope(subactivity, subactivity.FullPath() + ".(transact)");
    CodeDomAdapters.ChangeNotice eventActivity = new Models.ExprNode(subactivity, subactivity.FullPath() + ".(calc-transact)");
    DefaultNode pairEventActivity = new DefaultNode(subactivity, subactivity.FullPath() + ".(calc-transact-pair)");
    ModelGraph.DataUnit valueArg = bodyActivity.Value().Lookup("(value)");
    ModelGraph.DataUnit chainArg = delayActivity.Value().Lookup("(link-chain)");
    ModelGraph.DataUnit blockArg = eventActivity.Value().Lookup("(block)");
    ModelGraph.DataUnit predArg = pairEventActivity.Value().Lookup("(pred)");
    ModelGraph.DataUnit entityArg = bodyActivity.Value().Lookup("(entity)");
    unit.GetInputs().AddUnit(valueArg);
    ComputeNodes.UnlinkBlockByPredicate inputValue = new ComputeNodes.UnlinkBlockByPredicate(valueArg, chainArg, blockArg, predArg, entityArg);
    ComputeNodes.UnlinkBlockByPredicate.UnlinkBlockEntity lazinessValue = new ComputeNodes.UnlinkBlockByPredicate.UnlinkBlockEntity(inputValue);
    // The operands are cast to CodeGenerator. This throws InvalidCastException if an operand
    // expression is not one.
    chainArg.SetValue((CodeDomAdapters.CodeGenerator)block);
    blockArg.SetValue((CodeDomAdapters.CodeGenerator)new Expressions.BlockInvoker(target));
    // The entity unit holds the UnlinkBlockEntity wrapper around the same compute node that
    // valueArg receives, so both units refer to one instance.
    entityArg.SetValue(lazinessValue);
    predArg.SetValue((CodeDomAdapters.CodeGenerator)predicate);
    valueArg.SetValue(inputValue);
    return new Expressions.MapReference(valueArg);
  }
  public override string ToString() {
    // With operands b, t and p, this prints "Block.unlink(b, transfer(t) if p)".
    return "Block.unlink(" + block?.ToString () + ", transfer(" + target?.ToString () + ") if " + predicate?.ToString () + ")";
  }
}
}
