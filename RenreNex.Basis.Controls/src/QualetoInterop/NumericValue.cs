namespace QualetoInterop {
    /// <summary>
    /// This is the base of a closed set of 19 cases, numbered 0 to 18. Because the class is
    /// abstract and its constructor is internal, only types in this assembly can add cases. The
    /// attributes mark it as an F# union, so F# reflection and %A printing treat each nested case
    /// class as one union case. The debugger shows the result of __DebugDisplay() without quotes
    /// (nq).
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    [global::System.Serializable]
    public abstract class NumericValue {
        /// <summary>
        /// DynamicDependency keeps the fields, nested types and properties of NumericValue through
        /// trimming for as long as this constructor is kept. The reflection-based F# printing used
        /// by __DebugDisplay and ToString reads those members.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(NumericValue))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal NumericValue(int x) {
            // The number is set once here and never changes. Each case class passes its own fixed
            // number, and nothing checks the range, so a number outside 0 to 18 would make every
            // Is property false.
            this.tag = x;
        }

        /// <summary>
        /// This field is readonly and hidden from the debugger. Value, Tag and every Is property
        /// read it, and it is serialized along with the payload of the case.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int tag;

        /// <summary>
        /// Each case class hides this with a non-virtual `new Value` that returns its payload, so
        /// the result depends on the static type of the reference. For example, with `NumericValue
        /// v = Create(intCell)`, `v.Value` is 3, while `((IntValue)v).Value` is `intCell`. Code
        /// that needs the case number must hold the base type or use Tag.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int Value {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.tag;
            }
        }

        /// <summary>
        /// The callers' names: Wrap is Create, and Tag is the case number read by Value.
        /// </summary>
        public int Tag => this.tag;

        /// <summary>
        /// Each Wrap builds the same case as the Create overload with the same parameter type. Both
        /// allocate a new object on every call, so wrapping one cell twice gives two distinct
        /// instances. The overload is chosen from the argument's static type, and no overload
        /// checks for null: a null payload is stored and later returned as is.
        /// </summary>
        public static NumericValue Wrap(Cell<global::Microsoft.FSharp.Core.Unit> x) => new UnitValue(x);
        public static NumericValue Wrap(Cell<bool> x) => new BoolValue(x);
        public static NumericValue Wrap(Cell<string> x) => new StringValue(x);
        public static NumericValue Wrap(Cell<int> x) => new IntValue(x);
        public static NumericValue Wrap(Cell<double> x) => new DoubleValue(x);
        public static NumericValue Wrap(Cell<global::Simulation.Qualeto.SamplingStats<int>> x) => new SamplingStatsIntValue(x);
        public static NumericValue Wrap(Cell<global::Simulation.Qualeto.SamplingStats<double>> x) => new SamplingStatsDoubleValue(x);
        public static NumericValue Wrap(Cell<global::Simulation.Qualeto.TimingStats<int>> x) => new TimingStatsIntValue(x);
        public static NumericValue Wrap(Cell<global::Simulation.Qualeto.TimingStats<double>> x) => new TimingStatsDoubleValue(x);
        public static NumericValue Wrap(Cell2 x) => new FunctionValue(x);
        public static NumericValue Wrap(FloatConverter x) => new ReferenceValue(x);
        public static NumericValue Wrap(BlockNode x) => new BlockValue(x);
        public static NumericValue Wrap(ProcessRef x) => new BlockUnitValue(x);
        public static NumericValue Wrap(BlockSourceNode x) => new BlockSourceValue(x);
        public static NumericValue Wrap(Dial x) => new GeneratorBlockValue(x);
        public static NumericValue Wrap(Matrix x) => new StreamValue(x);
        public static NumericValue Wrap(AwaitSignal x) => new SignalValue(x);
        public static NumericValue Wrap(HoldingTimeExpr x) => new ProcessorValue(x);
        public static NumericValue Wrap(BlockHandle x) => new ListValue(x);

        /// <summary>
        /// Case numbers the switches name: a literal (tag 1) is read as an integer.
        /// </summary>
        public static class Tags {
            /// <summary>
            /// Literal and Integer both hold 1, the number BoolValue passes to the base constructor
            /// and IsBool compares with. IntValue and DoubleValue hold 3 and 4, the numbers of the
            /// cases with the same names.
            /// </summary>
            public const int Literal = 1;
            public const int Integer = 1;
            public const int IntValue = 3;
            public const int DoubleValue = 4;
        }

        /// <summary>
        /// Each case number lives in four places that must agree: the UnionCase attribute on the
        /// Create overload and the case class, the number the case class passes to base(), the
        /// literal in its Is property, and the first argument of the Field attributes on the case
        /// and its view. F# reflection and printing read the attributes, while Tag, Value and the
        /// Is properties read the stored number, so a mismatch makes them disagree.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(Cell<global::Microsoft.FSharp.Core.Unit> x) {
            return new UnitValue(x);
        }

        /// <summary>
        /// `this.Value` binds to the base int property even on a subclass instance, because the
        /// subclass `new Value` is not virtual. Each Is property therefore compares the stored case
        /// number, and exactly one of them is true for any instance built by Create or Wrap.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsUnit {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (0);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(Cell<bool> x) {
            return new BoolValue(x);
        }

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsBool {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (1);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(Cell<string> x) {
            return new StringValue(x);
        }

        /// <summary>
        /// This is true only for StringValue, the case built from Cell&lt;string&gt;.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsText {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (2);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(Cell<int> x) {
            return new IntValue(x);
        }

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsInt {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (3);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(Cell<double> x) {
            return new DoubleValue(x);
        }

        /// <summary>
        /// This is true only for DoubleValue, the case built from Cell&lt;double&gt;.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsFloat {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (4);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 5)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(Cell<global::Simulation.Qualeto.SamplingStats<int>> x) {
            return new SamplingStatsIntValue(x);
        }

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsIntSamplingStats {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (5);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 6)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(Cell<global::Simulation.Qualeto.SamplingStats<double>> x) {
            return new SamplingStatsDoubleValue(x);
        }

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsFloatSamplingStats {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (6);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 7)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(Cell<global::Simulation.Qualeto.TimingStats<int>> x) {
            return new TimingStatsIntValue(x);
        }

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsIntTimingStats {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (7);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 8)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(Cell<global::Simulation.Qualeto.TimingStats<double>> x) {
            return new TimingStatsDoubleValue(x);
        }

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsFloatTimingStats {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (8);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 9)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(Cell2 x) {
            return new FunctionValue(x);
        }

        /// <summary>
        /// This is true only for FunctionValue, the case built from Cell2.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsCell {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (9);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 10)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(FloatConverter x) {
            return new ReferenceValue(x);
        }

        /// <summary>
        /// This is true only for ReferenceValue, the case that wraps a FloatConverter.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsGrid {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (10);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 11)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(BlockNode x) {
            return new BlockValue(x);
        }

        /// <summary>
        /// This is true only for BlockValue, which wraps a BlockNode. It is false for StreamValue,
        /// even though that case wraps a Matrix.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsMatrix {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (11);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 12)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(ProcessRef x) {
            return new BlockUnitValue(x);
        }

        /// <summary>
        /// This is true only for BlockUnitValue, the case that wraps a ProcessRef.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsVector {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (12);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 13)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(BlockSourceNode x) {
            return new BlockSourceValue(x);
        }

        /// <summary>
        /// This is true only for BlockSourceValue, the case that wraps a BlockSourceNode.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsTable {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (13);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 14)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(Dial x) {
            return new GeneratorBlockValue(x);
        }

        /// <summary>
        /// This is true only for GeneratorBlockValue, the case that wraps a Dial.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsQueue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (14);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 15)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(Matrix x) {
            return new StreamValue(x);
        }

        /// <summary>
        /// This is true only for StreamValue, the case that wraps a Matrix.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsLedger {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (15);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 16)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(AwaitSignal x) {
            return new SignalValue(x);
        }

        /// <summary>
        /// This is true only for SignalValue, the case that wraps an AwaitSignal.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsTree {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (16);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 17)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(HoldingTimeExpr x) {
            return new ProcessorValue(x);
        }

        /// <summary>
        /// This is true only for ProcessorValue, the case that wraps a HoldingTimeExpr.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsGraph {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (17);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 18)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static NumericValue Create(BlockHandle x) {
            return new ListValue(x);
        }

        /// <summary>
        /// This is true only for ListValue, the case that wraps a BlockHandle.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsStack {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            get { return this.Value == (18);
            }
        }

        /// <summary>
        /// The DebuggerDisplay attributes on the base and on every case class call this. It formats
        /// with the F# printf string "%+0.8A", which is separate from the format ToString uses.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal string __DebugDisplay() {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::QualetoInterop.NumericValue, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// This formats the value with the F# "%+A" printf string, which walks the union through
        /// reflection and so depends on the CompilationMapping attributes matching the case
        /// numbers.
        /// </summary>
        public override string ToString() {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<NumericValue, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::QualetoInterop.NumericValue, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::QualetoInterop.NumericValue>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Case 0 wraps a Cell&lt;Unit&gt;, and IsUnit tests for it. Item and Value return the same
        /// field. In the debugger, UnitCaseView replaces the member list of this class.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(UnitCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class UnitValue : NumericValue {
            /// <summary>
            /// Only Create and Wrap in this assembly call this, and base(0) fixes the case number
            /// for the life of the object.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal UnitValue(Cell<global::Microsoft.FSharp.Core.Unit> x) : base(0) {
                this.unitValue = x;
            }

            /// <summary>
            /// The field is readonly, so the payload cannot be swapped after construction.
            /// UnitCaseView reads it directly.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Cell<global::Microsoft.FSharp.Core.Unit> unitValue;

            public Cell<global::Microsoft.FSharp.Core.Unit> Item => this.unitValue;

            /// <summary>
            /// `new` hides the base int Value. Through a UnitValue reference this returns the cell;
            /// through a NumericValue reference the same object yields 0.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new Cell<global::Microsoft.FSharp.Core.Unit> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.unitValue;
                }
            }
        }

        /// <summary>
        /// Case 1 wraps a Cell&lt;bool&gt;. This is the number that Tags.Literal and Tags.Integer
        /// hold, and IsBool tests for it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(BoolCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class BoolValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BoolValue(Cell<bool> x) : base(1) {
                this.boolValue = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Cell<bool> boolValue;

            public Cell<bool> Item => this.boolValue;

            /// <summary>
            /// Through a BoolValue reference this returns the cell; through NumericValue the same
            /// object yields 1.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new Cell<bool> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.boolValue;
                }
            }
        }

        /// <summary>
        /// Case 2 wraps a Cell&lt;string&gt;. IsText tests for it, and TextCaseView shows it in the
        /// debugger.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(TextCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class StringValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StringValue(Cell<string> x) : base(2) {
                this.textValue = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Cell<string> textValue;

            public Cell<string> Item => this.textValue;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new Cell<string> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.textValue;
                }
            }
        }

        /// <summary>
        /// Case 3 wraps a Cell&lt;int&gt;. It matches Tags.IntValue, and IsInt tests for it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(IntCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class IntValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IntValue(Cell<int> x) : base(3) {
                this.intValue = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Cell<int> intValue;

            public Cell<int> Item => this.intValue;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new Cell<int> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.intValue;
                }
            }
        }

        /// <summary>
        /// Case 4 wraps a Cell&lt;double&gt;. It matches Tags.DoubleValue, and IsFloat tests for
        /// it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(FloatCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class DoubleValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal DoubleValue(Cell<double> x) : base(4) {
                this.floatValue = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Cell<double> floatValue;

            public Cell<double> Item => this.floatValue;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new Cell<double> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.floatValue;
                }
            }
        }

        /// <summary>
        /// Case 5 wraps a cell of integer SamplingStats. IsIntSamplingStats tests for it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 5)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(IntSamplingCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class SamplingStatsIntValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SamplingStatsIntValue(Cell<global::Simulation.Qualeto.SamplingStats<int>> x) : base(5) {
                this.intSamplingStats = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Cell<global::Simulation.Qualeto.SamplingStats<int>> intSamplingStats;

            public Cell<global::Simulation.Qualeto.SamplingStats<int>> Item => this.intSamplingStats;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new Cell<global::Simulation.Qualeto.SamplingStats<int>> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.intSamplingStats;
                }
            }
        }

        /// <summary>
        /// Case 6 wraps a cell of double SamplingStats. IsFloatSamplingStats tests for it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 6)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(FloatSamplingCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class SamplingStatsDoubleValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SamplingStatsDoubleValue(Cell<global::Simulation.Qualeto.SamplingStats<double>> x) : base(6) {
                this.floatSamplingStats = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Cell<global::Simulation.Qualeto.SamplingStats<double>> floatSamplingStats;

            public Cell<global::Simulation.Qualeto.SamplingStats<double>> Item => this.floatSamplingStats;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new Cell<global::Simulation.Qualeto.SamplingStats<double>> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.floatSamplingStats;
                }
            }
        }

        /// <summary>
        /// Case 7 wraps a cell of integer TimingStats. IsIntTimingStats tests for it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 7)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(IntTimingCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class TimingStatsIntValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TimingStatsIntValue(Cell<global::Simulation.Qualeto.TimingStats<int>> x) : base(7) {
                this.intTimingStats = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Cell<global::Simulation.Qualeto.TimingStats<int>> intTimingStats;

            public Cell<global::Simulation.Qualeto.TimingStats<int>> Item => this.intTimingStats;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new Cell<global::Simulation.Qualeto.TimingStats<int>> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.intTimingStats;
                }
            }
        }

        /// <summary>
        /// Case 8 wraps a cell of double TimingStats. IsFloatTimingStats tests for it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 8)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(FloatTimingCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class TimingStatsDoubleValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TimingStatsDoubleValue(Cell<global::Simulation.Qualeto.TimingStats<double>> x) : base(8) {
                this.floatTimingStats = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Cell<global::Simulation.Qualeto.TimingStats<double>> floatTimingStats;

            public Cell<global::Simulation.Qualeto.TimingStats<double>> Item => this.floatTimingStats;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new Cell<global::Simulation.Qualeto.TimingStats<double>> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.floatTimingStats;
                }
            }
        }

        /// <summary>
        /// Case 9 wraps a Cell2, which is a separate type from the Cell&lt;T&gt; payloads of cases
        /// 0 to 8. IsCell tests for it, and CellCaseView shows it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 9)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(CellCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class FunctionValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal FunctionValue(Cell2 x) : base(9) {
                this.cellValue = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Cell2 cellValue;

            public Cell2 Item => this.cellValue;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new Cell2 Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.cellValue;
                }
            }
        }

        /// <summary>
        /// Case 10 wraps a FloatConverter. IsGrid tests for it, and GridCaseView shows it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 10)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(GridCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class ReferenceValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ReferenceValue(FloatConverter x) : base(10) {
                this.gridValue = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FloatConverter gridValue;

            public FloatConverter Item => this.gridValue;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new FloatConverter Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.gridValue;
                }
            }
        }

        /// <summary>
        /// Case 11 wraps a BlockNode. IsMatrix tests for it, and MatrixCaseView shows it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 11)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(MatrixCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class BlockValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BlockValue(BlockNode x) : base(11) {
                this.matrixValue = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly BlockNode matrixValue;

            public BlockNode Item => this.matrixValue;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new BlockNode Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.matrixValue;
                }
            }
        }

        /// <summary>
        /// Case 12 wraps a ProcessRef. IsVector tests for it, and VectorCaseView shows it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 12)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(VectorCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class BlockUnitValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BlockUnitValue(ProcessRef x) : base(12) {
                this.vectorValue = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly ProcessRef vectorValue;

            public ProcessRef Item => this.vectorValue;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new ProcessRef Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.vectorValue;
                }
            }
        }

        /// <summary>
        /// Case 13 wraps a BlockSourceNode. IsTable tests for it, and TableCaseView shows it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 13)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(TableCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class BlockSourceValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BlockSourceValue(BlockSourceNode x) : base(13) {
                this.tableValue = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly BlockSourceNode tableValue;

            public BlockSourceNode Item => this.tableValue;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new BlockSourceNode Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.tableValue;
                }
            }
        }

        /// <summary>
        /// Case 14 wraps a Dial. IsQueue tests for it, and QueueCaseView shows it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 14)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(QueueCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class GeneratorBlockValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal GeneratorBlockValue(Dial x) : base(14) {
                this.queueValue = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Dial queueValue;

            public Dial Item => this.queueValue;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new Dial Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.queueValue;
                }
            }
        }

        /// <summary>
        /// Case 15 wraps a Matrix. IsLedger tests for it; IsMatrix does not, because that tests
        /// case 11.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 15)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(LedgerCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class StreamValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StreamValue(Matrix x) : base(15) {
                this.ledgerValue = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Matrix ledgerValue;

            public Matrix Item => this.ledgerValue;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new Matrix Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.ledgerValue;
                }
            }
        }

        /// <summary>
        /// Case 16 wraps an AwaitSignal. IsTree tests for it, and TreeCaseView shows it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 16)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(TreeCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class SignalValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SignalValue(AwaitSignal x) : base(16) {
                this.treeValue = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly AwaitSignal treeValue;

            public AwaitSignal Item => this.treeValue;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new AwaitSignal Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.treeValue;
                }
            }
        }

        /// <summary>
        /// Case 17 wraps a HoldingTimeExpr. IsGraph tests for it, and GraphCaseView shows it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 17)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(GraphCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class ProcessorValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ProcessorValue(HoldingTimeExpr x) : base(17) {
                this.graphValue = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly HoldingTimeExpr graphValue;

            public HoldingTimeExpr Item => this.graphValue;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new HoldingTimeExpr Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.graphValue;
                }
            }
        }

        /// <summary>
        /// Case 18 is the highest number. A new case would take 19 and needs its own Create and
        /// Wrap overloads, Is property, case class and view, all carrying that same number.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 18)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(StackCaseView))]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        public class ListValue : NumericValue {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ListValue(BlockHandle x) : base(18) {
                this.stackValue = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly BlockHandle stackValue;

            public BlockHandle Item => this.stackValue;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public new BlockHandle Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.stackValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy that UnitValue names in DebuggerTypeProxy. The debugger
        /// builds it from the case object and lists only the public Value, since the stored field
        /// is hidden. It is internal, so it stays out of the public surface.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class UnitCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public UnitCaseView(global::QualetoInterop.NumericValue.UnitValue x) {
                this.unitCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.UnitValue unitCase;

            /// <summary>
            /// This reads the internal field directly instead of the hiding property, so the result
            /// does not depend on how the case is typed.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Cell<global::Microsoft.FSharp.Core.Unit> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.unitCase.unitValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for BoolValue. It shows the Cell&lt;bool&gt; payload in place
        /// of the case's own members.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class BoolCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public BoolCaseView(global::QualetoInterop.NumericValue.BoolValue x) {
                this.boolCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.BoolValue boolCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Cell<bool> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.boolCase.boolValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for StringValue, whose view name follows IsText rather than
        /// the class name.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class TextCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TextCaseView(global::QualetoInterop.NumericValue.StringValue x) {
                this.textCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.StringValue textCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Cell<string> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.textCase.textValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for IntValue. It shows the Cell&lt;int&gt; payload.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class IntCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IntCaseView(global::QualetoInterop.NumericValue.IntValue x) {
                this.intCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.IntValue intCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Cell<int> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.intCase.intValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for DoubleValue, whose view name follows IsFloat.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class FloatCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public FloatCaseView(global::QualetoInterop.NumericValue.DoubleValue x) {
                this.floatCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.DoubleValue floatCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Cell<double> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.floatCase.floatValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for SamplingStatsIntValue, case 5.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class IntSamplingCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IntSamplingCaseView(global::QualetoInterop.NumericValue.SamplingStatsIntValue x) {
                this.intSamplingCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.SamplingStatsIntValue intSamplingCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Cell<global::Simulation.Qualeto.SamplingStats<int>> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.intSamplingCase.intSamplingStats;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for SamplingStatsDoubleValue, case 6.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class FloatSamplingCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public FloatSamplingCaseView(global::QualetoInterop.NumericValue.SamplingStatsDoubleValue x) {
                this.floatSamplingCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.SamplingStatsDoubleValue floatSamplingCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Cell<global::Simulation.Qualeto.SamplingStats<double>> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.floatSamplingCase.floatSamplingStats;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for TimingStatsIntValue, case 7.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class IntTimingCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IntTimingCaseView(global::QualetoInterop.NumericValue.TimingStatsIntValue x) {
                this.intTimingCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.TimingStatsIntValue intTimingCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Cell<global::Simulation.Qualeto.TimingStats<int>> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.intTimingCase.intTimingStats;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for TimingStatsDoubleValue, case 8.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class FloatTimingCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public FloatTimingCaseView(global::QualetoInterop.NumericValue.TimingStatsDoubleValue x) {
                this.floatTimingCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.TimingStatsDoubleValue floatTimingCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Cell<global::Simulation.Qualeto.TimingStats<double>> Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.floatTimingCase.floatTimingStats;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for FunctionValue. It shows the Cell2 payload.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class CellCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CellCaseView(global::QualetoInterop.NumericValue.FunctionValue x) {
                this.cellCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.FunctionValue cellCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Cell2 Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.cellCase.cellValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for ReferenceValue. It shows the FloatConverter payload.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class GridCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public GridCaseView(global::QualetoInterop.NumericValue.ReferenceValue x) {
                this.gridCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.ReferenceValue gridCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public FloatConverter Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.gridCase.gridValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for BlockValue. It shows the BlockNode payload, not a Matrix.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class MatrixCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public MatrixCaseView(global::QualetoInterop.NumericValue.BlockValue x) {
                this.matrixCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.BlockValue matrixCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public BlockNode Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.matrixCase.matrixValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for BlockUnitValue. It shows the ProcessRef payload.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class VectorCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public VectorCaseView(global::QualetoInterop.NumericValue.BlockUnitValue x) {
                this.vectorCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.BlockUnitValue vectorCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ProcessRef Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.vectorCase.vectorValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for BlockSourceValue. It shows the BlockSourceNode payload.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class TableCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TableCaseView(global::QualetoInterop.NumericValue.BlockSourceValue x) {
                this.tableCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.BlockSourceValue tableCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public BlockSourceNode Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.tableCase.tableValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for GeneratorBlockValue. It shows the Dial payload.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class QueueCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public QueueCaseView(global::QualetoInterop.NumericValue.GeneratorBlockValue x) {
                this.queueCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.GeneratorBlockValue queueCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Dial Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.queueCase.queueValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for StreamValue. It shows the Matrix payload.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class LedgerCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public LedgerCaseView(global::QualetoInterop.NumericValue.StreamValue x) {
                this.ledgerCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.StreamValue ledgerCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Matrix Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.ledgerCase.ledgerValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for SignalValue. It shows the AwaitSignal payload.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class TreeCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TreeCaseView(global::QualetoInterop.NumericValue.SignalValue x) {
                this.treeCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.SignalValue treeCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public AwaitSignal Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.treeCase.treeValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for ProcessorValue. It shows the HoldingTimeExpr payload.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class GraphCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public GraphCaseView(global::QualetoInterop.NumericValue.ProcessorValue x) {
                this.graphCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.ProcessorValue graphCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public HoldingTimeExpr Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.graphCase.graphValue;
                }
            }
        }

        /// <summary>
        /// This is the debugger proxy for ListValue, case 18. It shows the BlockHandle payload.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName()]
        internal class StackCaseView {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public StackCaseView(global::QualetoInterop.NumericValue.ListValue x) {
                this.stackCase = x;
            }

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::QualetoInterop.NumericValue.ListValue stackCase;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18, 0)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public BlockHandle Value {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get { return this.stackCase.stackValue;
                }
            }
        }
    }
}
