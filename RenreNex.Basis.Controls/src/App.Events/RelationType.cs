/*
 * Defines a closed set of five relation kinds, each a shared instance told apart only by an
 * integer tag from 0 to 4, and a converter between those kinds and text labels. Equality, hashing
 * and ordering all look at the tag alone, so any two values of the same kind are interchangeable
 * and kinds sort in declaration order. The labels that ToLabel returns are the exact strings
 * FromLabel accepts, so converting a kind to its label and back returns the same shared instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;


namespace App.Events {
[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class RelationType : IEquatable<RelationType>, IStructuralEquatable, IComparable<RelationType>, IComparable, IStructuralComparable
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly int tag;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly RelationType CompositionCase = new RelationType(0);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly RelationType AggregationCase = new RelationType(1);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly RelationType AdditiveCase = new RelationType(2);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly RelationType AssociationCase = new RelationType(3);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly RelationType ReferenceCase = new RelationType(4);
  [DebuggerNonUserCode]
  [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static RelationType Composition => CompositionCase;
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsComposition => Tag == 0;
  [DebuggerNonUserCode]
  [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static RelationType Aggregation => AggregationCase;
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsAggregation => Tag == 1;
  [DebuggerNonUserCode]
  [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static RelationType Additive => AdditiveCase;
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsAdditive => Tag == 2;
  [DebuggerNonUserCode]
  [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static RelationType Association => AssociationCase;
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsAssociation => Tag == 3;
  [DebuggerNonUserCode]
  [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static RelationType Reference => ReferenceCase;
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsReference => Tag == 4;
  [DebuggerNonUserCode]
  internal RelationType(int tag)
  {
    this.tag = tag;
  }
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Tag => tag;
  [CompilerGenerated]
  [DebuggerNonUserCode]
  internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RelationType, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
  /// <summary>
  /// Uses the F# structured printer, so the text is the case name rather than the type name.
  /// </summary>
  public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RelationType, string>, Unit, string, string, RelationType>("%+A")).Invoke(this);
  public int CompareTo(RelationType obj) {
    if (this != null) {
      if (obj != null) {
        int thisTag = tag;
        int otherTag = obj.tag;
        if (thisTag==otherTag) {
          return 0;
        }
        // For the shared instances the tags lie in 0..4, so the subtraction stays small:
        // Aggregation (1) compared with Association (3) gives -2, meaning this value sorts first.
        return thisTag - otherTag;
      }
      // A non-null value sorts after null.
      return 1;
    }
    if (obj != null) {
      return -1;
    }
    return 0;
  }
  public int CompareTo(object obj) {
    // A non-RelationType argument makes the cast throw InvalidCastException; null casts to a null
    // RelationType and so yields 1.
    return CompareTo((RelationType)obj);
  }
  public int CompareTo(object obj, IComparer comp) {
    // The comparer argument is never consulted; ordering is by tag only, exactly as in the typed
    // overload.
    RelationType obj2 = (RelationType)obj;
    if (this != null) {
      if ((RelationType)obj != null) {
        int thisTag = tag;
        int otherTag = obj2.tag;
        if (thisTag==otherTag) {
          return 0;
        }
        return thisTag - otherTag;
      }
      return 1;
    }
    if ((RelationType)obj != null) {
      return -1;
    }
    return 0;
  }
  public int GetHashCode(IEqualityComparer comp) {
    if (this != null) {
      // The hash is the tag itself, which stays consistent with tag-only equality; the comparer is
      // ignored.
      return tag;
    }
    return 0;
  }
  /// <summary>
  /// Passes the F# generic equality comparer, but the result is still just the tag.
  /// </summary>
  public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  public bool EqualsWith(RelationType obj, IEqualityComparer comp) {
    if (this != null) {
      if (obj != null) {
        int thisTag = tag;
        int otherTag = obj.tag;
        return thisTag==otherTag;
      }
      return false;
    }
    return !(obj!=null);
  }
  /// <summary>
  /// A null or non-RelationType argument fails the pattern match and returns false without calling
  /// EqualsWith.
  /// </summary>
  public bool Equals(object obj, IEqualityComparer comp) => obj is RelationType obj2 && EqualsWith(obj2, comp);
  public bool Equals(RelationType obj) {
    if (this != null) {
      if (obj != null) {
        int thisTag = tag;
        int otherTag = obj.tag;
        return thisTag==otherTag;
      }
      return false;
    }
    return !(obj!=null);
  }
  public sealed override bool Equals(object obj) => obj is RelationType obj2 && Equals(obj2);
}
[Serializable]
[CompilationMapping(SourceConstructFlags.Module)]
public class RelationTypeConverter
{
  /// <summary>
  /// A null argument throws NullReferenceException when Tag is read. Tag 0 goes to the default
  /// branch, as does any tag outside 1 to 4.
  /// </summary>
  public static string ToLabel(RelationType x) {
    int tag = x.Tag;
    switch (tag) {
      default:
        return "Composition";
      case 1:
        return "Aggregation";
      case 2:
        return "Additive";
      case 3:
        return "Association";
      case 4:
        return "Reference";
    }
  }
  /// <summary>
  /// string.Equals on two strings is ordinal and case-sensitive, so "composition" or a label with
  /// extra spaces does not match.
  /// </summary>
  public static RelationType FromLabel(string s) {
    if (string.Equals(s,"Composition")) {
      return RelationType.Composition;
    }
    if (string.Equals(s,"Aggregation")) {
      return RelationType.Aggregation;
    }
    if (string.Equals(s,"Additive")) {
      return RelationType.Additive;
    }
    if (string.Equals(s,"Association")) {
      return RelationType.Association;
    }
    if (string.Equals(s,"Reference")) {
      return RelationType.Reference;
    }
    // Unknown labels end here, and so does null because it matches none of the checks above; the
    // F# helper puts the input into the message and throws an exception instead of returning.
    return PrintfModule.PrintFormatToStringThenFail(new PrintfFormat<FSharpFunc<string, RelationType>, Unit, string, RelationType, string>("Invalid relation type %s")).Invoke(s);
  }
}
}
