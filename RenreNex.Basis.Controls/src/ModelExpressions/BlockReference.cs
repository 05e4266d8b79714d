/*
 * Refers to a child unit of a scope, found by key when one was given and by name otherwise. The
 * unit is returned as an expression, and it is also registered as an input of the requesting unit.
 * Derivative uses the child's init unit, while Gradient uses the child itself.
 */
namespace ModelExpressions
{
public class BlockReference : App.Expressions.ComputationFunction {
  protected readonly ModelGraph.UnitKey key;
  protected readonly string name;

  public BlockReference(ModelGraph.UnitKey key) {
    this.key = key;
    this.name = null;
  }
  public BlockReference(string name) {
    this.key = null;
    this.name = name;
  }
  /// <summary>
  /// Subclasses can override this to choose the scope that is searched. By default, the requesting
  /// unit's own context is used.
  /// </summary>
  protected virtual ModelGraph.ChangeArgs ResolveScope(ModelGraph.ChangeArgs context) {
    return context;
  }
  protected virtual CodeDomAdapters.Expression CreateTransfer(ModelGraph.DataUnit unit, ModelGraph.DataUnit value) {
    // The choice depends on the target's context, not the requester's: a SubstitutingScope yields
    // SystemVariable.
    return unit.GetContext() is App.Expressions.SubstitutingScope ? new SystemVariable(value) : new App.Facility.InstanceExpression(value);
  }

  public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit unit) {
    ModelGraph.ChangeArgs context = this.ResolveScope(unit.GetContext());
    ModelGraph.DataUnit target = this.key == null ? context.Children().Find(this.name) : context.Children().Find(this.key);
    ModelGraph.DataUnit valueArg = target.GetInitUnit();
    unit.GetInputs().AddUnit(valueArg);
    return this.CreateTransfer(target, valueArg);
  }

  public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit unit) {
    ModelGraph.ChangeArgs context = this.ResolveScope(unit.GetContext());
    ModelGraph.DataUnit valueArg = this.key == null ? context.Children().Find(this.name) : context.Children().Find(this.key);
    ModelGraph.DataUnit target = valueArg;
    unit.GetInputs().AddUnit(valueArg);
    return this.CreateTransfer(target, valueArg);
  }

  public override string ToString() {
    return this.key == null ? this.name : this.key.ToString();
  }

  public override bool Equals(object obj) {
    BlockReference idBlockByName = obj as BlockReference;
    // Keys compare by reference and names by string equality. Any object that is not a
    // BlockReference falls back to base.Equals.
    return idBlockByName != null ? object.ReferenceEquals(key, idBlockByName.key) && this.name == idBlockByName.name : base.Equals(obj);
  }

  public override int GetHashCode() {
    // A null field contributes 0, so a key-only reference hashes as its key and a name-only one as
    // its name.
    return (this.key != null ? this.key.GetHashCode() : 0) ^ (this.name != null ? this.name.GetHashCode() : 0);
  }
}
}
