/*
 * Expression is a three-case sum type: KnownValue (tag 0) and IndexValue (tag 2) each carry one
 * NumericValue, and EmptyValue (tag 1) carries nothing and is served as one shared object. Callers
 * build cases through MakeLeft/NewKnownValue, Empty and MakeRight/NewIndexValue, then tell them
 * apart with IsLeft, IsEmpty, IsRight or Tag. Because every constructor is internal, no code
 * outside this assembly can add a case or make a payload-less KnownValue. Nested proxy classes
 * show the hidden payload in the debugger, and text output goes through the F# %A structured
 * formatter.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace QualetoInterop;

[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public abstract class Expression
{
    /// <summary>
    /// Empty returns this same reference on every call, so the empty case is never allocated again
    /// after type initialisation.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Expression EmptyInstance = new EmptyValue();

    /// <summary>
    /// Keeps the fields, properties and nested case types from being trimmed away, because F# %A
    /// formatting in ToString and __DebugDisplay finds them by reflection.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Expression))]
    [DebuggerNonUserCode]
    internal Expression()
    {
    }

    /// <summary>
    /// Each call allocates a new KnownValue, so two calls with the same value give two distinct
    /// objects.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    [DebuggerNonUserCode]
    public static Expression MakeLeft(NumericValue value)
    {
        return new KnownValue(value);
    }

    /// <summary>
    /// Decides by runtime type, so it matches KnownValue instances made through either MakeLeft or
    /// NewKnownValue.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsLeft => (this is KnownValue);

    /// <summary>
    /// The callers' other names for MakeLeft and MakeRight.
    /// </summary>
    public static Expression NewKnownValue(NumericValue value) => new KnownValue(value);

    /// <summary>
    /// Produces the same case as MakeRight: an IndexValue, tag 2.
    /// </summary>
    public static Expression NewIndexValue(NumericValue value) => new IndexValue(value);

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static Expression Empty
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        get
        {
            return EmptyInstance;
        }
    }

    /// <summary>
    /// Tests the type rather than comparing with EmptyInstance, so it stays true for any EmptyValue
    /// made inside the assembly.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsEmpty => (this is EmptyValue);

    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    [DebuggerNonUserCode]
    public static Expression MakeRight(NumericValue value)
    {
        return new IndexValue(value);
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsRight => (this is IndexValue);

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
        [DebuggerNonUserCode]
        get
        {
            int result;
            // IndexValue is checked first, then EmptyValue; anything else falls through to 0,
            // KnownValue's number.
            if (this is IndexValue)
            {
                result = 2;
            }
            else if (this is EmptyValue)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return result;
        }
    }

    /// <summary>
    /// Builds the debugger's one-line text with the same F# formatter as ToString, with a different
    /// format specifier.
    /// </summary>
    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Expression, string>>(new PrintfFormat<FSharpFunc<Expression, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    /// <summary>
    /// Renders the case name and payload through F# %A formatting, for example a KnownValue prints
    /// as its case name followed by its value.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Expression, string>>(new PrintfFormat<FSharpFunc<Expression, string>, Unit, string, string, Expression>("%+A")).Invoke(this);
    }

    [Serializable]
    [DebuggerTypeProxy(typeof(LeftCaseProxy))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [SpecialName]
    public class KnownValue : Expression
    {
        /// <summary>
        /// Hidden from the debugger's field view; it is shown through Value, Tag or LeftCaseProxy
        /// instead.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly NumericValue Payload;

        [DebuggerNonUserCode]
        internal KnownValue(NumericValue value)
            : base()
        {
            Payload = value;
        }

        public NumericValue Value => Payload;

        /// <summary>
        /// Hides the base Tag with new: through a KnownValue reference Tag yields the payload, but
        /// through an Expression reference the same object yields 0.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public new NumericValue Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return Payload;
            }
        }
    }

    /// <summary>
    /// Internal, so outside code reaches this case only through Empty and IsEmpty.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof(EmptyCaseProxy))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [SpecialName]
    internal class EmptyValue : Expression
    {
        [DebuggerNonUserCode]
        internal EmptyValue()
            : base()
        {
        }
    }

    [Serializable]
    [DebuggerTypeProxy(typeof(RightCaseProxy))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [SpecialName]
    public class IndexValue : Expression
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly NumericValue Payload;

        [DebuggerNonUserCode]
        internal IndexValue(NumericValue value)
            : base()
        {
            Payload = value;
        }

        public NumericValue IndexedValue => Payload;

        /// <summary>
        /// Hides the base Tag in the same way: via an IndexValue reference it gives the payload,
        /// via Expression it gives 2.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [DebuggerNonUserCode]
        public new NumericValue Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return Payload;
            }
        }
    }

    /// <summary>
    /// Debugger proxy for KnownValue, exposing the otherwise hidden Payload as a Value property.
    /// </summary>
    [SpecialName]
    internal class LeftCaseProxy
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal KnownValue Case;

        [DebuggerNonUserCode]
        public LeftCaseProxy(KnownValue value)
        {
            Case = value;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public NumericValue Value
        {
            [DebuggerNonUserCode]
            get
            {
                return Case.Payload;
            }
        }
    }

    [SpecialName]
    internal class EmptyCaseProxy
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal EmptyValue Case;

        [DebuggerNonUserCode]
        public EmptyCaseProxy(EmptyValue value)
        {
            Case = value;
        }
    }

    /// <summary>
    /// Debugger proxy for IndexValue, doing the same for its payload.
    /// </summary>
    [SpecialName]
    internal class RightCaseProxy
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IndexValue Case;

        [DebuggerNonUserCode]
        public RightCaseProxy(IndexValue value)
        {
            Case = value;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [DebuggerNonUserCode]
        public NumericValue Value
        {
            [DebuggerNonUserCode]
            get
            {
                return Case.Payload;
            }
        }
    }
}
