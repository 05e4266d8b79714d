namespace App.Events;

using System;
using System.Collections;
using Microsoft.FSharp.Core;

/// <summary>
/// Shape of an element.
/// </summary>
[Serializable]
public sealed class ShapeKind : IEquatable<ShapeKind>, IStructuralEquatable,
    IComparable<ShapeKind>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Equality, hashing and ordering all go by this index alone: 0 is a rectangle and 1 is an
    /// ellipse.
    /// </summary>
    internal readonly int IndexValue;

    internal static readonly ShapeKind RectangleInstance = new ShapeKind(0);

    internal static readonly ShapeKind EllipseInstance = new ShapeKind(1);

    /// <summary>
    /// Any index other than 0 or 1 gives a shape that is neither a rectangle nor an ellipse, and
    /// that ToName reports as RectangleShape.
    /// </summary>
    internal ShapeKind(int index)
    {
        IndexValue = index;
    }

    /// <summary>
    /// Rectangle.
    /// </summary>
    public static ShapeKind Rectangle => RectangleInstance;

    /// <summary>
    /// Whether this is a rectangle.
    /// </summary>
    public bool IsRectangle => Index == 0;

    /// <summary>
    /// Ellipse.
    /// </summary>
    public static ShapeKind Ellipse => EllipseInstance;

    /// <summary>
    /// Whether this is an ellipse.
    /// </summary>
    public bool IsEllipse => Index == 1;

    /// <summary>
    /// Gets the index of the shape.
    /// </summary>
    public int Index => IndexValue;

    /// <inheritdoc/>
    public override string ToString()
    {
        // The F# "%+A" format prints the value with structured formatting.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ShapeKind, string>>(
            new PrintfFormat<FSharpFunc<ShapeKind, string>, Unit, string, string, ShapeKind>("%+A"))
            .Invoke(this);
    }

    /// <inheritdoc/>
    public int CompareTo(ShapeKind? other)
    {
        // Null sorts before every shape.
        if (other == null)
        {
            return 1;
        }

        // Only the sign matters, so a rectangle (0) sorts before an ellipse (1) and the result is
        // -1.
        return IndexValue - other.IndexValue;
    }

    /// <inheritdoc/>
    public int CompareTo(object? obj)
    {
        // A null argument compares as greater, and an argument that is not a ShapeKind throws
        // InvalidCastException.
        return CompareTo((ShapeKind?)obj);
    }

    /// <inheritdoc/>
    public int CompareTo(object? other, IComparer comparer)
    {
        // The comparer is ignored, so the ordering is always by index.
        return CompareTo((ShapeKind?)other);
    }

    /// <inheritdoc/>
    public int GetHashCode(IEqualityComparer comparer)
    {
        // The hash is the index, which keeps it consistent with Equals.
        return IndexValue;
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares with another shape using the specified comparer.
    /// </summary>
    public bool EqualsByComparer(ShapeKind? other, IEqualityComparer comparer)
    {
        // The comparer is ignored, and only the indices are compared.
        return other != null && IndexValue == other.IndexValue;
    }

    /// <inheritdoc/>
    public bool Equals(object? other, IEqualityComparer comparer)
    {
        return other is ShapeKind shape && EqualsByComparer(shape, comparer);
    }

    /// <inheritdoc/>
    public bool Equals(ShapeKind? other)
    {
        return other != null && IndexValue == other.IndexValue;
    }

    /// <inheritdoc/>
    public override bool Equals(object? obj)
    {
        return obj is ShapeKind shape && Equals(shape);
    }
}

/// <summary>
/// Auxiliary object associated with shapes.
/// </summary>
public static class ShapeKindConverter
{
    /// <summary>
    /// Returns a string representation of the shape.
    /// </summary>
    public static string ToName(ShapeKind shape)
    {
        // Every index other than 1 maps to "RectangleShape".
        if (shape.Index == 1)
        {
            return "EllipseShape";
        }

        return "RectangleShape";
    }

    /// <summary>
    /// Parses the shape from the string.
    /// </summary>
    public static ShapeKind FromName(string value)
    {
        // The match is ordinal and case-sensitive, so "rectangleshape" or null is rejected.
        if (string.Equals(value, "RectangleShape"))
        {
            return ShapeKind.Rectangle;
        }

        if (string.Equals(value, "EllipseShape"))
        {
            return ShapeKind.Ellipse;
        }

        // An unknown name, null included, throws instead of falling back to a default.
        throw new Exception("Illegal shape " + value);
    }
}
