using System;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using System.Linq;
using System.CodeDom;

namespace ModelExpressions
{
    /// <summary>
    /// Represents a note that applies a simulation monad to an initial stochastic process.
    /// </summary>
    public partial class ApplyExpression : global::App.Expressions.SamplingTermBase
    {
        private global::CodeDomAdapters.Expression[] bmn;
        private global::CodeDomAdapters.Expression bmm;
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="computation">A computation in a simulation monad</param>
        /// <param name="args">A set of arguments that correspond to the events of initial stochastic process</param>
        public ApplyExpression(global::CodeDomAdapters.Expression computation, params global::CodeDomAdapters.Expression[] args)
        {
            this.bmm = computation;
            this.bmn = args;
        }

        /// <summary>
        /// Substitutes the terms with other expression.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
        {
            global::CodeDomAdapters.Expression[] args1 = new global::CodeDomAdapters.Expression [this.bmn.Length];

            for (int i = 0; i < this.bmn.Length; i++) {
                args1 [i] = this.bmn [i].Derivative(unit);
            }

            return new global::ModelExpressions.ApplyExpression(this.bmm.Derivative(unit), args1);
        }

        /// <summary>
        /// Substitutes the indices and returns a new term.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
        {
            global::CodeDomAdapters.Expression[] args1 = new global::CodeDomAdapters.Expression [this.bmn.Length];

            for (int i = 0; i < this.bmn.Length; i++) {
                args1 [i] = this.bmn [i].Gradient(unit);
            }

            return new global::ModelExpressions.ApplyExpression(this.bmm.Gradient(unit), args1);
        }

        /// <summary>
        /// This is the tolerant form of InferType and follows the same rules. It returns
        /// CounterDefaults.a instead of throwing, for use during the initial pass.
        /// </summary>
        private global::ModelGraph.TypeMask TryInferType(global::CodeDomAdapters.ArrayValueType m)
        {
            if (m == null) {
                return global::CodeDomAdapters.CounterDefaults.a;
            }

            // The computation must take exactly as many arguments as this term has. Zero arguments
            // is accepted when the counts match.
            if (m.HasMarked().Depth() != this.bmn.Length) {
                return global::CodeDomAdapters.CounterDefaults.a;    
            }

            // The mask starts at SizedNested and is intersected with each argument's options in
            // turn. Every argument must stay Sized, and Nested survives only if every argument
            // keeps it.
            global::ModelGraph.TypeMask k = global::ModelGraph.TypeMask.SizedNested;

            for (int i = 0; i < this.bmn.Length; i++) {
                if (!global::ModelGraph.TypeMask.IsSized(k = k.Intersect(this.bmn [i].Simplify().Options()))) {
                    return global::CodeDomAdapters.CounterDefaults.a;
                }
            }

            // If any argument drops Nested, the result type is turned negative with ToNegative.
            if (!global::ModelGraph.TypeMask.IsNested(k)) {
                return m.GetQualifier().ToNegative();
            } else {
                return m.GetQualifier();
            }
        }

        /// <summary>
        /// This is the strict form of TryInferType. It applies the same checks, but throws
        /// InvalidTermException on a null type or an arity mismatch, naming the computation. On a
        /// bad argument it names that argument.
        /// </summary>
        private global::ModelGraph.TypeMask InferType(global::CodeDomAdapters.ArrayValueType m)
        {
            if (m == null) {
                throw new global::CacheMetricExpressions.InvalidTermException(this.bmm); 
            }

            if (m.HasMarked().Depth() != this.bmn.Length) {
                throw new global::CacheMetricExpressions.InvalidTermException(this.bmm); 
            }

            global::ModelGraph.TypeMask k = global::ModelGraph.TypeMask.SizedNested;

            for (int i = 0; i < this.bmn.Length; i++) {
                if (!global::ModelGraph.TypeMask.IsSized(k = k.Intersect(this.bmn [i].Normalize().Options()))) {
                    throw new global::CacheMetricExpressions.InvalidTermException(this.bmn [i]);
                }
            }

            if (!global::ModelGraph.TypeMask.IsNested(k)) {
                return m.GetQualifier().ToNegative();
            } else {
                return m.GetQualifier();
            }
        }

        /// <summary>
        /// Returns an initial, possibly non-recursive expression that defines the note.
        /// </summary>
        public override global::ModelGraph.Marker Simplify()
        {
            // The computation's type is found with the same pass as the arguments. The cast to
            // ArrayValueType gives null for any other type, and null is then treated as an invalid
            // term.
            return new global::ModelGraph.Marker(this.TryInferType(this.bmm.Simplify().Options() as global::CodeDomAdapters.ArrayValueType));
        }

        /// <summary>
        /// Returns a final, possibly non-recursive expression that defines the note.
        /// </summary>
        public override global::ModelGraph.Marker Normalize()
        {
            return new global::ModelGraph.Marker(this.InferType(this.bmm.Normalize().Options() as global::CodeDomAdapters.ArrayValueType));
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        public override string Describe(string v)
        {
            string args = global::ModelGraph.ResultFormatter.FormatList(
                (from arg in this.bmn
                 select (arg.Describe(v))).ToArray());

            return string.Format(@"simulation.Bind({0}, function(a) {{
  return simulation.Bind(SimulationModule.OfArray({1}), function(xs) {{
    return simulation.Return(TranslationOptionModule.Nths(a, xs));
  }});
}})", this.bmm.Describe(v), args);
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        /// <param name="g">The code generator visitor.</param>
        public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes g)
        {
            // The cast requires the computation's generator to implement IIndexBinder. Any other
            // generator throws InvalidCastException here.
            global::App.Expressions.IIndexBinder o = (global::App.Expressions.IIndexBinder)this.bmm.CreateExpression(g);
            return o.BindArguments(g, this.RenderArguments(g));
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        /// <param name="g">The code generator visitor.</param>
        /// <param name="args">The output code expressions that correspond to the event streams of initial expression.</param>
        public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes g, CodeExpression[] args)
        {
            global::App.Expressions.IIndexBinder o = (global::App.Expressions.IIndexBinder)this.bmm.CreateIndexedExpression(g, args);
            return o.BindArguments(g, this.RenderArguments(g, args));
        }

