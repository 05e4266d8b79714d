using Interaction;

namespace Documents
{
  /// <summary>
  /// Holds the store of one layer of the canvas models.
  /// </summary>
  public class Holder<T>
  {
    internal IStore<T> store;

    public Holder(IStore<T> store)
    {
      this.store = store;
    }

    public IStore<T> Store()
    {
      return this.store;
    }
  }
}
