/*
 * Defines a closed set of six variants that hold either a single value of T0 or one of the Array1
 * to Array5 containers of T0. Each variant is a nested subclass whose constructor fixes an integer
 * case tag from 0 to 5 and stores one read-only payload. Factory methods and Create overloads pick
 * the variant from the argument's static type, and the Is… properties test the stored tag.
 * Ordering and equality compare tags first and only compare payloads, through SimulationHelpers,
 * when the tags match. Printing goes through the F# core formatting functions, and the accessor
 * classes expose a variant's payload through a named property.
 */
using Microsoft.FSharp.Core;
using Simulation.Qualeto.Results;
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
namespace QualetoInterop;

/// <summary>
/// Abstract root of the variants; the internal constructor means only types in this assembly can
/// derive from it, so the six nested cases are the only subclasses that can be created here.
/// </summary>
[CompilationMapping(SourceConstructFlags.SumType)]
[Serializable]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
public abstract class Boxed<T0> : IEquatable<Boxed<T0>>, IStructuralEquatable, IComparable<Boxed<T0>>, IComparable, IStructuralComparable
{
  /// <summary>
  /// Case discriminator: 0 scalar, 1 to 5 for Array1 to Array5; set once by the subclass
  /// constructor and read by Tag, the Is… properties, comparison and equality.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly int caseTag;

  [DebuggerNonUserCode]
  internal Boxed(int tag)
  {
    caseTag = tag;
  }

  /// <summary>
  /// Builds the tag 0 variant; FromArray1 to FromArray5 below do the same for tags 1 to 5.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
  [DebuggerNonUserCode]
  public static Boxed<T0> FromScalar(T0 x)
  {
    return new Boxed<T0>.ScalarCase(x);
  }

  /// <summary>
  /// The callers' other names for FromScalar.
  /// </summary>
  public static Boxed<T0> Create(T0 x) => new Boxed<T0>.ScalarCase(x);

  public static Boxed<T0> Of(T0 x) => new Boxed<T0>.ScalarCase(x);

  public static Boxed<T0> NewScalar(T0 x) => new Boxed<T0>.ScalarCase(x);

  public static Boxed<T0> Scalar(T0 x) => new Boxed<T0>.ScalarCase(x);

  /// <summary>
  /// Create overloads are resolved at compile time on the argument's static type, so
  /// Create(someArray3) yields an Array3Case with tag 3 without any runtime check.
  /// </summary>
  public static Boxed<T0> Create(Array1<T0> x) => new Boxed<T0>.Array1Case(x);

  public static Boxed<T0> Create(Array2<T0> x) => new Boxed<T0>.Array2Case(x);

  public static Boxed<T0> Create(Array3<T0> x) => new Boxed<T0>.Array3Case(x);

  public static Boxed<T0> Create(Array4<T0> x) => new Boxed<T0>.Array4Case(x);

  public static Boxed<T0> Create(Array5<T0> x) => new Boxed<T0>.Array5Case(x);

  /// <summary>
  /// True only for instances built through a scalar factory, because ScalarCase alone passes 0 to
  /// the base constructor.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsScalar
  {
    [DebuggerNonUserCode]
    get
    {
      return this.Tag == 0;
    }
  }