        /// <summary>
        /// Every argument is rendered with RenderNegated, which ThatBinding and TimeBinding render
        /// as an Int32 conversion. Each argument generator must therefore implement IRoundOperator.
        /// </summary>
        private CodeExpression[] RenderArguments(global::ModelGraph.SimulationCodeTypes s)
        {
            CodeExpression[] args = new CodeExpression [this.bmn.Length];

            for (int i = 0; i < this.bmn.Length; i++) {
                args [i] = ((global::CacheMetricExpressions.IRoundOperator)this.bmn [i].CreateExpression(s)).RenderNegated(s);
            }

            return args;
        }

        private CodeExpression[] RenderArguments(global::ModelGraph.SimulationCodeTypes s, CodeExpression[] e)
        {
            CodeExpression[] args = new CodeExpression [this.bmn.Length];

            for (int i = 0; i < this.bmn.Length; i++) {
                args [i] = ((global::CacheMetricExpressions.IRoundOperator)this.bmn [i].CreateIndexedExpression(s, e)).RenderNegated(s);
            }

            return args;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(this.bmm.ToString()).Append(" [");

            for (int i = 0; i < this.bmn.Length; i++) {
                if (i > 0) {
                    builder.Append(", ");
                }
                builder.Append(this.bmn [i].ToString());
            }

            builder.Append(']');
            return builder.ToString();
        }
    }

    /// <summary>
    /// Represents a call of the node.
    /// </summary>
    public partial class SystemVariable : global::App.Expressions.SamplingTermBase
    {
        private global::ModelGraph.DataUnit bmu;
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="unit">A unit of computation that contains the node.</param>
        public SystemVariable(global::ModelGraph.DataUnit unit)
        {
            this.bmu = unit;
        }

        /// <summary>
        /// Returns an initial, possibly non-recursive expression that defines the node.
        /// </summary>
        public override global::ModelGraph.Marker Simplify()
        {
            return this.bmu.GetStyle();
        }

        /// <summary>
        /// Returns a final, possibly non-recursive expression that defines the node.
        /// </summary>
        public override global::ModelGraph.Marker Normalize()
        {
            return this.bmu.GetStyle();
        }

        /// <summary>
        /// Substitutes the terms with other expression.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
        {
            // A substitution may only move between units in the same scope. The check comes first,
            // so a foreign unit never reaches GetInputs().
            if (unit.GetScope() != this.bmu.GetScope())
                throw new ArgumentException("The system of equations must be the same");

            // When the target unit has the same key, the referenced unit's index must accept the
            // target's index, if it has one. After that the reference is redirected to the init
            // unit.
            if (unit.GetUnitKey() == this.bmu.GetUnitKey()) {
                if (this.bmu.GetContext().GetLayer() != null && !this.bmu.GetContext().GetLayer().Matches(unit.GetContext ().GetLayer ())) {
                    throw new ArgumentException ("The substitute index is invalid");
                }

                global::ModelGraph.DataUnit unit2 = this.bmu.GetInitUnit();
                // The init unit is recorded as an input of the target even when it is the
                // referenced unit itself.
                unit.GetInputs().AddUnit(unit2);

                if (!object.ReferenceEquals(unit2, this.bmu)) {
                    return new global::ModelExpressions.SystemVariable(unit2);
                } else {
                    // just ignore substitution
                    return this;
                }
            } else {
                // For a different unit, the reference is rebuilt by name from the init owner and
                // translated again. It is lifted first when this unit is an init unit.
                global::CodeDomAdapters.Expression t = new global::ModelExpressions.BlockReference(global::App.Expressions.SubstitutingScope.SubstituteName(this.bmu.GetInitOwner()));
                t = this.bmu.IsInitUnit() ? global::CodeDomAdapters.Expression.LiftReference(t) : t;
                t = t.Derivative(unit);

                // The rebuilt reference must translate back into a SystemVariable. Anything else
                // means the name did not resolve to a plain unit reference.
                if (!(t is global::ModelExpressions.SystemVariable)) {
                    throw new InvalidOperationException("The substitute term can be converted to itself only!");
                }

                return t;
            }
        }

        /// <summary>
        /// Substitutes the indices and returns a new term.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
        {
            if (unit.GetScope() != this.bmu.GetScope()) {
                throw new ArgumentException("The system of equations must be the same");
            }

            if (unit.GetUnitKey() == this.bmu.GetUnitKey()) {
                if (this.bmu.GetContext().GetLayer() != null && !this.bmu.GetContext().GetLayer().Matches(unit.GetContext().GetLayer())) {
                    throw new ArgumentException("The substitute index is invalid");
                }

                // Gradient registers the referenced unit itself as the input, not its init unit,
                // and returns this term unchanged.
                unit.GetInputs().AddUnit(this.bmu);
                return this;
            }

            global::CodeDomAdapters.Expression t = new global::ModelExpressions.BlockReference(global::App.Expressions.SubstitutingScope.SubstituteName(this.bmu.GetInitOwner()));
            t = this.bmu.IsInitUnit() ? global::CodeDomAdapters.Expression.LiftReference(t) : t;
            t = t.Gradient(unit);

            if (!(t is global::ModelExpressions.SystemVariable)) {
                throw new InvalidOperationException("The substitute term can be converted to itself only!");
            }

            return t;
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        public override string Describe(string v)
        {
            // The script looks the value up by the unit's id in the map of the variable named v.
            return string.Format("{0}.get_Map().eval().get_Item({1})", v, this.bmu.GetId());
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        /// <param name="g">The code generator visitor.</param>
        public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes g)
        {
            return this.bmu.GetValue().CreateExpression(g);
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        /// <param name="g">The code generator visitor.</param>
        /// <param name="args">The output code expressions that correspond to the event streams.</param>
        public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes g, CodeExpression[] args)
        {
            return this.bmu.GetValue().CreateIndexedExpression(g, args);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return this.bmu.Describe();
        }
    }

    /// <summary>
    /// Represents the operation of the 'step' data function type.
    /// </summary>
    public partial class StepExpression : global::App.Expressions.SamplingTermBase
    {
        private global::CodeDomAdapters.Expression bmw;
        private global::ModelGraph.Unit2 bmv;
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="op">The operation.</param>
        /// <param name="arg">The argument of this operation.</param>
        public StepExpression(global::ModelGraph.Unit2 op, global::CodeDomAdapters.Expression arg)
        {
            this.bmv = op;
            this.bmw = arg;
        }

        /// <summary>
        /// Substitutes the terms with other expression.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
        {
            return new global::ModelExpressions.StepExpression(this.bmv, this.bmw.Derivative(unit));
        }

        /// <summary>
        /// Substitutes the indices and returns a new term.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
        {
            return new global::ModelExpressions.StepExpression(this.bmv, this.bmw.Gradient(unit));
        }

        /// <summary>
        /// The argument must be Shared, which the InferType message describes as a table reference.
        /// The result is always Bounded.
        /// </summary>
        private global::ModelGraph.TypeMask TryInferType(global::ModelGraph.TypeMask m)
        {
            if (!global::ModelGraph.TypeMask.IsShared(m)) {
                return global::CodeDomAdapters.CounterDefaults.a;
            }

            return global::ModelGraph.TypeMask.Bounded;
        }

        private global::ModelGraph.TypeMask InferType(global::ModelGraph.TypeMask m)
        {
            if (!global::ModelGraph.TypeMask.IsShared(m)) {
                throw new global::CacheMetricExpressions.InvalidTermException(this, "The argument must be a table reference");
            }

            return global::ModelGraph.TypeMask.Bounded;
        }

        /// <summary>
        /// Returns an initial, possibly non-recursive expression that defines how to initially calculate the term.
        /// </summary>
        public override global::ModelGraph.Marker Simplify()
        {
            return new global::ModelGraph.Marker(this.TryInferType(this.bmw.Simplify().Options()));
        }

        /// <summary>
        /// Returns a final, possibly non-recursive expression that defines how to initially calculate the term.
        /// </summary>
        public override global::ModelGraph.Marker Normalize()
        {
            return new global::ModelGraph.Marker(this.InferType(this.bmw.Normalize().Options()));
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        public override string Describe(string v)
        {
            return string.Format(@"simulation.Bind({0}, function(x) {{
  return simulation.Return(TranslationOptionModule.StepwiseTable(x));
}})", this.bmw.Describe(v));
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        /// <param name="g">The code generator visitor.</param>
        public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes g)
        {
            return new global::ModelExpressions.StepExpression.StepBinding(this, g);
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        /// <param name="g">The code generator visitor.</param>
        public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes g, CodeExpression[] args)
        {
            return new global::ModelExpressions.StepExpression.StepBinding(this, g, args);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            // Only Value0, which prints as "step", is supported. Any other operation throws, both
            // here and in RenderArgs.
            switch (this.bmv) {
                case global::ModelGraph.Unit2.Value0:
                    return "step (" + this.bmw + ")";
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Defines the term performing the operation of 'step'.
        /// </summary>
        protected partial class StepBinding : global::CacheMetricExpressions.IIndexOperator, global::Core.ICodeGenerator
        {
            private System.CodeDom.CodeExpression[] bmy;
            private global::ModelExpressions.StepExpression bmx;
            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="op">The parent operation.</param>
            /// <param name="g">The code generation visitor.</param>
            public StepBinding(global::ModelExpressions.StepExpression op, global::ModelGraph.SimulationCodeTypes g)
                : this(op, g, null)
            {
            }

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="op">The parent operation.</param>
            /// <param name="g">The code generation visitor.</param>
            /// <param name="args">The output code expressions that correspond to the event streams.</param>
            public StepBinding(global::ModelExpressions.StepExpression op, global::ModelGraph.SimulationCodeTypes g, CodeExpression[] args)
            {
                this.bmx = op;
                this.bmy = args;
            }

            /// <summary>
            /// Computes the specified term and returns the result.
            /// </summary>
            private global::Core.ICodeGenerator CreateArgumentGenerator(global::ModelGraph.SimulationCodeTypes g)
            {
                // A null argument array means the unindexed constructor was used, so the table
                // argument is generated without indices.
                return
                    this.bmy == null ?
                    this.bmx.bmw.CreateExpression(g) :
                    this.bmx.bmw.CreateIndexedExpression(g, this.bmy);
            }

            /// <summary>
            /// Returns the code expression that corresponds to the table expression.
            /// </summary>
            /// <param name="g">The code generation visitor.</param>
            /// <param name="args">The target expressions.</param>
            public virtual CodeExpression RenderArgs(global::ModelGraph.SimulationCodeTypes g, global::CacheMetricExpressions.IRoundOperator[] args)
            {
                // The step function takes exactly one argument, which becomes the third argument
                // of BuiltInFunctions.Transform.
                if (args.Length != 1) {
                    throw new global::CacheMetricExpressions.InvalidTermException(this.bmx, "Expected only one argument");
                }

                switch (this.bmx.bmv) {
                    case global::ModelGraph.Unit2.Value0:
                        // The cast requires the table argument's generator to be a table translator.
                        // Its X and Y references become the first two arguments of Transform.
                        global::CacheMetricExpressions.TranslatorBase c = (global::CacheMetricExpressions.TranslatorBase)this.CreateArgumentGenerator(g);

                        CodeExpression x = c.CreateXReference(g);
                        CodeExpression y = c.CreateYReference(g);

                        return new CodeMethodInvokeExpression(
                            new CodeTypeReferenceExpression(typeof(global::RenreNex.Lang.Simulations.Utils.BuiltInFunctions)),
                        "Transform", x, y, args[0].Render5(g));

                    default:
                        throw new InvalidOperationException();
                }
            }
        }
    }

    /// <summary>
    /// Represents the operation of the 'table' data function type.
    /// </summary>
    public partial class TableExpression : global::App.Expressions.ComputationFunction
    {
        private static int bna;
        private double[] bnd;
        private double[] bnc;
        private double[] bnb;
        private TableExpression(double[] xs, double[] ys, double[] ds)
        {
            this.bnb = xs;
            this.bnc = ys;
            this.bnd = ds;
        }

        /// <summary>
        /// Substitutes the terms with other expression.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
        {
            return this.CreateUnit(unit);
        }

        /// <summary>
        /// Substitutes the indices and returns a new term.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
        {
            return this.CreateUnit(unit);
        }

        private global::CodeDomAdapters.Expression CreateUnit(global::ModelGraph.DataUnit unit)
        {
            global::ModelGraph.ChangeArgs s = unit.GetContext();
            // The static counter gives each unit a distinct name within the process. It starts at
            // 1 and is never reset, so the numbers keep growing across translations.
            global::ModelGraph.DataUnit unit2 = new global::App.Expressions.ProcessBuilder(s, "(table-" + global::ModelExpressions.TableExpression.bna++ + ")").Value().Lookup("(value)");
            // The new unit is registered as an input of the calling unit before it gets its value.
            // Derivative and Gradient both go through here, so both create a fresh unit on every
            // call.
            unit.GetInputs().AddUnit(unit2);
            unit2.SetValue(new global::ComputeNodes.TableExpression(this, this.bnb, this.bnc, this.bnd));
            return new global::Expressions.MapReference(unit2);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return global::ModelExpressions.TableExpression.FormatTable(this.bnb, this.bnc);
        }

        /// <summary>
        /// Returns a string document for the specified table.
        /// </summary>
        public static string FormatTable(double[] xs, double[] ys)
        {
            StringBuilder builder = new StringBuilder("table (");

            for (int i = 0; i < xs.Length; i++) {
                global::ModelExpressions.TableExpression.AppendPoint(i, xs, ys, builder);
            }

            return builder.Append(')').ToString();
        }

        /// <summary>
        /// Returns a string document for the specified table.
        /// </summary>
        public static string FormatTableTruncated(double[] xs, double[] ys, int count)
        {
            StringBuilder builder = new StringBuilder("table (");

            // When count is between 1 and xs.Length - 1, the first count - 1 points are written,
            // then ", ...", then the last point. For count 3 and five points the output is points
            // 0 and 1, then "...", then point 4. Any other count prints every point.
            if (0 < count && count < xs.Length) {
                for (int i = 0; i < count - 1; i++) {
                    AppendPoint(i, xs, ys, builder);
                }

                builder.Append(", ...");

                // The last point is always kept in the truncated form, so the upper end of the
                // table is still visible.
                AppendPoint(xs.Length - 1, xs, ys, builder);
            } else {
                for (int i = 0; i < xs.Length; i++) {
                    AppendPoint(i, xs, ys, builder);
                }
            }

            return builder.Append(')').ToString();
        }

        private static void AppendPoint(int index, double[] xs, double[] ys, StringBuilder builder)
        {
            // Only the first point has no leading separator. FormatTableTruncated depends on this,
            // because it writes ", ..." before the last point.
            if (index > 0) {
                builder.Append(", ");
            }
            // The invariant culture keeps the decimal separator as '.', so the text is the same on
            // every machine and does not clash with the ", " separators.
            string x = Convert.ToString(xs [index], NumberFormatInfo.InvariantInfo);
            string y = Convert.ToString(ys [index], NumberFormatInfo.InvariantInfo);
            builder.Append('(').Append(x).Append(", ").Append(y).Append(')');
        }

        /// <summary>
        /// Returns a term representing the specified table.
        /// </summary>
        public static global::ModelExpressions.TableExpression Create(double[] xs, double[] ys)
        {
            // Only the lengths must match; nothing here rejects empty vectors. The inputs are
            // cloned before sorting, so the caller's arrays are never reordered.
            if (xs.Length != ys.Length) {
                throw new ArgumentException("Vectors x and y must be of the same size");
            }

            // The clones are what the new term owns. Sorting works in place and must not touch the
            // caller's data.
            double[] xs2 = (double[])xs.Clone();
            double[] ys2 = (double[])ys.Clone();
            double[] ds = new double [xs.Length];

            global::ModelExpressions.TableExpression.SortPoints(xs2, ys2);
            global::ModelExpressions.TableExpression.ComputeDerivatives(xs2, ys2, ds);

            return new global::ModelExpressions.TableExpression(xs2, ys2, ds);
        }

        /// <summary>
        /// This is an insertion sort that moves each y together with its x, so the pairs stay
        /// matched. It is stable, so points with equal x keep their input order. ComputeDerivatives
        /// depends on this ordering, because it assumes xs is non-decreasing.
        /// </summary>
        private static void SortPoints(double[] xs, double[] ys)
        {
            // sort the vector xs in increasing order along with ys
            for (int i = 0; i < xs.Length; i++) {
                for (int j = i; j > 0 && (xs [j - 1] > xs [j]); j--) {
                    double x2 = xs [j];
                    double y2 = ys [j];
                    xs [j] = xs [j - 1];
                    ys [j] = ys [j - 1];
                    xs [j - 1] = x2;
                    ys [j - 1] = y2;
                }
            }
        }

        /// <summary>
        /// Slopes are forward differences: ds[i] is the slope from point i to point i+1. For points
        /// (0,0), (2,4) and (5,10), ds = [2, 2, 0]. The last entry has no next point, so it is set
        /// to 0. An empty table leaves ds empty.
        /// </summary>
        private static void ComputeDerivatives(double[] xs, double[] ys, double[] ds)
        {
            // compute the derivatives
            if (ds.Length > 0) {
                double x = xs [0];
                double y = ys [0];
                for (int i = 0; i < ds.Length - 1; i++) {
                    double x2 = xs [i + 1];
                    double y2 = ys [i + 1];
                    // Two points with the same x would divide by zero, so their slope is taken as
                    // 0 instead of infinity or NaN.
                    ds [i] = (x == x2) ? 0 : (y2 - y) / (x2 - x);
                    x = x2;
                    y = y2;
                }

                ds [ds.Length - 1] = 0;
            }
        }

        static TableExpression()
        {
            bna = 1;
        }
    }

    /// <summary>
    /// Represents an operation that defines the 'take' note.
    /// </summary>
    public partial class TakeStreamExpression : global::App.Expressions.ComputationFunction
    {
		private static int A;
        private global::CodeDomAdapters.Expression a;
        private global::CodeDomAdapters.Expression bne;
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="count">The count of items.</param>
        /// <param name="stream">The stream that defines the note.</param>
        public TakeStreamExpression(global::CodeDomAdapters.Expression count, global::CodeDomAdapters.Expression stream)
        {
            this.bne = count;
            this.a = stream;
        }

        /// <summary>
        /// Substitutes the terms with new expression.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
        {
            // Derivative ignores the count and the stream and always yields an empty stream. Only
            // Gradient builds a take node.
            return new global::App.Evaluation.EmptyStreamExpression().Derivative(unit);
        }

        /// <summary>
        /// Substitutes the indices and returns a new term.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
        {
            global::ModelGraph.ChangeArgs s = unit.GetContext();
            // The take node's name is numbered from the static counter A, which starts at 1.
            global::ModelGraph.DataUnit unit2 = new global::Models.TimerNode(s, "(take-stream-" + global::ModelExpressions.TakeStreamExpression.A++ + ")").Value().Lookup("(value)");
            unit.GetInputs().AddUnit(unit2);
            unit2.SetValue(new global::ComputeNodes.TakeStreamNode(this.bne, this.a));
            return new global::Expressions.MapReference(unit2);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return "Stream.take(" + this.bne + ", " + this.a + ")";
        }

        static TakeStreamExpression()
        {
            A = 1;
        }
    }

    /// <summary>
    /// Represents an operation that defines the 'Block.terminate' expression.
    /// </summary>
    public partial class TerminateBlockExpression : global::App.Expressions.ComputationFunction
    {
		private static int A;
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TerminateBlockExpression()
        {
        }

        /// <summary>
        /// Substitutes the terms with other expression.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
        {
            // In Derivative, the terminate computation is wrapped in a ReferenceComputation on the
            // new unit's init unit. Gradient instead marks the unit with Status.Value4 and stores
            // the computation directly.
            global::ModelGraph.ChangeArgs s = unit.GetContext();
            global::ModelGraph.DataUnit unit2 = new global::Models.TimerNode(s, "(terminate-block-" + global::ModelExpressions.TerminateBlockExpression.A++ + ")").Value().Lookup("(value)");
            unit.GetInputs().AddUnit(unit2);
            unit2.SetValue(new global::App.Blocks.ReferenceComputation(unit2.GetInitUnit(), new global::ComputeNodes.TerminateBlock()));
            return new global::Expressions.MapReference(unit2);
        }

        /// <summary>
        /// Substitutes the indices and returns a new term.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
        {
            global::ModelGraph.ChangeArgs s = unit.GetContext();
            global::ModelGraph.DataUnit unit2 = new global::Models.TimerNode(s, "(terminate-block-" + global::ModelExpressions.TerminateBlockExpression.A++ + ")").Value().Lookup("(value)");
            unit.GetInputs().AddUnit(unit2);
            unit2.SetCategory(global::ModelGraph.Status.Value4);
            unit2.SetValue(new global::ComputeNodes.TerminateBlock());
            return new global::Expressions.MapReference(unit2);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return "Block.terminate";
        }

        static TerminateBlockExpression()
        {
            A = 1;
        }
    }

    /// <summary>
    /// Represents the operation that returns the attribute of an entity.
    /// </summary>
    public partial class ThatExpression : global::App.Expressions.SamplingTermBase
    {
        private string bnh;
        private global::ModelGraph.DataUnit bng;
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="attrName">The name of the attribute.</param>
        public ThatExpression(string attrName)
        {
            this.bng = null;
            this.bnh = attrName;
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="unit">The unit of computation.</param>
        /// <param name="attrName">The name of attribute.</param>
        public ThatExpression(global::ModelGraph.DataUnit unit, string attrName)
        {
            this.bng = unit;
            this.bnh = attrName;
        }

        /// <summary>
        /// Substitutes the terms with other expression.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
        {
            // The original unit is dropped and the term is rebound to the unit being translated.
            // The attribute name is kept.
            return new global::ModelExpressions.ThatExpression(unit, this.bnh);
        }

        /// <summary>
        /// Substitutes the indices and returns a new term.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
        {
            return new global::ModelExpressions.ThatExpression(unit, this.bnh);
        }

        /// <summary>
        /// Returns an initial, possibly non-recursive expression that defines how to initially calculate the term.
        /// </summary>
        public override global::ModelGraph.Marker Simplify()
        {
            // The attribute type is always Optional, without looking at the attribute, so no type
            // error is raised here.
            return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.Optional);
        }

        /// <summary>
        /// Returns a final, possibly non-recursive expression that defines how to initially calculate the term.
        /// </summary>
        public override global::ModelGraph.Marker Normalize()
        {
            return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.Optional);
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        public override string Describe(string v)
        {
            // The attribute name is inserted as raw script text without quoting, so it must
            // already be a valid script identifier.
            return string.Format("simulation.Return (TranslationOptionModule.ThatAttribute ({0}))", this.bnh);
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        /// <param name="g">The code generator visitor.</param>
        public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes g)
        {
            return new global::ModelExpressions.ThatExpression.ThatBinding(this, g);
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        /// <param name="g">The code generator visitor.</param>
        public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes g, CodeExpression[] args)
        {
            return new global::ModelExpressions.ThatExpression.ThatBinding(this, g, args);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return "that." + this.bnh;
        }

        /// <summary>
        /// Represents the operation that returns the attribute of an entity.
        /// </summary>
        protected partial class ThatBinding : global::CacheMetricExpressions.IRoundOperator, global::Core.ICodeGenerator
        {
            private string A;
            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="op">The parent operation.</param>
            /// <param name="g">The code generator visitor.</param>
            public ThatBinding(global::ModelExpressions.ThatExpression op, global::ModelGraph.SimulationCodeTypes g)
            {
                // Only the attribute name is captured. The generator and the index arguments are
                // not used by this binding.
                this.A = op.bnh;
            }

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="op">The parent operation.</param>
            /// <param name="g">The code generator visitor.</param>
            /// <param name="args">The target expressions.</param>
            public ThatBinding(global::ModelExpressions.ThatExpression op, global::ModelGraph.SimulationCodeTypes g, CodeExpression[] args)
            {
                this.A = op.bnh;
            }

            /// <summary>
            /// Returns the code expression that corresponds to the term.
            /// </summary>
            /// <param name="g">The code generation visitor.</param>
            public virtual CodeExpression Render5(global::ModelGraph.SimulationCodeTypes g)
            {
                return global::Model.MapLookupConverter.ToDouble(this.A);
            }

            /// <summary>
            /// Returns the code expression that corresponds to the term.
            /// </summary>
            /// <param name="g">The code generation visitor.</param>
            public virtual CodeExpression RenderNegated(global::ModelGraph.SimulationCodeTypes g)
            {
                return global::Model.MapLookupConverter.ToInt32(this.A);
            }

            /// <summary>
            /// Returns the code expression that corresponds to the term.
            /// </summary>
            /// <param name="g">The code generation visitor.</param>
            public virtual CodeExpression RenderAlt(global::ModelGraph.SimulationCodeTypes g)
            {
                return global::Model.MapLookupConverter.ToBoolean(this.A);
            }
        }
    }

    /// <summary>
    /// Represents the operation that returns the simulation time 'time'.
    /// </summary>
    public class TimeExpression : global::App.Expressions.SamplingTermBase
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TimeExpression()
        {
        }

        /// <summary>
        /// Substitutes the terms with other expression.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
        {
            // Time is only valid inside a transact space. TimeVariableExpression sends other
            // contexts elsewhere before reaching this term.
            Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return this;
        }

        /// <summary>
        /// Substitutes the indices and returns a new term.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
        {
            Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return this;
        }

        /// <summary>
        /// Returns an initial, possibly non-recursive expression that defines how to initially calculate the term.
        /// </summary>
        public override global::ModelGraph.Marker Simplify()
        {
            // Time is typed OptionalNested in both passes. Nested keeps an ApplyExpression result
            // non-negative when time is one of its arguments.
            return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.OptionalNested);
        }

        /// <summary>
        /// Returns a final, possibly non-recursive expression that defines how to initially calculate the term.
        /// </summary>
        public override global::ModelGraph.Marker Normalize()
        {
            return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.OptionalNested);
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        public override string Describe(string v)
        {
            return "simulation.Return(TranslationOptionModule.Time)";
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        /// <param name="g">The code generator visitor.</param>
        public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes g)
        {
            return new global::ModelExpressions.TimeExpression.TimeBinding(this, g);
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        /// <param name="g">The code generator visitor.</param>
        public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes g, CodeExpression[] args)
        {
            return new global::ModelExpressions.TimeExpression.TimeBinding(this, g, args);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return "time";
        }

        /// <summary>
        /// Represents the operation that returns the 'time' property.
        /// </summary>
        protected class TimeBinding : global::CacheMetricExpressions.IRoundOperator, global::Core.ICodeGenerator
        {
            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="op">The parent operation.</param>
            /// <param name="g">The code generator visitor.</param>
            public TimeBinding(global::ModelExpressions.TimeExpression op, global::ModelGraph.SimulationCodeTypes g)
            {
            }

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="op">The parent operation.</param>
            /// <param name="g">The code generator visitor.</param>
            /// <param name="args">The target expressions.</param>
            public TimeBinding(global::ModelExpressions.TimeExpression op, global::ModelGraph.SimulationCodeTypes g, CodeExpression[] args)
            {
            }

            /// <summary>
            /// Returns the code expression that corresponds to the term.
            /// </summary>
            /// <param name="g">The code generation visitor.</param>
            public virtual CodeExpression Render5(global::ModelGraph.SimulationCodeTypes g)
            {
                // Time is rendered as a reference to a generated parameter named "time". That
                // parameter must exist in the emitted method.
                return new CodeArgumentReferenceExpression("time");
            }

            /// <summary>
            /// Returns the code expression that corresponds to the term.
            /// </summary>
            /// <param name="g">The code generation visitor.</param>
            public virtual CodeExpression RenderNegated(global::ModelGraph.SimulationCodeTypes g)
            {
                return global::Model.ConvertHelper.ToInt32(this.Render5(g));
            }

            /// <summary>
            /// Returns the code expression that corresponds to the term.
            /// </summary>
            /// <param name="g">The code generation visitor.</param>
            public virtual CodeExpression RenderAlt(global::ModelGraph.SimulationCodeTypes g)
            {
                return global::Model.ConvertHelper.ToBoolean(this.Render5(g));
            }
        }
    }

    /// <summary>
    /// Represents an operation that defines the 'Block.timeout' expression.
    /// </summary>
    public partial class TimeoutBlockExpression : global::App.Expressions.ComputationFunction
    {
		private static int A;
        private global::CodeDomAdapters.Expression B;
        private global::CodeDomAdapters.Expression a;
        private global::CodeDomAdapters.Expression bni;
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="delay">The expression that returns the delay duration.</param>
        /// <param name="block">The expression that returns the first block where the transaction is being detained.</param>
        /// <param name="otherwise">The second chained block where the transaction transfers in case of applying the 'timeout' rule.</param>
        public TimeoutBlockExpression(global::CodeDomAdapters.Expression delay, global::CodeDomAdapters.Expression block, global::CodeDomAdapters.Expression otherwise)
        {
            this.bni = delay;
            this.a = block;
            this.B = otherwise;
        }

        /// <summary>
        /// Substitutes the terms with other expression.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
        {
            // Derivative ignores delay, block and otherwise and yields an identity block. The
            // timeout node is only built in Gradient.
            return new global::App.Facility.IdentityBlock().Derivative(unit);
        }

        /// <summary>
        /// Substitutes the indices and returns a new term.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
        {
            global::ModelGraph.ChangeArgs s = unit.GetContext();

            // The layout is a timer node with a delay node nested inside it, and a transact node
            // nested inside that. Their names extend the parent's name, for example
            // "(timeout-block-1).(delay).(transact)".
            global::Models.TimerNode unit2 = new global::Models.TimerNode(s, "(timeout-block-" + global::ModelExpressions.TimeoutBlockExpression.A++ + ")");
            global::Models.ResultNode unit2Delay = new global::Models.ResultNode(unit.GetContext(), unit2.FullPath() + ".(delay)");
            global::Models.ExprNode unit2Transact = new global::Models.ExprNode(unit2Delay, unit2Delay.FullPath() + ".(transact)");

            global::ModelGraph.DataUnit unit3 = unit2.Value().Lookup("(value)");

            global::ModelGraph.DataUnit unit_dt = unit2Transact.Value().Lookup("(dt)");
            global::ModelGraph.DataUnit unit_b = unit2Transact.Value().Lookup("(block)");
            global::ModelGraph.DataUnit unit_oe = unit2Transact.Value().Lookup("(or-else)");

            global::ModelGraph.DataUnit unit_e = unit2.Value().Lookup("(entity)");

            // Only the value unit is registered as an input of the caller. The dt, block, or-else
            // and entity units are reached through the TimeoutBlock.
            unit.GetInputs().AddUnit(unit3);

            // The TimeoutBlock and the empty block that wraps it are created before any unit
            // values are set, so they hold references to the units, not to their contents.
            global::ComputeNodes.TimeoutBlock k = new global::ComputeNodes.TimeoutBlock(unit3, unit_dt, unit_b, unit_oe, unit_e);
            global::ComputeNodes.TimeoutBlock.EmptyTimeoutBlock j = new global::ComputeNodes.TimeoutBlock.EmptyTimeoutBlock(k);

            unit_dt.SetValue(this.bni);
            unit_b.SetValue(this.a);
            // The otherwise block is wrapped in a BlockInvoker, unlike the detaining block, which
            // is stored as given.
            unit_oe.SetValue(new global::Expressions.BlockInvoker(this.B));
            unit_e.SetValue(j);
            unit3.SetValue(k);

            return new global::Expressions.MapReference(unit3);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return "Block.timeout(" + this.bni + ", " + this.a + ", otherwise transfer(" + this.B + "))";
        }

        static TimeoutBlockExpression()
        {
            A = 1;
        }
    }

    /// <summary>
    /// Represents an operation that defines the time 'time'.
    /// </summary>
    public class TimeVariableExpression : global::App.Expressions.ComputationFunction
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TimeVariableExpression()
        {
        }

        /// <summary>
        /// Substitutes the terms with other expression.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
        {
            // A transact space uses the time term directly. A block context reports an error,
            // because time may not be nested in a block. Any other context resolves time through a
            // named reference.
            if (unit.GetContext().IsTransactSpace()) {
                return new global::ModelExpressions.TimeExpression().Derivative(unit);
            } else if (unit.GetContext().IsNestedTransactSubSpace()) {
                return new global::App.Evaluation.ErrorMessage("The time variable cannot be nested within block computation");
            } else {
                return new global::ModelExpressions.BlockReference(global::ModelGraph.ResourceStrings.ThirdString).Derivative(unit);
            }
        }

        /// <summary>
        /// Substitutes the indices and returns a new term.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace()) {
                return new global::ModelExpressions.TimeExpression().Gradient(unit);
            } else if (unit.GetContext().IsNestedTransactSubSpace()) {
                return new global::App.Evaluation.ErrorMessage("The time variable cannot be nested within block computation");
            } else {
                return new global::ModelExpressions.BlockReference(global::ModelGraph.ResourceStrings.ThirdString).Gradient(unit);
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return "time";
        }
    }

    /// <summary>
    /// Represents an operation that defines the 'TimingStats.add' expression.
    /// </summary>
    public partial class TimingStatsAddExpression : global::App.Expressions.SamplingTermBase
    {
        private global::CodeDomAdapters.Expression B;
        private global::CodeDomAdapters.Expression bnk;
        private global::CodeDomAdapters.Expression bnj;
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="time">The current simulation time.</param>
        /// <param name="value">The observed value.</param>
        /// <param name="stats">The statistics to be updated.</param>
        public TimingStatsAddExpression(global::CodeDomAdapters.Expression time, global::CodeDomAdapters.Expression value, global::CodeDomAdapters.Expression stats)
        {
            this.bnj = time;
            this.bnk = value;
            this.B = stats;
        }

        /// <summary>
        /// Substitutes the terms with new expression.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
        {
            return new global::ModelExpressions.TimingStatsAddExpression(this.bnj.Derivative(unit), this.bnk.Derivative(unit), this.B.Derivative(unit));
        }

        /// <summary>
        /// Substitutes the indices and returns a new term.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
        {
            return new global::ModelExpressions.TimingStatsAddExpression(this.bnj.Gradient(unit), this.bnk.Gradient(unit), this.B.Gradient(unit));
        }

        /// <summary>
        /// Time must be Optional, and the third argument decides how the value is checked. A Lazy
        /// stats argument needs a Sized value and gives LazyNested. A Static stats argument needs
        /// an Optional value and gives StaticNested. Anything else fails.
        /// </summary>
        private global::ModelGraph.TypeMask TryInferType(global::ModelGraph.TypeMask t, global::ModelGraph.TypeMask v, global::ModelGraph.TypeMask s)
        {
            if (global::ModelGraph.TypeMask.IsOptional(t))
            {
                if (global::ModelGraph.TypeMask.IsLazy(s))
                {
                    if (global::ModelGraph.TypeMask.IsSized(v))
                    {
                        return global::ModelGraph.TypeMask.LazyNested;
                    }
                    else
                    {
                        return global::CodeDomAdapters.CounterDefaults.a;
                    }
                }
                else if (global::ModelGraph.TypeMask.IsStatic(s))
                {
                    if (global::ModelGraph.TypeMask.IsOptional(v))
                    {
                        return global::ModelGraph.TypeMask.StaticNested;
                    }
                    else
                    {
                        return global::CodeDomAdapters.CounterDefaults.a;
                    }
                }
                else
                {
                    return global::CodeDomAdapters.CounterDefaults.a;
                }
            }
            else
            {
                return global::CodeDomAdapters.CounterDefaults.a;
            }
        }

        private global::ModelGraph.TypeMask InferType(global::ModelGraph.TypeMask t, global::ModelGraph.TypeMask v, global::ModelGraph.TypeMask s)
        {
            // Mismatches are reported in order: first time, then stats, then value. Each error
            // names the argument that failed.
            if (global::ModelGraph.TypeMask.IsOptional(t))
            {
                if (global::ModelGraph.TypeMask.IsLazy(s))
                {
                    if (global::ModelGraph.TypeMask.IsSized(v))
                    {
                        return global::ModelGraph.TypeMask.LazyNested;
                    }
                    else
                    {
                        throw new global::CacheMetricExpressions.InvalidTermException(this.bnk, "Expected the second argument to be an integer expression");
                    }
                }
                else if (global::ModelGraph.TypeMask.IsStatic(s))
                {
                    if (global::ModelGraph.TypeMask.IsOptional(v))
                    {
                        return global::ModelGraph.TypeMask.StaticNested;
                    }
                    else
                    {
                        throw new global::CacheMetricExpressions.InvalidTermException(this.bnk, "Expected the second argument to be a scalar expression");
                    }
                }
                else
                {
                    throw new global::CacheMetricExpressions.InvalidTermException(this.B, "Expected the third argument to be a TimingStats expression");
                }
            }
            else
            {
                throw new global::CacheMetricExpressions.InvalidTermException(this.bnj, "Expected the first argument to be a scalar expression");
            }
        }

        /// <summary>
        /// Returns an initial, possibly non-recursive expression that defines how to initially calculate the term.
        /// </summary>
        public override global::ModelGraph.Marker Simplify()
        {
            global::ModelGraph.Marker f1 = this.bnj.Simplify();
            global::ModelGraph.Marker f2 = this.bnk.Simplify();
            global::ModelGraph.Marker f3 = this.B.Simplify();

            return new global::ModelGraph.Marker(this.TryInferType(f1.Options(), f2.Options(), f3.Options()));
        }

        /// <summary>
        /// Returns a final, possibly non-recursive expression that defines how to initially calculate the term.
        /// </summary>
        public override global::ModelGraph.Marker Normalize()
        {
            global::ModelGraph.Marker f1 = this.bnj.Normalize();
            global::ModelGraph.Marker f2 = this.bnk.Normalize();
            global::ModelGraph.Marker f3 = this.B.Normalize();

            return new global::ModelGraph.Marker(this.InferType(f1.Options(), f2.Options(), f3.Options()));
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        public override string Describe(string v)
        {
            // The three arguments are bound in order as time, value and stats before
            // TimingStatsAdd runs. Lines end with \r\n.
            return string.Format("simulation.Bind({0}, function(t) {{ \r\n" +
                "  return simulation.Bind({1}, function(a) {{ \r\n" +
                "    return simulation.Bind({2}, function(st) {{ \r\n" +
                "       return simulation.Return(TranslationOptionModule.TimingStatsAdd(t, a, st)); \r\n" +
                "    }}); \r\n" +
                "  }}); \r\n" +
                "}})", this.bnj.Describe(v), this.bnk.Describe(v), this.B.Describe(v));
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        /// <param name="g">The code generator visitor.</param>
        public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes g)
        {
            return new global::ModelExpressions.TimingStatsAddExpression.TimingStatsAddBinding(this, g);
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        /// <param name="g">The code generator visitor.</param>
        public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes g, CodeExpression[] args)
        {
            return new global::ModelExpressions.TimingStatsAddExpression.TimingStatsAddBinding(this, g, args);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return "TimingStats.add(" + this.bnj + ", " + this.bnk + ", " + this.B + ")";
        }

        /// <summary>
        /// Defines the operation that applies the property 'add' of TimingStats.
        /// </summary>
        protected partial class TimingStatsAddBinding : global::CacheMetricExpressions.IRangeNode, global::Core.ICodeGenerator, global::CacheMetricExpressions.IAbsOperator
        {
            private System.CodeDom.CodeExpression[] bnl;
            private global::ModelExpressions.TimingStatsAddExpression A;
            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="op">The parent operation.</param>
            /// <param name="g">The code generation visitor.</param>
            public TimingStatsAddBinding(global::ModelExpressions.TimingStatsAddExpression op, global::ModelGraph.SimulationCodeTypes g)
                : this(op, g, null)
            {
            }

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="op">The parent operation.</param>
            /// <param name="g">The code generation visitor.</param>
            /// <param name="args">The target expressions.</param>
            public TimingStatsAddBinding(global::ModelExpressions.TimingStatsAddExpression op, global::ModelGraph.SimulationCodeTypes g, CodeExpression[] args)
            {
                this.A = op;
                this.bnl = args;
            }

            /// <summary>
            /// Returns the code expression that corresponds to the term.
            /// </summary>
            /// <param name="g">The code generation visitor.</param>
            public virtual CodeExpression GetPointerExpression(global::ModelGraph.SimulationCodeTypes g)
            {
                // The range form renders the value with RenderNegated, which is an Int32
                // conversion. Render uses Render5 instead, so the same term gives an integer or a
                // double depending on which path is taken.
                CodeExpression x = this.GetStatsRange(g).GetPointerExpression(g);
                CodeExpression a1 = this.GetTimeOperator(g).Render5(g);
                CodeExpression a2 = this.GetValueOperator(g).RenderNegated(g);
                return new CodeMethodInvokeExpression(x, "Add", a1, a2);
            }

            /// <summary>
            /// Returns the code expression that corresponds to the term.
            /// </summary>
            /// <param name="g">The code generation visitor.</param>
            public virtual CodeExpression Render(global::ModelGraph.SimulationCodeTypes g)
            {
                CodeExpression x = this.GetStatsOperator(g).Render(g);
                CodeExpression a1 = this.GetTimeOperator(g).Render5(g);
                CodeExpression a2 = this.GetValueOperator(g).Render5(g);
                return new CodeMethodInvokeExpression(x, "Add", a1, a2);
            }

            /// <summary>
            /// Computes the time point.
            /// </summary>
            private global::CacheMetricExpressions.IRoundOperator GetTimeOperator(global::ModelGraph.SimulationCodeTypes g)
            {
                // A null bnl means the unindexed constructor was used. Every argument then goes
                // through CreateExpression, not CreateIndexedExpression.
                return
                    (global::CacheMetricExpressions.IRoundOperator)(
                        this.bnl == null ?
                        this.A.bnj.CreateExpression(g) :
                        this.A.bnj.CreateIndexedExpression(g, this.bnl));
            }

            /// <summary>
            /// Computes the unit value.
            /// </summary>
            private global::CacheMetricExpressions.IRoundOperator GetValueOperator(global::ModelGraph.SimulationCodeTypes g)
            {
                return
                    (global::CacheMetricExpressions.IRoundOperator)(
                        this.bnl == null ?
                        this.A.bnk.CreateExpression(g) :
                        this.A.bnk.CreateIndexedExpression(g, this.bnl));
            }

            /// <summary>
            /// Computes the statistics.
            /// </summary>
            private global::CacheMetricExpressions.IRangeNode GetStatsRange(global::ModelGraph.SimulationCodeTypes g)
            {
                return
                    (global::CacheMetricExpressions.IRangeNode)(
                        this.bnl == null ?
                        this.A.B.CreateExpression(g) :
                        this.A.B.CreateIndexedExpression(g, this.bnl));
            }

            /// <summary>
            /// Computes the statistics.
            /// </summary>
            private global::CacheMetricExpressions.IAbsOperator GetStatsOperator(global::ModelGraph.SimulationCodeTypes g)
            {
                return
                    (global::CacheMetricExpressions.IAbsOperator)(
                        this.bnl == null ?
                        this.A.B.CreateExpression(g) :
                        this.A.B.CreateIndexedExpression(g, this.bnl));
            }
        }
    }
}
