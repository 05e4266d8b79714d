namespace App.Events
{
  public abstract partial class RelationFunctor {
    /// <summary>
    /// The direction that the relation type carries nodes along.
    /// </summary>
    public RelationDirection Direction {
      get {
        return RelationDirection.Of(this.GetKey());
      }
    }
  }
}
