using Core2;

namespace CodeDomAdapters
{
  /// <summary>
  /// Three fixed marker values. The private constructor makes these the only instances, so compare
  /// them by reference.
  /// </summary>
  public class CounterDefaults : TypeMask
  {
  public static readonly CounterDefaults None = new CounterDefaults("None");
  public static readonly CounterDefaults Error = new CounterDefaults("Error");
  public static readonly CounterDefaults Stop = new CounterDefaults("Stop");

  private string name;

  private CounterDefaults(string name) : base(MaskFlags.Marked)
  {
    this.name = name;
  }

  public override string ToString()
  {
    return name;
  }
  }
}
