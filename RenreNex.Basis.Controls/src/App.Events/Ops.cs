/*
 * Defines two closed sets of operation values, six node-range operations and two graph operations,
 * and helpers that turn each value into a fixed name and back. Each value is an object carrying an
 * integer tag, and each case has one shared instance reached through a static property. Equality,
 * ordering, hashing and the Is* checks all read only that tag, so two objects with the same tag
 * behave as the same value. The Names classes map tags to strings with ToName and strings to the
 * shared instances with Parse, so Parse(ToName(x)) gives back the case of x; unknown text makes
 * Parse throw.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Events
{
    /// <summary>
    /// Represents an operation on a range of nodes.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class NodeRangeOp : IEquatable<NodeRangeOp>, IStructuralEquatable, IComparable<NodeRangeOp>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Case number, 0 to 5 in declaration order (LoadNodeRange = 0 through UnrelateNodeRange =
        /// 5); every comparison, hash and Is* property reads only this field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int TagValue;

        /// <summary>
        /// One shared instance per case; the public static properties return these. Equality still
        /// compares tags, not references, so an instance built elsewhere in the assembly with the
        /// same tag also counts as equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly NodeRangeOp LoadNodeRangeCase = new NodeRangeOp(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly NodeRangeOp UnloadNodeRangeCase = new NodeRangeOp(1);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly NodeRangeOp AddNodeRangeCase = new NodeRangeOp(2);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly NodeRangeOp RemoveNodeRangeCase = new NodeRangeOp(3);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly NodeRangeOp RelateNodeRangeCase = new NodeRangeOp(4);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly NodeRangeOp UnrelateNodeRangeCase = new NodeRangeOp(5);

        /// <summary>
        /// Stores the tag with no range check, so the internal constructor can produce tags outside
        /// 0 to 5. The DynamicDependency attribute keeps this type's fields, properties and nested
        /// types from being removed when the assembly is trimmed.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(NodeRangeOp))]
        [DebuggerNonUserCode]
        internal NodeRangeOp(int item)
        {
            TagValue = item;
        }
        /// <summary>
        /// Returns the shared case object; the CompilationMapping attribute records case index 0 so
        /// F# reflection and printing can recognise it as a union case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static NodeRangeOp LoadNodeRange { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] [DebuggerNonUserCode] get { return LoadNodeRangeCase; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsLoadNodeRange => TagValue == 0;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static NodeRangeOp UnloadNodeRange { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] [DebuggerNonUserCode] get { return UnloadNodeRangeCase; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUnloadNodeRange => TagValue == 1;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static NodeRangeOp AddNodeRange { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] [DebuggerNonUserCode] get { return AddNodeRangeCase; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAddNodeRange => TagValue == 2;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static NodeRangeOp RemoveNodeRange { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] [DebuggerNonUserCode] get { return RemoveNodeRangeCase; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsRemoveNodeRange => TagValue == 3;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static NodeRangeOp RelateNodeRange { [CompilationMapping(SourceConstructFlags.UnionCase, 4)] [DebuggerNonUserCode] get { return RelateNodeRangeCase; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsRelateNodeRange => TagValue == 4;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static NodeRangeOp UnrelateNodeRange { [CompilationMapping(SourceConstructFlags.UnionCase, 5)] [DebuggerNonUserCode] get { return UnrelateNodeRangeCase; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUnrelateNodeRange => TagValue == 5;

        /// <summary>
        /// Raw case number, read by NodeRangeOpNames.ToName to choose the name.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag { [DebuggerNonUserCode] get { return TagValue; } }

        /// <summary>
        /// Debugger display text, made with F# structured "%A" formatting, which prints the case
        /// name.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NodeRangeOp, string>>(new PrintfFormat<FSharpFunc<NodeRangeOp, string>, Unit, string, string>("%+0.8A")).Invoke(this);

        /// <summary>
        /// Formats with F# "%+A", so LoadNodeRange prints as its case name rather than the type
        /// name.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NodeRangeOp, string>>(new PrintfFormat<FSharpFunc<NodeRangeOp, string>, Unit, string, string, NodeRangeOp>("%+A")).Invoke(this);

        /// <summary>
        /// Orders by tag, and a null argument sorts before any instance. For example, AddNodeRange
        /// (2) against RelateNodeRange (4) gives -1, and two RemoveNodeRange values give 0.
        /// </summary>
        public int CompareTo(NodeRangeOp obj) => this == null?obj == null?0:-1:obj == null?1:(TagValue == obj.TagValue)?0:TagValue < obj.TagValue?-1:1;

        /// <summary>
        /// Casts first, so an argument of any other type throws InvalidCastException instead of
        /// returning a result.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((NodeRangeOp)obj);

        /// <summary>
        /// Gives the same ordering as the typed CompareTo; the comparer argument is not consulted.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) => this == null?((NodeRangeOp)obj == null?0:-1):((NodeRangeOp)obj == null?1:(TagValue == ((NodeRangeOp)obj).TagValue)?0:TagValue < ((NodeRangeOp)obj).TagValue?-1:1);

        /// <summary>
        /// The hash is the tag itself, so RemoveNodeRange hashes to 3 and equal values always share
        /// a hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => this == null?0:TagValue;

        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Tag equality; the comparer is not used, and a null argument is never equal to an
        /// instance.
        /// </summary>
        public bool IsEqualTo(NodeRangeOp obj, IEqualityComparer comp) => this == null?obj == null:(obj != null && TagValue == obj.TagValue);

        /// <summary>
        /// Returns false for null or any object that is not a NodeRangeOp, without throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => obj is NodeRangeOp r && IsEqualTo(r, comp);

        public bool Equals(NodeRangeOp obj) => this == null?obj == null:(obj != null && TagValue == obj.TagValue);

        public sealed override bool Equals(object obj) => obj is NodeRangeOp r && Equals(r);
    }

    /// <summary>
    /// Provides some helper operations on <see cref="NodeRangeOp"/>.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class NodeRangeOpNames
    {
        /// <summary>
        /// Returns the corresponding textual representation.
        /// </summary>
        public static string ToName(NodeRangeOp op)
        {
            // A null op throws NullReferenceException here when Tag is read.
            switch (op.Tag)
            {
                case 1:
                    return "UnloadNodeRange";
                case 2:
                    return "AddNodeRange";
                case 3:
                    return "RemoveNodeRange";
                case 4:
                    return "RelateNodeRange";
                case 5:
                    return "UnrelateNodeRange";
                // Tag 0 lands here, and so does any tag outside 1 to 5, so such a tag is named
                // "LoadNodeRange".
                default:
                    return "LoadNodeRange";
            }
        }

        /// <summary>
        /// Parses the specified text.
        /// </summary>
        public static NodeRangeOp Parse(string text)
        {
            // String.Equals is ordinal and case-sensitive, so "loadNodeRange" or text with spaces
            // matches no case; null text also matches none and reaches the failure branch.
            if (String.Equals(text, "LoadNodeRange"))
            {
                return NodeRangeOp.LoadNodeRange;
            }
            else if (String.Equals(text, "UnloadNodeRange"))
            {
                return NodeRangeOp.UnloadNodeRange;
            }
            else if (String.Equals(text, "AddNodeRange"))
            {
                return NodeRangeOp.AddNodeRange;
            }
            else if (String.Equals(text, "RemoveNodeRange"))
            {
                return NodeRangeOp.RemoveNodeRange;
            }
            else if (String.Equals(text, "RelateNodeRange"))
            {
                return NodeRangeOp.RelateNodeRange;
            }
            else if (String.Equals(text, "UnrelateNodeRange"))
            {
                return NodeRangeOp.UnrelateNodeRange;
            }
            else
            {
                // Builds the message "Illegal inner node range op " followed by the text and
                // throws through the F# failure helper, so Parse never returns null.
                return PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, NodeRangeOp>, NodeRangeOp>(new PrintfFormat<FSharpFunc<string, NodeRangeOp>, Unit, string, NodeRangeOp, string>("Illegal inner node range op %s")).Invoke(text);
            }
        }
    }

    /// <summary>
    /// Represents an operation of adding or removing a graph.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class GraphOp : IEquatable<GraphOp>, IStructuralEquatable, IComparable<GraphOp>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Case number: 0 for AddGraph, 1 for RemoveGraph; equality, ordering, hashing and the Is*
        /// properties compare only this.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int TagValue;

        /// <summary>
        /// Shared instances returned by AddGraph and RemoveGraph; equality still goes by tag, not
        /// by reference.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly GraphOp AddGraphCase = new GraphOp(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly GraphOp RemoveGraphCase = new GraphOp(1);

        /// <summary>
        /// No range check on the tag; the attribute keeps this type's members from being trimmed
        /// away.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GraphOp))]
        [DebuggerNonUserCode]
        internal GraphOp(int item)
        {
            TagValue = item;
        }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static GraphOp AddGraph { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] [DebuggerNonUserCode] get { return AddGraphCase; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAddGraph => TagValue == 0;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static GraphOp RemoveGraph { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] [DebuggerNonUserCode] get { return RemoveGraphCase; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsRemoveGraph => TagValue == 1;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag { [DebuggerNonUserCode] get { return TagValue; } }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GraphOp, string>>(new PrintfFormat<FSharpFunc<GraphOp, string>, Unit, string, string>("%+0.8A")).Invoke(this);

        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GraphOp, string>>(new PrintfFormat<FSharpFunc<GraphOp, string>, Unit, string, string, GraphOp>("%+A")).Invoke(this);

        /// <summary>
        /// Orders by tag with null first, so AddGraph (0) sorts before RemoveGraph (1) and the
        /// comparison gives -1.
        /// </summary>
        public int CompareTo(GraphOp obj) => this == null?obj == null?0:-1:obj == null?1:(TagValue == obj.TagValue)?0:TagValue < obj.TagValue?-1:1;

        /// <summary>
        /// A non-GraphOp argument throws InvalidCastException at the cast.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((GraphOp)obj);

        /// <summary>
        /// Same ordering as the typed CompareTo; the comparer argument is unused.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) => this == null?((GraphOp)obj == null?0:-1):((GraphOp)obj == null?1:(TagValue == ((GraphOp)obj).TagValue)?0:TagValue < ((GraphOp)obj).TagValue?-1:1);

        /// <summary>
        /// Hash equals the tag: 0 for AddGraph, 1 for RemoveGraph.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => this == null?0:TagValue;

        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool IsEqualTo(GraphOp obj, IEqualityComparer comp) => this == null?obj == null:(obj != null && TagValue == obj.TagValue);

        /// <summary>
        /// False for null or for objects of another type.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => obj is GraphOp r && IsEqualTo(r, comp);

        public bool Equals(GraphOp obj) => this == null?obj == null:(obj != null && TagValue == obj.TagValue);

        public sealed override bool Equals(object obj) => obj is GraphOp r && Equals(r);
    }

    /// <summary>
    /// Provides some helper operations on <see cref="GraphOp"/>.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class GraphOpNames
    {
        /// <summary>
        /// Returns the corresponding textual representation.
        /// </summary>
        public static string ToName(GraphOp op)
        {
            // Every op that is not AddGraph, including any tag other than 0 or 1, is named
            // "RemoveGraph"; a null op throws NullReferenceException.
            if (op.IsAddGraph)
            {
                return "AddGraph";
            }
            else
            {
                return "RemoveGraph";
            }
        }

        /// <summary>
        /// Parses the specified text.
        /// </summary>
        public static GraphOp Parse(string text)
        {
            // Matching is ordinal and case-sensitive; null or unmatched text goes to the failure
            // branch.
            if (String.Equals(text, "AddGraph"))
            {
                return GraphOp.AddGraph;
            }
            else if (String.Equals(text, "RemoveGraph"))
            {
                return GraphOp.RemoveGraph;
            }
            else
            {
                // Throws with the message "Illegal outer node graph op " followed by the input; no
                // fallback value is returned.
                return PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, GraphOp>, GraphOp>(new PrintfFormat<FSharpFunc<string, GraphOp>, Unit, string, GraphOp, string>("Illegal outer node graph op %s")).Invoke(text);
            }
        }
    }
}