  [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
  [DebuggerNonUserCode]
  public static Boxed<T0> FromArray1(Array1<T0> x)
  {
    return new Boxed<T0>.Array1Case(x);
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsArray1
  {
    [DebuggerNonUserCode]
    get
    {
      return this.Tag == 1;
    }
  }

  [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
  [DebuggerNonUserCode]
  public static Boxed<T0> FromArray2(Array2<T0> x)
  {
    return new Boxed<T0>.Array2Case(x);
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsArray2
  {
    [DebuggerNonUserCode]
    get
    {
      return this.Tag == 2;
    }
  }

  [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
  [DebuggerNonUserCode]
  public static Boxed<T0> FromArray3(Array3<T0> x)
  {
    return new Boxed<T0>.Array3Case(x);
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsArray3
  {
    [DebuggerNonUserCode]
    get
    {
      return this.Tag == 3;
    }
  }

  [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
  [DebuggerNonUserCode]
  public static Boxed<T0> FromArray4(Array4<T0> x)
  {
    return new Boxed<T0>.Array4Case(x);
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsArray4
  {
    [DebuggerNonUserCode]
    get
    {
      return this.Tag == 4;
    }
  }

  [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
  [DebuggerNonUserCode]
  public static Boxed<T0> FromArray5(Array5<T0> x)
  {
    return new Boxed<T0>.Array5Case(x);
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsArray5
  {
    [DebuggerNonUserCode]
    get
    {
      return this.Tag == 5;
    }
  }

  /// <summary>
  /// Returns the integer discriminator; on a reference typed as a nested case, the case's own Tag
  /// property hides this one and returns the payload instead.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Tag
  {
    [DebuggerNonUserCode]
    get
    {
      return caseTag;
    }
  }

  /// <summary>
  /// Feeds the DebuggerDisplay attribute, so the debugger shows the formatted value rather than the
  /// type name.
  /// </summary>
  [DebuggerNonUserCode]
  [SpecialName]
  internal object __DebugDisplay()
  {
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Boxed<T0>, string>>(new PrintfFormat<FSharpFunc<Boxed<T0>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
  }

  /// <summary>
  /// Formats the whole instance, case and payload, through the F# printf machinery rather than the
  /// default type-name output.
  /// </summary>
  public override string ToString()
  {
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Boxed<T0>, string>>(new PrintfFormat<FSharpFunc<Boxed<T0>, string>, Unit, string, string, Boxed<T0>>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Orders by case first: a ScalarCase (tag 0) against an Array3Case (tag 3) returns 0 - 3 = -3
  /// without looking at the payloads; only equal tags reach the payload comparison.
  /// </summary>
  public int CompareTo(Boxed<T0> x)
  {
    if (this == null)
      return !(x == null) ? -1 : 0;
    if (x == null)
      return 1;
    int tag1 = this.caseTag;
    int tag2 = x.caseTag;
    int num = tag1;
    int y = tag2;
    return !(num == y) ? num - y : SimulationHelpers.CompareValues<T0>(this, x, null);
  }

  /// <summary>
  /// Casts and delegates; an argument of another type throws InvalidCastException, while null casts
  /// to null and compares as greater, giving 1.
  /// </summary>
  public int CompareTo(object x)
  {
    return this.CompareTo((Boxed<T0>) x);
  }

  /// <summary>
  /// Same tag-first ordering as the typed CompareTo, but payloads are compared with the supplied
  /// comparer, so a caller-supplied comparer controls the element-level ordering.
  /// </summary>
  public int CompareTo(object x, IComparer y)
  {
    Boxed<T0> obj = (Boxed<T0>) x;
    if (this == null)
      return !((Boxed<T0>) x == null) ? -1 : 0;
    if ((Boxed<T0>) x == null)
      return 1;
    int tag1 = this.caseTag;
    int tag2 = obj.caseTag;
    int num1 = tag1;
    int num2 = tag2;
    return !(num1 == num2) ? num1 - num2 : SimulationHelpers.CompareValuesWith<T0>(y, this, obj, null);
  }

  /// <summary>
  /// Hashes through SimulationHelpers with the given comparer, so callers that pass a structural
  /// comparer get hashes that follow the payload contents.
  /// </summary>
  public int GetHashCode(IEqualityComparer x)
  {
    return this != null ? SimulationHelpers.HashValue<T0>(x, this, null) : 0;
  }

  /// <summary>
  /// Uses F#'s generic equality comparer, so the parameterless hash depends on the payload rather
  /// than on object identity.
  /// </summary>
  public sealed override int GetHashCode()
  {
    return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Two instances of different cases are never equal, even if their payloads would compare as
  /// equal; the tag check short-circuits before any element comparison.
  /// </summary>
  public bool StructuralEquals(Boxed<T0> x, IEqualityComparer y)
  {
    if (this == null)
      return x == null;
    if (x == null)
      return false;
    int tag1 = this.caseTag;
    int tag2 = x.caseTag;
    if (tag1 == tag2)
      return SimulationHelpers.EqualValuesWith<T0>(this, x, y, null);
    return false;
  }

  /// <summary>
  /// Anything that is not a Boxed of the same T0, including null, returns false rather than
  /// throwing.
  /// </summary>
  public bool Equals(object x, IEqualityComparer y)
  {
    if (x is Boxed<T0> x1)
      return this.StructuralEquals(x1, y);
    return false;
  }

  /// <summary>
  /// Unlike StructuralEquals this does no tag check of its own and leaves the whole comparison,
  /// tags included, to EqualValues.
  /// </summary>
  public bool Equals(Boxed<T0> x)
  {
    if (this != null)
      return SimulationHelpers.EqualValues<T0>(this, x, null);
    return x == null;
  }

  /// <summary>
  /// Routes to the typed Equals after a type test, so any argument that is not a Boxed of the same
  /// T0, including null, gives false.
  /// </summary>
  public sealed override bool Equals(object x)
  {
    if (x is Boxed<T0> x1)
      return this.Equals(x1);
    return false;
  }

  /// <summary>
  /// Scalar variant; the payload is fixed at construction and exposed through Item and the internal
  /// xg.
  /// </summary>
  [Serializable]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class ScalarCase : Boxed<T0>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly T0 scalarValue;

    public T0 Item => scalarValue;

    internal T0 xg => scalarValue;

    [DebuggerNonUserCode]
    internal ScalarCase(T0 x)
      : base(0)
    {
      this.scalarValue = x;
    }

    /// <summary>
    /// Hides the base integer Tag: through a ScalarCase reference Tag yields the stored value,
    /// while through a Boxed reference it yields 0.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
    [DebuggerNonUserCode]
    public new T0 Tag
    {
      [DebuggerNonUserCode]
      get
      {
        return this.scalarValue;
      }
    }
  }

  /// <summary>
  /// Holds an Array1 payload with tag 1; like the other array cases, its Tag property returns the
  /// container, not the number.
  /// </summary>
  [Serializable]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class Array1Case : Boxed<T0>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly Array1<T0> array1Value;

    public Array1<T0> Item => array1Value;

    internal Array1<T0> xh => array1Value;

    [DebuggerNonUserCode]
    internal Array1Case(Array1<T0> x)
      : base(1)
    {
      this.array1Value = x;
    }

    [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
    [DebuggerNonUserCode]
    public new Array1<T0> Tag
    {
      [DebuggerNonUserCode]
      get
      {
        return this.array1Value;
      }
    }
  }

  /// <summary>
  /// Tag 2 variant holding an Array2 payload, exposed through Item, xi and the hiding Tag property.
  /// </summary>
  [Serializable]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class Array2Case : Boxed<T0>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly Array2<T0> array2Value;

    public Array2<T0> Item => array2Value;

    internal Array2<T0> xi => array2Value;

    [DebuggerNonUserCode]
    internal Array2Case(Array2<T0> x)
      : base(2)
    {
      this.array2Value = x;
    }

    [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
    [DebuggerNonUserCode]
    public new Array2<T0> Tag
    {
      [DebuggerNonUserCode]
      get
      {
        return this.array2Value;
      }
    }
  }

  /// <summary>
  /// Tag 3 variant holding an Array3 payload, exposed through Item, xj and the hiding Tag property.
  /// </summary>
  [Serializable]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class Array3Case : Boxed<T0>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly Array3<T0> array3Value;

    public Array3<T0> Item => array3Value;

    internal Array3<T0> xj => array3Value;

    [DebuggerNonUserCode]
    internal Array3Case(Array3<T0> x)
      : base(3)
    {
      this.array3Value = x;
    }

    [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
    [DebuggerNonUserCode]
    public new Array3<T0> Tag
    {
      [DebuggerNonUserCode]
      get
      {
        return this.array3Value;
      }
    }
  }

  /// <summary>
  /// Tag 4 variant holding an Array4 payload, exposed through Item, xk and the hiding Tag property.
  /// </summary>
  [Serializable]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class Array4Case : Boxed<T0>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly Array4<T0> array4Value;

    public Array4<T0> Item => array4Value;

    internal Array4<T0> xk => array4Value;

    [DebuggerNonUserCode]
    internal Array4Case(Array4<T0> x)
      : base(4)
    {
      this.array4Value = x;
    }

    [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
    [DebuggerNonUserCode]
    public new Array4<T0> Tag
    {
      [DebuggerNonUserCode]
      get
      {
        return this.array4Value;
      }
    }
  }

  /// <summary>
  /// Tag 5 variant holding an Array5 payload, exposed through Item, xl and the hiding Tag property.
  /// </summary>
  [Serializable]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class Array5Case : Boxed<T0>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly Array5<T0> array5Value;

    public Array5<T0> Item => array5Value;

    internal Array5<T0> xl => array5Value;

    [DebuggerNonUserCode]
    internal Array5Case(Array5<T0> x)
      : base(5)
    {
      this.array5Value = x;
    }

    [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
    [DebuggerNonUserCode]
    public new Array5<T0> Tag
    {
      [DebuggerNonUserCode]
      get
      {
        return this.array5Value;
      }
    }
  }

  /// <summary>
  /// Wraps an existing ScalarCase and reads its field directly on each access, so it reflects that
  /// instance instead of keeping a copy of the value.
  /// </summary>
  internal class ScalarCaseAccessor
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Boxed<T0>.ScalarCase scalarCase;

    [DebuggerNonUserCode]
    public ScalarCaseAccessor(Boxed<T0>.ScalarCase target)
    {
      this.scalarCase = target;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
    [DebuggerNonUserCode]
    public T0 ScalarValue
    {
      [DebuggerNonUserCode]
      get
      {
        return this.scalarCase.scalarValue;
      }
    }
  }

  /// <summary>
  /// Same pattern for Array1Case: it stores the case reference and reads array1Value through it
  /// whenever Array1Value is read.
  /// </summary>
  internal class Array1CaseAccessor
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Boxed<T0>.Array1Case array1Case;

    [DebuggerNonUserCode]
    public Array1CaseAccessor(Boxed<T0>.Array1Case target)
    {
      this.array1Case = target;
    }

    [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
    [DebuggerNonUserCode]
    public Array1<T0> Array1Value
    {
      [DebuggerNonUserCode]
      get
      {
        return this.array1Case.array1Value;
      }
    }
  }

  internal class Array2CaseAccessor
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Boxed<T0>.Array2Case array2Case;

    [DebuggerNonUserCode]
    public Array2CaseAccessor(Boxed<T0>.Array2Case target)
    {
      this.array2Case = target;
    }

    [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
    [DebuggerNonUserCode]
    public Array2<T0> Array2Value
    {
      [DebuggerNonUserCode]
      get
      {
        return this.array2Case.array2Value;
      }
    }
  }

  internal class Array3CaseAccessor
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Boxed<T0>.Array3Case array3Case;

    [DebuggerNonUserCode]
    public Array3CaseAccessor(Boxed<T0>.Array3Case target)
    {
      this.array3Case = target;
    }

    [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
    [DebuggerNonUserCode]
    public Array3<T0> Array3Value
    {
      [DebuggerNonUserCode]
      get
      {
        return this.array3Case.array3Value;
      }
    }
  }

  internal class Array4CaseAccessor
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Boxed<T0>.Array4Case array4Case;

    [DebuggerNonUserCode]
    public Array4CaseAccessor(Boxed<T0>.Array4Case target)
    {
      this.array4Case = target;
    }

    [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
    [DebuggerNonUserCode]
    public Array4<T0> Array4Value
    {
      [DebuggerNonUserCode]
      get
      {
        return this.array4Case.array4Value;
      }
    }
  }

  /// <summary>
  /// Last of the accessors, for tag 5; a null target is stored as given and only fails once
  /// Array5Value is read.
  /// </summary>
  internal class Array5CaseAccessor
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Boxed<T0>.Array5Case array5Case;

    [DebuggerNonUserCode]
    public Array5CaseAccessor(Boxed<T0>.Array5Case target)
    {
      this.array5Case = target;
    }

    [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
    [DebuggerNonUserCode]
    public Array5<T0> Array5Value
    {
      [DebuggerNonUserCode]
      get
      {
        return this.array5Case.array5Value;
      }
    }
  }
}
