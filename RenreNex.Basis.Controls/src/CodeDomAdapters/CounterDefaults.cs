/*
 * Three named mask objects, None, Error and Stop, flagged Marked. Every other static field is an
 * alias pointing at one of them, so reference comparisons between aliases such as Unknown and
 * Invalid succeed. ToString on an alias prints the target's name.
 */
using ModelGraph;

namespace CodeDomAdapters
{
  public class CounterDefaults : TypeMask
  {
  public static readonly CounterDefaults None = new CounterDefaults("None");
  public static readonly CounterDefaults Error = new CounterDefaults("Error");
  public static readonly CounterDefaults Stop = new CounterDefaults("Stop");

  /// <summary>
  /// The aliases must stay below the three instances: static fields initialize in textual order, so
  /// an alias declared earlier would be null.
  /// </summary>
  public static readonly CounterDefaults PrimaryMask = None;
  public static readonly CounterDefaults SecondaryMask = Stop;
  public static readonly CounterDefaults TertiaryMask = Error;
  public static readonly CounterDefaults Unknown = Error;
  public static readonly CounterDefaults Undefined = Error;
  public static readonly CounterDefaults Untyped = Error;
  public static readonly CounterDefaults Invalid = Error;
  public static readonly CounterDefaults Empty = None;
  public static readonly CounterDefaults EmptyMask = None;
  public static readonly CounterDefaults Default = None;
  public static readonly CounterDefaults DefaultMask = None;
  public static readonly CounterDefaults Any = None;
  public static readonly CounterDefaults One = None;
  public static readonly CounterDefaults a = Error;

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
