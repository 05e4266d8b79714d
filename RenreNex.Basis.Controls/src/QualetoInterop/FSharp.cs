/*
 * Wraps Qualeto simulation values (a Cell of a block, a boxed generator block, a boxed arrival
 * stream, a boxed arrival signal and a boxed unit simulation) in classes shaped as F# unions, so
 * each can be passed as its own named type. Four of them are single-case wrappers: each keeps one
 * readonly field, set once by its internal constructor, and exposes it through Value and a named
 * property, with Tag fixed at 0. HoldingTimeExpr is a two-case union whose case is chosen by which
 * nested subclass is built. The transacts and arrivals in these payloads carry maps from string
 * keys to object values. No input is validated, and no wrapper changes after construction.
 */
namespace QualetoInterop {
    /// <summary>
    /// Single-case union around a Cell of a block whose transacts carry string-keyed maps and whose
    /// second type argument is Unit. The class overrides neither Equals nor GetHashCode, so two
    /// wrappers around the same cell compare as different objects.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public sealed class BlockSourceNode {
        /// <summary>
        /// The only state of the wrapper. It is readonly and assigned once in the constructor, so
        /// Value and Block always return exactly the reference the caller passed in, null included,
        /// because nothing checks it.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly Cell<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>> block;
        /// <summary>
        /// Mapped as union case 0 for F# reflection. Every call allocates a fresh wrapper; repeated
        /// calls with one cell give distinct, unequal objects.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static BlockSourceNode Create(Cell<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>> x) {
            return new BlockSourceNode(x);
        }
        /// <summary>
        /// Internal, so code outside this assembly must build instances through Create.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BlockSourceNode(Cell<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>> x) {
            block = x;
        }
        /// <summary>
        /// Returns the same reference as Block. All four single-case wrappers in this namespace
        /// share the Value name, so callers can read any of them the same way.
        /// </summary>
        public Cell<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>> Value => block;
        /// <summary>
        /// The Field mapping (case 0, field 0) lets F# reflection locate the payload through this
        /// property rather than through the hidden field.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Cell<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>> Block {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get {
                return block;
            }
        }
        /// <summary>
        /// Always 0, because the union has a single case. It is hidden from the debugger's member
        /// list.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Tag {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get {
                return 0;
            }
        }
        /// <summary>
        /// Backs the DebuggerDisplay attribute. It uses its own format string, distinct from the
        /// one in ToString, so the debugger text and ToString output need not match.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal object __DebugDisplay() {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<BlockSourceNode, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<BlockSourceNode, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// Formats through F# %A structured printing, which shows the case and its payload. A new
        /// format object is built on every call, so each call allocates.
        /// </summary>
        public override string ToString() {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<BlockSourceNode, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<BlockSourceNode, string>, Microsoft.FSharp.Core.Unit, string, string, BlockSourceNode>("%+A")).Invoke(this);
        }
    }
    /// <summary>
    /// Single-case union around a boxed generator block of transacts with string-keyed data. Its
    /// layout and rules match BlockSourceNode, including reference-only equality.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public sealed class Dial {
        /// <summary>
        /// Set once by the constructor and never reassigned; Value and Generator both return it
        /// unchanged.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> generator;
        /// <summary>
        /// Union case 0. Each call makes a new wrapper, and a null argument is stored as is.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static Dial Create(Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> x) {
            return new Dial(x);
        }
        /// <summary>
        /// Internal, so Create is the only way in from outside the assembly.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal Dial(Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> x) {
            generator = x;
        }
        /// <summary>
        /// Same reference as Generator, under the shared Value name.
        /// </summary>
        public Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> Value => generator;
        /// <summary>
        /// The Field mapping (case 0, field 0) ties the payload to this property for F# reflection
        /// and printing.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> Generator {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get {
                return generator;
            }
        }
        /// <summary>
        /// Constant 0, since the union has one case.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Tag {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get {
                return 0;
            }
        }
        /// <summary>
        /// Feeds the debugger display with a format string that differs from ToString's.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal object __DebugDisplay() {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Dial, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Dial, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// Uses %A printing and allocates a format object on each call.
        /// </summary>
        public override string ToString() {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Dial, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Dial, string>, Microsoft.FSharp.Core.Unit, string, string, Dial>("%+A")).Invoke(this);
        }
    }
    /// <summary>
    /// Single-case union around a boxed stream of arrivals carrying string-keyed maps. Unlike the
    /// first two wrappers, it offers Of beside Create.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public sealed class Matrix {
        /// <summary>
        /// Readonly and assigned only in the constructor, so Value and Stream always agree.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly Boxed<Simulation.Qualeto.Stream<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> stream;
        /// <summary>
        /// Union case 0. It builds a new wrapper on every call and accepts null.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static Matrix Create(Boxed<Simulation.Qualeto.Stream<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> x) {
            return new Matrix(x);
        }
        /// <summary>
        /// Internal; Create and Of are the public entry points, and both lead here.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal Matrix(Boxed<Simulation.Qualeto.Stream<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> x) {
            stream = x;
        }
        /// <summary>
        /// Does exactly what Create does, through the same internal constructor, so the two are
        /// interchangeable. Neither caches nor checks its argument.
        /// </summary>
        public static Matrix Of(Boxed<Simulation.Qualeto.Stream<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> x) => new Matrix(x);
        /// <summary>
        /// Same reference as Stream.
        /// </summary>
        public Boxed<Simulation.Qualeto.Stream<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> Value => stream;
        /// <summary>
        /// The Field mapping (case 0, field 0) exposes the payload to F# reflection through this
        /// property.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Boxed<Simulation.Qualeto.Stream<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> Stream {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get {
                return stream;
            }
        }
        /// <summary>
        /// Always 0 for this single-case union.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Tag {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get {
                return 0;
            }
        }
        /// <summary>
        /// Debugger text, built from a format string distinct from the one ToString uses.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal object __DebugDisplay() {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Matrix, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Matrix, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// Structured %A output, with a new format object allocated per call.
        /// </summary>
        public override string ToString() {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Matrix, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Matrix, string>, Microsoft.FSharp.Core.Unit, string, string, Matrix>("%+A")).Invoke(this);
        }
    }
    /// <summary>
    /// Single-case union around a boxed signal of arrivals with string-keyed data. Like Matrix, it
    /// has both Create and Of.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public sealed class AwaitSignal {
        /// <summary>
        /// Only field. It is readonly, so Signal and Value keep returning the constructor argument.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly Boxed<Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> signal;
        /// <summary>
        /// Union case 0; each call returns a new, distinct wrapper.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static AwaitSignal Create(Boxed<Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> x) {
            return new AwaitSignal(x);
        }
        /// <summary>
        /// Internal, reached from outside only through Create or Of.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal AwaitSignal(Boxed<Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> x) {
            signal = x;
        }
        /// <summary>
        /// Same effect as Create: a new wrapper around the given signal, with no null check.
        /// </summary>
        public static AwaitSignal Of(Boxed<Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> x) => new AwaitSignal(x);
        /// <summary>
        /// Same reference as Signal.
        /// </summary>
        public Boxed<Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> Value => signal;
        /// <summary>
        /// Field mapping (case 0, field 0) for F# reflection over the payload.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Boxed<Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>> Signal {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get {
                return signal;
            }
        }
        /// <summary>
        /// Constant 0, because there is only one case.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Tag {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get {
                return 0;
            }
        }
        /// <summary>
        /// Debugger display text; its format string differs from ToString's.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal object __DebugDisplay() {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<AwaitSignal, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<AwaitSignal, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// %A structured printing, allocating a format object on each call.
        /// </summary>
        public override string ToString() {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<AwaitSignal, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<AwaitSignal, string>, Microsoft.FSharp.Core.Unit, string, string, AwaitSignal>("%+A")).Invoke(this);
        }
    }
    /// <summary>
    /// Abstract base of a two-case union in which both cases carry a boxed unit simulation.
    /// ActionStep is case 0 and ContinuationStep is case 1. The case is known only from the runtime
    /// type, which the Is properties and Tag test.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public abstract class HoldingTimeExpr {
        /// <summary>
        /// The constructor is internal, so subclasses can only be declared inside this assembly.
        /// DynamicDependency makes trimming keep this type's fields, properties and nested types
        /// whenever the constructor is kept, so reflection over the cases still finds them.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HoldingTimeExpr))]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal HoldingTimeExpr() {
        }
        /// <summary>
        /// Builds case 0, an ActionStep, without checking the argument. Create below does the same.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static HoldingTimeExpr MakeAction(Boxed<Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit>> x) {
            return new HoldingTimeExpr.ActionStep(x);
        }
        /// <summary>
        /// The callers' other name for MakeAction.
        /// </summary>
        public static HoldingTimeExpr Create(Boxed<Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit>> x) => new HoldingTimeExpr.ActionStep(x);
        /// <summary>
        /// A type test, so it is true for an ActionStep and for any subclass of it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsActionStep {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get {
                return this is HoldingTimeExpr.ActionStep;
            }
        }
        /// <summary>
        /// Builds case 1, a ContinuationStep; null is stored unchecked.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static HoldingTimeExpr MakeContinuation(Boxed<Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit>> x) {
            return new HoldingTimeExpr.ContinuationStep(x);
        }
        /// <summary>
        /// A type test on ContinuationStep; false for every ActionStep.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsContinuationStep {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get {
                return this is HoldingTimeExpr.ContinuationStep;
            }
        }
        /// <summary>
        /// Derives the case number from the runtime type rather than from a stored field. For
        /// example, MakeAction(x).Tag gives 0 and MakeContinuation(x).Tag gives 1.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Tag {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get {
                int x;
                // Only ContinuationStep is tested, so every other subclass, ActionStep included,
                // falls through to 0.
                if (this is HoldingTimeExpr.ContinuationStep) {
                    x = 1;
                } else {
                    x = 0;
                }
                return x;
            }
        }
        /// <summary>
        /// Debugger text through a format string that differs from ToString's.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal object __DebugDisplay() {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<HoldingTimeExpr, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<HoldingTimeExpr, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// %A printing shows the case name and its payload, allocating a format object per call.
        /// </summary>
        public override string ToString() {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<HoldingTimeExpr, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<HoldingTimeExpr, string>, Microsoft.FSharp.Core.Unit, string, string, HoldingTimeExpr>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Case 0. The debugger shows it through ActionStepProxy instead of its raw field.
        /// </summary>
        [System.Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerTypeProxyAttribute(typeof(HoldingTimeExpr.ActionStepProxy))]
        [System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class ActionStep : HoldingTimeExpr {
            /// <summary>
            /// Payload of case 0, hidden from the debugger and readable in code through the hiding
            /// Tag property.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Boxed<Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit>> action;
            /// <summary>
            /// Internal, so outside callers obtain this case through MakeAction or Create.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ActionStep(Boxed<Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit>> x) {
                action = x;
            }
            /// <summary>
            /// Hides the base int Tag with new. Through an ActionStep-typed reference, Tag returns
            /// this payload; through a HoldingTimeExpr reference, it returns 0. Changing a
            /// variable's declared type therefore changes what Tag yields.
            /// </summary>
            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public new Boxed<Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit>> Tag {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get {
                    return action;
                }
            }
        }
        /// <summary>
        /// Case 1, displayed in the debugger through ContinuationStepProxy.
        /// </summary>
        [System.Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerTypeProxyAttribute(typeof(HoldingTimeExpr.ContinuationStepProxy))]
        [System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class ContinuationStep : HoldingTimeExpr {
            /// <summary>
            /// Payload of case 1. It is readonly and set only by the constructor.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Boxed<Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit>> continuation;
            /// <summary>
            /// Internal; MakeContinuation is the public route to this case.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ContinuationStep(Boxed<Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit>> x) {
                continuation = x;
            }
            /// <summary>
            /// Also hides the base Tag: a ContinuationStep-typed reference gets the payload, while
            /// a HoldingTimeExpr reference gets 1. The Field mapping (case 1, field 0) marks it as
            /// the payload for F# reflection.
            /// </summary>
            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public new Boxed<Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit>> Tag {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get {
                    return continuation;
                }
            }
        }
        /// <summary>
        /// Debugger view of an ActionStep. The field is marked never-browsable, so this proxy
        /// surfaces the payload under the name Action.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class ActionStepProxy {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal HoldingTimeExpr.ActionStep step;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public ActionStepProxy(HoldingTimeExpr.ActionStep x) {
                step = x;
            }
            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public Boxed<Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit>> Action {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get {
                    // Reads the internal field directly, bypassing the hiding Tag property.
                    return step.action;
                }
            }
        }
        /// <summary>
        /// Debugger view of a ContinuationStep, surfacing the payload under the name Continuation.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class ContinuationStepProxy {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal HoldingTimeExpr.ContinuationStep step;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public ContinuationStepProxy(HoldingTimeExpr.ContinuationStep x) {
                step = x;
            }
            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public Boxed<Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit>> Continuation {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get {
                    // Reads the internal field directly; the debugger creates this proxy through
                    // its public constructor.
                    return step.continuation;
                }
            }
        }
    }
}
