/*
 * Represents a relation as one of four cases (by key, by name, by path, by range), each carrying a
 * RelationType and a label string. The case is held as an integer tag from 0 to 3, set by each
 * nested class constructor. The constructors are internal, so code outside the assembly builds
 * values through the New* factories, and the Is* flags and Key read the tag. GetKey and GetLabel
 * switch on the tag to read fields from the concrete case, and every equality, ordering and
 * hashing member goes through those two accessors. Values order first by tag, then by key, then by
 * ordinal label.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace App.Events;

[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public abstract partial class RelationFunctor : IEquatable<RelationFunctor>, IStructuralEquatable, IComparable<RelationFunctor>, IComparable, IStructuralComparable {
  /// <summary>
  /// Case number fixed at construction: 0 ByKey, 1 ByName, 2 ByPath, 3 ByRange. It decides how
  /// GetKey and GetLabel cast this and is the first sort key.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly int TagValue;
  /// <summary>
  /// Each nested case class passes its own fixed tag here. DynamicDependency keeps this type's
  /// fields, properties and nested types from being trimmed.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RelationFunctor))]
  [DebuggerNonUserCode]
  internal RelationFunctor(int tag) {
    TagValue = tag;
  }
  [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
  [DebuggerNonUserCode]
  public static RelationFunctor NewByKey(RelationType key, string label) {
    return new ByKey(key, label);
  }
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsByKey {
    [DebuggerNonUserCode]
    get {
      // Key returns the tag, so this is true only for a value built as a ByKey case.
      return Key == 0;
    }
  }
  [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
  [DebuggerNonUserCode]
  public static RelationFunctor NewByName(RelationType key, string label) {
    return new ByName(key, label);
  }
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsByName {
    [DebuggerNonUserCode]
    get {
      return Key == 1;
    }
  }
  [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
  [DebuggerNonUserCode]
  public static RelationFunctor NewByPath(RelationType key, string label) {
    return new ByPath(key, label);
  }
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsByPath {
    [DebuggerNonUserCode]
    get {
      return Key == 2;
    }
  }
  [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
  [DebuggerNonUserCode]
  public static RelationFunctor NewByRange(RelationType key, string label) {
    return new ByRange(key, label);
  }
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsByRange {
    [DebuggerNonUserCode]
    get {
      return Key == 3;
    }
  }
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Key {
    [DebuggerNonUserCode]
    get {
      return TagValue;
    }
  }
  [SpecialName, DebuggerNonUserCode]
  internal object __DebugDisplay() {
    // Runs this value through the F# printf %A structured formatter. The DebuggerDisplay
    // attributes on this class and its cases use the result.
    return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RelationFunctor, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
  }
  override public string ToString() {
    return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RelationFunctor, string>, Unit, string, string, RelationFunctor>("%+A")).Invoke(this);
  }
  /// <summary>
  /// A null other sorts before this value, so the method returns 1. Otherwise it compares tags,
  /// then keys with the generic comparer, then labels.
  /// </summary>
  public int CompareTo(RelationFunctor other) {
    if ((object)other == null) {
      return 1;
    }
    int thisTag = TagValue;
    int otherTag = other.TagValue;
    if (thisTag != otherTag) {
      // Tags lie in 0 to 3, so the difference cannot overflow. A ByKey against a ByRange gives 0 -
      // 3 = -3, and only the sign carries meaning.
      return thisTag - otherTag;
    }
    int result = GetKey().CompareTo(other.GetKey(), LanguagePrimitives.GenericComparer);
    if (result != 0) {
      return result;
    }
    // Compares char codes without culture rules; a null label sorts before any non-null one.
    return string.CompareOrdinal(GetLabel(), other.GetLabel());
  }
  public int CompareTo(object obj) {
    // The cast throws InvalidCastException for an object of another type. A null obj casts to null
    // and yields 1.
    return CompareTo((RelationFunctor)obj);
  }
  /// <summary>
  /// Same order as the typed CompareTo, but the supplied comparer is used for the key step. The
  /// label step stays ordinal whatever comparer is passed.
  /// </summary>
  public int CompareTo(object obj, IComparer comparer) {
    RelationFunctor other = (RelationFunctor)obj;
    if ((object)other == null) {
      return 1;
    }
    int thisTag = TagValue;
    int otherTag = other.TagValue;
    if (thisTag != otherTag) {
      return thisTag - otherTag;
    }
    int result = GetKey().CompareTo(other.GetKey(), comparer);
    if (result != 0) {
      return result;
    }
    return string.CompareOrdinal(GetLabel(), other.GetLabel());
  }
  /// <summary>
  /// Mixes tag, then label, then key. Each step adds the new part's hash and a constant to (hash
  /// &lt;&lt; 6) + (hash &gt;&gt; 2) of the running value. For tag 2 that term is 128 + 0 = 128.
  /// Additions wrap on overflow in the default unchecked context.
  /// </summary>
  public int GetHashCode(IEqualityComparer comparer) {
    int hash = TagValue;
    string label = GetLabel();
    int labelHash;
    if (label == null) {
      labelHash = 0;
    } else {
      // The label is hashed with string.GetHashCode, not the comparer, which matches the ordinal
      // string.Equals used by the equality members.
      labelHash = label.GetHashCode();
    }
    hash = (-1640531527) + ((labelHash + ((hash << 6) + (hash >> 2))));
    // Only the key's hash receives the comparer passed in.
    hash = (-1640531527) + ((GetKey().GetHashCode(comparer) + ((hash << 6) + (hash >> 2))));
    return hash;
  }
  [DebuggerNonUserCode]
  public override sealed int GetHashCode() {
    // Sealed, so every case hashes through the comparer overload with the generic comparer.
    return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }
  /// <summary>
  /// Returns true only when tag, key and label all match. The key is checked through EqualsWith and
  /// the supplied comparer, and the label through string.Equals, where two null labels count as
  /// equal. A null other gives false.
  /// </summary>
  public bool StructurallyEquals(RelationFunctor other, IEqualityComparer comparer) {
    if ((object)other == null) {
      return false;
    }
    if (TagValue != other.TagValue) {
      return false;
    }
    if (GetKey().EqualsWith(other.GetKey(), comparer)) {
      return string.Equals(GetLabel(), other.GetLabel());
    }
    return false;
  }
  public bool Equals(object obj, IEqualityComparer comparer) {
    RelationFunctor self = this;
    // A null obj or an object of another type makes as return null, so the result is false rather
    // than an exception.
    RelationFunctor other = obj as RelationFunctor;
    if ((object)other != null) {
      return self.StructurallyEquals(other, comparer);
    }
    return false;
  }
  [SpecialName]
  public RelationType GetKey() {
    // Downcasts this to the case class named by the tag and reads its key field; the default arm
    // handles tag 0. Each case constructor sets the tag and the class together, which keeps these
    // casts consistent.
    switch (TagValue) {
      case 1:
        return ((ByName)(object)this).KeyItem;
      case 2:
        return ((ByPath)(object)this).KeyItem;
      case 3:
        return ((ByRange)(object)this).KeyItem;
      default:
        return ((ByKey)(object)this).KeyItem;
    }
  }
  [SpecialName]
  public string GetLabel() {
    // Same tag dispatch as GetKey, returning the label field. The label may be null, because the
    // factories store it as given.
    switch (TagValue) {
      case 1:
        return ((ByName)(object)this).LabelText;
      case 2:
        return ((ByPath)(object)this).LabelText;
      case 3:
        return ((ByRange)(object)this).LabelText;
      default:
        return ((ByKey)(object)this).LabelText;
    }
  }
  public static bool operator ==(RelationFunctor left, RelationFunctor right) {
    // Two null references are equal, and a null left side equals only null. A null right side
    // reaches StructurallyEquals, which returns false.
    if ((object)left == null) {
      return (object)right == null;
    }
    return left.StructurallyEquals(right, LanguagePrimitives.GenericEqualityComparer);
  }
  public static bool operator !=(RelationFunctor left, RelationFunctor right) {
    // Defined through ==, so the two operators cannot disagree.
    return !(left == right);
  }
  /// <summary>
  /// Same checks as StructurallyEquals, except the key is compared with its own Equals instead of a
  /// supplied comparer.
  /// </summary>
  public bool Equals(RelationFunctor other) {
    if ((object)other == null) {
      return false;
    }
    if (TagValue != other.TagValue) {
      return false;
    }
    if (GetKey().Equals(other.GetKey())) {
      return string.Equals(GetLabel(), other.GetLabel());
    }
    return false;
  }
  public override sealed bool Equals(object obj) {
    // Objects of other types and null become null here and compare unequal.
    RelationFunctor other = obj as RelationFunctor;
    if ((object)other != null) {
      return Equals(other);
    }
    return false;
  }
  [Serializable]
  [SpecialName]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [DebuggerTypeProxy(typeof(ByKeyDebugProxy))]
  public class ByKey : RelationFunctor {
    [DebuggerNonUserCode]
    internal ByKey(RelationType key, string label) : base(0) {
      KeyItem = key;
      LabelText = label;
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly RelationType KeyItem;
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
    public new RelationType Key {
      [DebuggerNonUserCode]
      get {
        return KeyItem;
      }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string LabelText;
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
    public new string IsByKey {
      [DebuggerNonUserCode]
      get {
        return LabelText;
      }
    }
  }
  [Serializable]
  [SpecialName]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [DebuggerTypeProxy(typeof(ByNameDebugProxy))]
  public class ByName : RelationFunctor {
    [DebuggerNonUserCode]
    internal ByName(RelationType key, string label) : base(1) {
      KeyItem = key;
      LabelText = label;
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly RelationType KeyItem;
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
    public new RelationType Key {
      [DebuggerNonUserCode]
      get {
        return KeyItem;
      }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string LabelText;
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
    public new string IsByKey {
      [DebuggerNonUserCode]
      get {
        return LabelText;
      }
    }
  }
  [Serializable]
  [SpecialName]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [DebuggerTypeProxy(typeof(ByPathDebugProxy))]
  public class ByPath : RelationFunctor {
    [DebuggerNonUserCode]
    internal ByPath(RelationType key, string label) : base(2) {
      KeyItem = key;
      LabelText = label;
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly RelationType KeyItem;
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
    public new RelationType Key {
      [DebuggerNonUserCode]
      get {
        return KeyItem;
      }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string LabelText;
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
    public new string IsByKey {
      [DebuggerNonUserCode]
      get {
        return LabelText;
      }
    }
  }
  [Serializable]
  [SpecialName]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [DebuggerTypeProxy(typeof(ByRangeDebugProxy))]
  public class ByRange : RelationFunctor {
    [DebuggerNonUserCode]
    internal ByRange(RelationType key, string label) : base(3) {
      KeyItem = key;
      LabelText = label;
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly RelationType KeyItem;
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
    public new RelationType Key {
      [DebuggerNonUserCode]
      get {
        return KeyItem;
      }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string LabelText;
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
    public new string IsByKey {
      [DebuggerNonUserCode]
      get {
        return LabelText;
      }
    }
  }
  [SpecialName]
  internal class ByKeyDebugProxy {
    [DebuggerNonUserCode]
    public ByKeyDebugProxy(ByKey value) {
      Case = value;
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ByKey Case;
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
    public RelationType Key {
      [DebuggerNonUserCode]
      get {
        return Case.KeyItem;
      }
    }
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
    public string Label {
      [DebuggerNonUserCode]
      get {
        return Case.LabelText;
      }
    }
  }
  [SpecialName]
  internal class ByNameDebugProxy {
    [DebuggerNonUserCode]
    public ByNameDebugProxy(ByName value) {
      Case = value;
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ByName Case;
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
    public RelationType Key {
      [DebuggerNonUserCode]
      get {
        return Case.KeyItem;
      }
    }
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
    public string Label {
      [DebuggerNonUserCode]
      get {
        return Case.LabelText;
      }
    }
  }
  [SpecialName]
  internal class ByPathDebugProxy {
    [DebuggerNonUserCode]
    public ByPathDebugProxy(ByPath value) {
      Case = value;
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ByPath Case;
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
    public RelationType Key {
      [DebuggerNonUserCode]
      get {
        return Case.KeyItem;
      }
    }
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
    public string Label {
      [DebuggerNonUserCode]
      get {
        return Case.LabelText;
      }
    }
  }
  [SpecialName]
  internal class ByRangeDebugProxy {
    [DebuggerNonUserCode]
    public ByRangeDebugProxy(ByRange value) {
      Case = value;
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ByRange Case;
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
    public RelationType Key {
      [DebuggerNonUserCode]
      get {
        return Case.KeyItem;
      }
    }
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
    public string Label {
      [DebuggerNonUserCode]
      get {
        return Case.LabelText;
      }
    }
  }
}
