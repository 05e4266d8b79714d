using System;

namespace Models
{
  /// <summary>
  /// The arguments of a change of a set of entries: the entry added or removed.
  /// </summary>
  public class StateChange : EventArgs
  {
    internal object item;

    public StateChange(object item)
    {
      this.item = item;
    }

    public object Item
    {
      get { return item; }
    }
  }

  public delegate void ChangeDelegate(object sender, StateChange e);
}
