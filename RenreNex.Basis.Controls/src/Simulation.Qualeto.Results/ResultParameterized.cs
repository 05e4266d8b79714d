/*
 * Defines five nested record types, Array1 to Array5. Array1 pairs an integer start index with a
 * plain T[], and each higher level pairs its own start index with an array of the level below.
 * Every type implements equality, ordering and hashing structurally: the start index comes first,
 * then the element array is handled through FSharp.Core generic comparison, which uses each
 * element type's own members, so comparing two Array5 values walks down through all five levels.
 * The constructors keep the caller's array reference, not a copy, so later writes to that array
 * change what Equals, CompareTo and GetHashCode return.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Simulation.Qualeto.Results;

/// <summary>
/// Represents a one-dimensional array.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class Array1<T> : IEquatable<Array1<T>>, IStructuralEquatable, IComparable<Array1<T>>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Set only by the constructor. CompareTo and Equals check it before the elements, and it is
    /// the last value mixed into the hash.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int startIndex;

    /// <summary>
    /// Holds the exact array passed to the constructor, not a copy. The Array property returns this
    /// same reference.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal T[] elements;

    /// <summary>
    /// Marked as record field 0, the sequence number FSharp.Core reflection uses to order this
    /// record's fields.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public int StartIndex
    {
        [DebuggerNonUserCode]
        get
        {
            return startIndex;
        }
    }

    /// <summary>
    /// Returns the stored array itself, so a caller who writes into it changes this record's
    /// equality, ordering and hash.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public T[] Array
    {
        [DebuggerNonUserCode]
        get
        {
            return elements;
        }
    }

    /// <summary>
    /// Keeps the fields and properties of Array1 instantiations from being trimmed, because the
    /// structured "%A" formatting in ToString reads them through reflection.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Array1<>))]
    public Array1(int startIndex, T[] array)
    {
        // No argument checks are made: any start index and a null array are both accepted as
        // given.
        this.startIndex = startIndex;
        elements = array;
    }

    public override string ToString()
    {
        // Builds the "%+A" format object on every call and applies it to this record, which
        // produces FSharp.Core structured text showing both fields.
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Array1<T>, string>, Unit, string, string, Array1<T>>("%+A")).Invoke(this);
    }

    public int CompareTo(Array1<T> obj)
    {
        if (this != null)
        {
            // A null argument sorts before any instance, which is why this branch ends by
            // returning 1.
            if (obj != null)
            {
                int num;
                int num2 = startIndex;
                int num3 = obj.startIndex;
                // Produces -1, 0 or 1 from two flag tests rather than by subtraction, so it cannot
                // overflow. For example, 2 against 5 gives 0 - 1 = -1, and int.MaxValue against -1
                // gives 1 - 0 = 1, where a plain difference would wrap negative.
                num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                // The start index is the primary key. Elements are compared only when both indices
                // are equal.
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                // On a tie, the two T arrays are compared with FSharp.Core generic comparison
                // using the default generic comparer, so T's own ordering decides.
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, elements, obj.elements);
            }

            return 1;
        }

        if (obj != null)
        {
            return -1;
        }

        return 0;
    }

    public int CompareTo(object obj)
    {
        // Uses a direct cast. Null reaches the typed overload and returns 1, but an object of
        // another type throws InvalidCastException instead of returning a result.
        return CompareTo((Array1<T>)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        // Follows the same order as the typed overload, but passes the caller's comparer down to
        // the element comparison, so one comparer is used through every nesting level.
        Array1<T> array = (Array1<T>)obj;
        if (this != null)
        {
            if (array != null)
            {
                int num;
                int num2 = startIndex;
                int num3 = array.startIndex;
                num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, elements, array.elements);
            }

            return 1;
        }

        if (array != null)
        {
            return -1;
        }

        return 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            // Because num starts at 0, both shift terms are 0 here, so this step is just the
            // constant plus the hash of the elements, computed with comp.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, elements) + ((num << 6) + (num >> 2)));
            // Mixes startIndex into the shifted running value, so records with the same elements
            // but different start indices usually hash differently.
            num = -1640531527 + (startIndex + ((num << 6) + (num >> 2)));
            return num;
        }

        return 0;
    }

    public sealed override int GetHashCode()
    {
        // Uses FSharp.Core's generic equality comparer over the same two fields that Equals
        // checks, so equal records get equal hashes.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // "as" turns null or a value of another type into a false result instead of throwing,
        // unlike the CompareTo overloads, which cast.
        Array1<T> array = obj as Array1<T>;
        if (array != null)
        {
            return Equals(array, comp);
        }

        return false;
    }

    public bool Equals(Array1<T> obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // Start indices must match exactly before any element is examined. The element
                // check then applies comp to every item.
                if (startIndex == obj.startIndex)
                {
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, elements, obj.elements);
                }

                return false;
            }

            return false;
        }

        return obj == null;
    }

    public bool Equals(Array1<T> obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (startIndex == obj.startIndex)
                {
                    // Uses FSharp.Core ER equality, which treats a floating NaN as equal to
                    // itself, so a record holding NaN still equals itself when used as a
                    // dictionary key.
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(elements, obj.elements);
                }

                return false;
            }

            return false;
        }

        return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
        // Any argument that is not an Array1<T>, including null, yields false before the typed
        // Equals runs.
        Array1<T> array = obj as Array1<T>;
        if (array != null)
        {
            return Equals(array);
        }

        return false;
    }
}

/// <summary>
/// Represents a two-dimensional array.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class Array2<T> : IEquatable<Array2<T>>, IStructuralEquatable, IComparable<Array2<T>>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Start index of this outer level only. Each Array1 row keeps its own start index, and both
    /// levels take part in equality and hashing.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int startIndex;

    /// <summary>
    /// The rows of the second dimension. Nothing here requires the rows to share a length or a
    /// start index.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Array1<T>[] elements;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public int StartIndex
    {
        [DebuggerNonUserCode]
        get
        {
            return startIndex;
        }
    }

    /// <summary>
    /// Returns the stored row array itself, so replacing a row through it changes this record's
    /// equality and hash.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public Array1<T>[] Array
    {
        [DebuggerNonUserCode]
        get
        {
            return elements;
        }
    }

    /// <summary>
    /// Protects the Array2 members that the reflective formatting in ToString reads.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Array2<>))]
    public Array2(int startIndex, Array1<T>[] array)
    {
        this.startIndex = startIndex;
        elements = array;
    }

    public override string ToString()
    {
        // Renders this record and, nested inside it, every Array1 row through the same structured
        // printer.
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Array2<T>, string>, Unit, string, string, Array2<T>>("%+A")).Invoke(this);
    }

    public int CompareTo(Array2<T> obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num;
                int num2 = startIndex;
                int num3 = obj.startIndex;
                // The flag trick gives, for example, 7 against 7 = 0 - 0 = 0, so the rows then
                // decide the result.
                num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                // On a tie, the Array1 rows are compared in order, and each row comparison again
                // tests its start index before its T elements.
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, elements, obj.elements);
            }

            return 1;
        }

        if (obj != null)
        {
            return -1;
        }

        return 0;
    }

    public int CompareTo(object obj)
    {
        // Throws InvalidCastException for a non-null object of another type. Null falls through
        // and returns 1.
        return CompareTo((Array2<T>)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        // The caller's comparer is passed to the row comparison here, unlike the one-argument
        // overload, which always uses FSharp.Core's default comparer.
        Array2<T> array = (Array2<T>)obj;
        if (this != null)
        {
            if (array != null)
            {
                int num;
                int num2 = startIndex;
                int num3 = array.startIndex;
                num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, elements, array.elements);
            }

            return 1;
        }

        if (array != null)
        {
            return -1;
        }

        return 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            // Hashes the row array under comp, which in turn hashes each Array1 row's elements and
            // start index under that comparer.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, elements) + ((num << 6) + (num >> 2)));
            // Folds in the outer start index last, so two Array2 values with identical rows but
            // start indices 0 and 1 usually hash apart.
            num = -1640531527 + (startIndex + ((num << 6) + (num >> 2)));
            return num;
        }

        return 0;
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // Returns false for null or a different type instead of throwing.
        Array2<T> array = obj as Array2<T>;
        if (array != null)
        {
            return Equals(array, comp);
        }

        return false;
    }

    public bool Equals(Array2<T> obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (startIndex == obj.startIndex)
                {
                    // With equal outer start indices, each pair of rows must still agree on its
                    // own start index and elements under comp.
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, elements, obj.elements);
                }

                return false;
            }

            return false;
        }

        return obj == null;
    }

    public bool Equals(Array2<T> obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (startIndex == obj.startIndex)
                {
                    // ER equality is applied to the Array1 rows, each of which compares its own
                    // start index and then its T elements.
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(elements, obj.elements);
                }

                return false;
            }

            return false;
        }

        return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
        Array2<T> array = obj as Array2<T>;
        if (array != null)
        {
            return Equals(array);
        }

        return false;
    }
}

/// <summary>
/// Represents a three-dimensional array.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class Array3<T> : IEquatable<Array3<T>>, IStructuralEquatable, IComparable<Array3<T>>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Outer start index of the third dimension. It decides ordering before any Array2 plane is
    /// looked at.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int startIndex;

    /// <summary>
    /// Planes of the third dimension, each an Array2 with its own start index and rows.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Array2<T>[] elements;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public int StartIndex
    {
        [DebuggerNonUserCode]
        get
        {
            return startIndex;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public Array2<T>[] Array
    {
        [DebuggerNonUserCode]
        get
        {
            return elements;
        }
    }

    /// <summary>
    /// Keeps the Array3 members available for the reflective formatting in ToString.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Array3<>))]
    public Array3(int startIndex, Array2<T>[] array)
    {
        this.startIndex = startIndex;
        elements = array;
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Array3<T>, string>, Unit, string, string, Array3<T>>("%+A")).Invoke(this);
    }

    public int CompareTo(Array3<T> obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num;
                int num2 = startIndex;
                int num3 = obj.startIndex;
                // For example, start index 0 against 1 gives -1 immediately, whatever the planes
                // hold.
                num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                // On a tie, the Array2 planes are compared in order, each going through its own
                // start index and then its Array1 rows.
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, elements, obj.elements);
            }

            return 1;
        }

        if (obj != null)
        {
            return -1;
        }

        return 0;
    }

    public int CompareTo(object obj)
    {
        // A wrong type throws InvalidCastException, while null returns 1 through the typed
        // overload.
        return CompareTo((Array3<T>)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        // Same ordering as the typed overload, with comp passed down through the planes, rows and
        // T elements.
        Array3<T> array = (Array3<T>)obj;
        if (this != null)
        {
            if (array != null)
            {
                int num;
                int num2 = startIndex;
                int num3 = array.startIndex;
                num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, elements, array.elements);
            }

            return 1;
        }

        if (array != null)
        {
            return -1;
        }

        return 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            // Starts from num = 0, so this is the constant plus the combined hash of all planes.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, elements) + ((num << 6) + (num >> 2)));
            // The outer start index is mixed in after the planes' hash.
            num = -1640531527 + (startIndex + ((num << 6) + (num >> 2)));
            return num;
        }

        return 0;
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // Null or another type gives false.
        Array3<T> array = obj as Array3<T>;
        if (array != null)
        {
            return Equals(array, comp);
        }

        return false;
    }

    public bool Equals(Array3<T> obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (startIndex == obj.startIndex)
                {
                    // A difference at any depth, such as a single T element deep inside one row,
                    // makes the whole result false.
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, elements, obj.elements);
                }

                return false;
            }

            return false;
        }

        return obj == null;
    }

    public bool Equals(Array3<T> obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (startIndex == obj.startIndex)
                {
                    // ER equality recurses through the Array2 planes and their Array1 rows down to
                    // the T elements.
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(elements, obj.elements);
                }

                return false;
            }

            return false;
        }

        return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
        Array3<T> array = obj as Array3<T>;
        if (array != null)
        {
            return Equals(array);
        }

        return false;
    }
}

/// <summary>
/// Represents a four-dimensional array.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class Array4<T> : IEquatable<Array4<T>>, IStructuralEquatable, IComparable<Array4<T>>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Start index of the fourth level, checked before any Array3 element in comparisons.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int startIndex;

    /// <summary>
    /// Elements of the fourth dimension, each an Array3 carrying its own start index.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Array3<T>[] elements;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public int StartIndex
    {
        [DebuggerNonUserCode]
        get
        {
            return startIndex;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public Array3<T>[] Array
    {
        [DebuggerNonUserCode]
        get
        {
            return elements;
        }
    }

    /// <summary>
    /// Keeps the Array4 members available for reflection in ToString.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Array4<>))]
    public Array4(int startIndex, Array3<T>[] array)
    {
        this.startIndex = startIndex;
        elements = array;
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Array4<T>, string>, Unit, string, string, Array4<T>>("%+A")).Invoke(this);
    }

    public int CompareTo(Array4<T> obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num;
                int num2 = startIndex;
                int num3 = obj.startIndex;
                // For example, -3 against -3 gives 0, so the Array3 elements then decide the
                // result.
                num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                // On a tie, ordering descends through Array3, Array2 and Array1, checking each
                // level's start index before its contents.
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, elements, obj.elements);
            }

            return 1;
        }

        if (obj != null)
        {
            return -1;
        }

        return 0;
    }

    public int CompareTo(object obj)
    {
        // Casts without a type test, so an object of another type throws InvalidCastException.
        return CompareTo((Array4<T>)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        // The given comparer is carried down through all four nested levels.
        Array4<T> array = (Array4<T>)obj;
        if (this != null)
        {
            if (array != null)
            {
                int num;
                int num2 = startIndex;
                int num3 = array.startIndex;
                num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, elements, array.elements);
            }

            return 1;
        }

        if (array != null)
        {
            return -1;
        }

        return 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            // With num at 0, this step is the constant plus the hash of the Array3 elements under
            // comp.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, elements) + ((num << 6) + (num >> 2)));
            // The fourth-level start index is folded in last, as at every other level.
            num = -1640531527 + (startIndex + ((num << 6) + (num >> 2)));
            return num;
        }

        return 0;
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // Null or another type returns false instead of throwing.
        Array4<T> array = obj as Array4<T>;
        if (array != null)
        {
            return Equals(array, comp);
        }

        return false;
    }

    public bool Equals(Array4<T> obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (startIndex == obj.startIndex)
                {
                    // Equal start indices are required first. Then every nested level must match
                    // under comp.
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, elements, obj.elements);
                }

                return false;
            }

            return false;
        }

        return obj == null;
    }

    public bool Equals(Array4<T> obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (startIndex == obj.startIndex)
                {
                    // Uses ER equality, so a NaN stored in any nested row compares equal to
                    // itself.
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(elements, obj.elements);
                }

                return false;
            }

            return false;
        }

        return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
        Array4<T> array = obj as Array4<T>;
        if (array != null)
        {
            return Equals(array);
        }

        return false;
    }
}

/// <summary>
/// Represents a five-dimensional array.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class Array5<T> : IEquatable<Array5<T>>, IStructuralEquatable, IComparable<Array5<T>>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Outermost start index. For Array5 values it is the first thing ordering and equality
    /// examine.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int startIndex;

    /// <summary>
    /// Elements of the fifth dimension, each an Array4 with its own start index.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Array4<T>[] elements;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public int StartIndex
    {
        [DebuggerNonUserCode]
        get
        {
            return startIndex;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public Array4<T>[] Array
    {
        [DebuggerNonUserCode]
        get
        {
            return elements;
        }
    }

    /// <summary>
    /// Keeps the Array5 members available for the reflective formatting in ToString.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Array5<>))]
    public Array5(int startIndex, Array4<T>[] array)
    {
        this.startIndex = startIndex;
        elements = array;
    }

    public override string ToString()
    {
        // Prints the whole five-level structure, including every nested start index, through the
        // same "%+A" format.
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Array5<T>, string>, Unit, string, string, Array5<T>>("%+A")).Invoke(this);
    }

    public int CompareTo(Array5<T> obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num;
                int num2 = startIndex;
                int num3 = obj.startIndex;
                // For example, 10 against 4 gives 1 - 0 = 1, so this value sorts after the other
                // without any element being compared.
                num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                // On a tie, the Array4 elements are compared, descending through every level down
                // to the T values.
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, elements, obj.elements);
            }

            return 1;
        }

        if (obj != null)
        {
            return -1;
        }

        return 0;
    }

    public int CompareTo(object obj)
    {
        // A non-null object of another type throws InvalidCastException. Null returns 1.
        return CompareTo((Array5<T>)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        // Passes comp through all five levels, so a custom comparer decides how the innermost T
        // values are ordered.
        Array5<T> array = (Array5<T>)obj;
        if (this != null)
        {
            if (array != null)
            {
                int num;
                int num2 = startIndex;
                int num3 = array.startIndex;
                num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                if (num < 0)
                {
                    return num;
                }

                if (num > 0)
                {
                    return num;
                }

                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, elements, array.elements);
            }

            return 1;
        }

        if (array != null)
        {
            return -1;
        }

        return 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            // Since num is 0, this step is the constant plus the hash of the Array4 elements,
            // which in turn covers every nested level.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, elements) + ((num << 6) + (num >> 2)));
            // The outermost start index is mixed into the hash last.
            num = -1640531527 + (startIndex + ((num << 6) + (num >> 2)));
            return num;
        }

        return 0;
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // Returns false for null or another type instead of throwing.
        Array5<T> array = obj as Array5<T>;
        if (array != null)
        {
            return Equals(array, comp);
        }

        return false;
    }

    public bool Equals(Array5<T> obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (startIndex == obj.startIndex)
                {
                    // Equal start indices are required, then every nested element must match under
                    // comp.
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, elements, obj.elements);
                }

                return false;
            }

            return false;
        }

        return obj == null;
    }

    public bool Equals(Array5<T> obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (startIndex == obj.startIndex)
                {
                    // Uses ER equality across all five levels, which keeps this Equals consistent
                    // with GetHashCode for use in hash tables.
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(elements, obj.elements);
                }

                return false;
            }

            return false;
        }

        return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
        // A value that is not an Array5<T> yields false before the typed Equals is reached.
        Array5<T> array = obj as Array5<T>;
        if (array != null)
        {
            return Equals(array);
        }

        return false;
    }
}
