/*
 * Implements the Storage statistics functions as model-expression terms, with up to three classes
 * per function. A Transact class is a sampling term. Its Simplify and Normalize require the
 * argument to have a named type mask, Describe prints a textual form, and a nested binding casts
 * the argument's code generator to ValueWrapper and builds the statistic with CodeDom. A Block
 * class instead creates a numbered TimerNode under the unit's context, registers its "(value)"
 * slot as an input and stores an option object there. A Selector class picks between them by the
 * unit's context: a transact space goes to Transact, a nested transact sub-space gets an
 * ErrorMessage, and anything else goes to Block.
 */
using System;
using System.CodeDom;
using System.Diagnostics;

using Core;
using ModelGraph;
using Model;
using CodeDomAdapters;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using App.Expressions;
using App.Evaluation;
using App.Facility;
using App.FunctionTerms;
using ComputeNodes;
using Models;

namespace Expressions {
    //
    // averageHoldingTime
    //

    public partial class StorageAverageHoldingTimeTransact : SamplingTermBase {
		private global::CodeDomAdapters.Expression Func;
        public StorageAverageHoldingTimeTransact (Expression m) {
            Func = m;
        }

        public override Expression Derivative (DataUnit p) {
            // Valid only in a transact space. The derivative is that of a NaN constant, whatever
            // Func is.
            Trace.Assert (p.GetContext () .IsTransactSpace (), "unit.Space.IsTransactSpace");
            return new DoubleValueTerm (double.NaN) .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            Trace.Assert (p.GetContext () .IsTransactSpace (), "unit.Space.IsTransactSpace");
            // Gradient keeps the same term and recurses into the storage argument.
            return new StorageAverageHoldingTimeTransact (Func .Gradient (p));
        }

        public override Marker Simplify () {
            // Lenient check: a named argument gives the OptionalNested marker and anything else
            // gives Marker.Tertiary. Normalize below throws instead.
            if (TypeMask.IsNamed (Func .Simplify () .Options ()))
                return new Marker (TypeMask.OptionalNested);
            return Marker.Tertiary;
        }

        public override Marker Normalize () {
            if (TypeMask.IsNamed (Func .Normalize () .Options ()))
                return new Marker (TypeMask.OptionalNested);
            throw new InvalidTermException (Func, "Expected the storage entity");
        }

        public override string Describe (string s) {
            // The format escapes {{ and }} produce literal braces. The argument's own description
            // fills {0} and is bound to r.
            return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageAverageHoldingTimeBlockExpression (r));\n}})", Func .Describe (s));
        }

        public override ICodeGenerator CreateExpression (SimulationCodeTypes types) {
            return new StorageAverageHoldingTimeBinding (this, types);
        }

        public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args) {
            return new StorageAverageHoldingTimeBinding (this, types, args);
        }

        public override string ToString ( ) {
            return "Storage.averageHoldingTime" + "(" + Func + ")";
        }

        protected partial class StorageAverageHoldingTimeBinding : IRoundOperator, ICodeGenerator {
            private global::CacheMetricExpressions.ValueWrapper Source;
            public StorageAverageHoldingTimeBinding (StorageAverageHoldingTimeTransact owner, SimulationCodeTypes types) {
                // The cast throws InvalidCastException if the argument's generator is not a
                // ValueWrapper. The indexed constructor below has the same requirement.
                this.Source = (ValueWrapper) owner .Func .CreateExpression (types);
            }

            public StorageAverageHoldingTimeBinding (StorageAverageHoldingTimeTransact owner, SimulationCodeTypes types, CodeExpression[] args) {
                this.Source = (ValueWrapper) owner .Func .CreateIndexedExpression (types, args);
            }

            public virtual CodeExpression Render5 (SimulationCodeTypes types) {
                // Base rendering for this statistic. The other two methods convert its result with
                // ConvertHelper to Int32 or Boolean.
                return AverageHoldingTimeExpression.BuildAverageHoldingTime (types, this.Source);
            }

            public virtual CodeExpression RenderNegated (SimulationCodeTypes types) {
                return ConvertHelper.ToInt32 (this.Render5 (types));
            }

            public virtual CodeExpression RenderAlt (SimulationCodeTypes types) {
                return ConvertHelper.ToBoolean (this.Render5 (types));
            }
        }
    }

    public partial class StorageAverageHoldingTimeBlock : ComputationFunction {
        /// <summary>
        /// Initialised to 1 and shared only by instances of this class; each Gradient call consumes
        /// one value for the node name.
        /// </summary>
        private static long counter = 1L;
		private global::CodeDomAdapters.Expression Func;
        public StorageAverageHoldingTimeBlock (Expression m) {
            Func = m;
        }

        public override Expression Derivative (DataUnit p) {
            // Holds when the context is outside a transact space or is a nested transact
            // sub-space. The Selector below routes here only when the context is neither.
            Trace.Assert (!p.GetContext () .IsTransactSpace () || p.GetContext () .IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new DoubleValueTerm (double.NaN) .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            Trace.Assert (!p.GetContext () .IsTransactSpace () || p.GetContext () .IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            var i = p.GetContext ();
            var id = counter++;
            // The first call names the node "(storage-average-holding-time-1)"; only the timer's
            // "(value)" slot is kept.
            var c = new TimerNode (i, "(storage-average-holding-time-" + id + ")") .Value () .Lookup ("(value)");
            p.GetInputs () .Add (c);
            // The slot is marked Status.Value4, as the smoothN timer slot is, before the option is
            // stored.
            c .SetCategory (Status.Value4);
            // The option holds Func unchanged; no gradient of the argument is taken, unlike the
            // Transact form's Gradient.
            c .SetValue (new AverageHoldingTimeOption (Func));
            return new MapReference (c);
        }

        public override string ToString ( ) {
            return "Storage.averageHoldingTime" + "(" + Func + ")";
        }
    }

    public partial class StorageAverageHoldingTimeSelector : ComputationFunction {
		private global::CodeDomAdapters.Expression Func;
        public StorageAverageHoldingTimeSelector (Expression m) {
            Func = m;
        }

        public override Expression Derivative (DataUnit p) {
            // Checks run in a fixed order: transact space first, then the nested sub-space error,
            // then the block fallback. Gradient below uses the same order.
            if (p.GetContext () .IsTransactSpace ())
                return new StorageAverageHoldingTimeTransact (Func) .Derivative (p);
            if (p.GetContext () .IsNestedTransactSubSpace ()) 
                return new ErrorMessage ("The Storage.averageHoldingTime function cannot be nested within block computation");
            return new StorageAverageHoldingTimeBlock (Func) .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            if (p.GetContext () .IsTransactSpace ())
                return new StorageAverageHoldingTimeTransact (Func) .Gradient (p);
            if (p.GetContext () .IsNestedTransactSubSpace ()) 
                return new ErrorMessage ("The Storage.averageHoldingTime function cannot be nested within block computation");
            return new StorageAverageHoldingTimeBlock (Func) .Gradient (p);
        }

        public override string ToString() {
            return "Storage.averageHoldingTime" + "(" + Func + ")";
        }
    }

    //
    // capacity
    //

    public partial class StorageCapacityTransact : SamplingTermBase {
		private global::CodeDomAdapters.Expression Func;
        public StorageCapacityTransact (Expression m) {
            Func = m;
        }

        public override Expression Derivative (DataUnit p) {
            // Unlike the other Transact classes, capacity asserts nothing about the context. It
            // differentiates by wrapping Func's derivative in a new capacity term, and Gradient
            // does the same with Func's gradient.
            return new StorageCapacityTransact (Func .Derivative (p));
        }

        public override Expression Gradient (DataUnit p) {
            return new StorageCapacityTransact (Func .Gradient (p));
        }

        public override Marker Simplify () {
            // A named argument is marked SizedNested, as in content and contentUtilisation.
            if (TypeMask.IsNamed (Func .Simplify () .Options ()))
                return new Marker (TypeMask.SizedNested);
            return Marker.Tertiary;
        }

        public override Marker Normalize () {
            if (TypeMask.IsNamed (Func .Normalize () .Options ()))
                return new Marker (TypeMask.SizedNested);
            throw new InvalidTermException (Func, "Expected the storage entity");
        }

        public override string Describe (string s) {
            return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageCapacityExpression (r));\n}})", Func .Describe (s));
        }

        public override ICodeGenerator CreateExpression (SimulationCodeTypes types) {
            return new StorageCapacityBinding (this, types);
        }

        public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args) {
            return new StorageCapacityBinding (this, types, args);
        }

        public override string ToString ( ) {
            return "Storage.capacity" + "(" + Func + ")";
        }

        protected partial class StorageCapacityBinding : IRoundOperator, ICodeGenerator {
            private global::CacheMetricExpressions.ValueWrapper Source;
            public StorageCapacityBinding (StorageCapacityTransact owner, SimulationCodeTypes types) {
                this.Source = (ValueWrapper) owner .Func .CreateExpression (types);
            }

            public StorageCapacityBinding (StorageCapacityTransact owner, SimulationCodeTypes types, CodeExpression[] args) {
                this.Source = (ValueWrapper) owner .Func .CreateIndexedExpression (types, args);
            }

            public virtual CodeExpression Render5 (SimulationCodeTypes types) {
                // Here the base rendering is RenderNegated, the capacity read from the
                // ValueWrapper. Render5 converts it to double and RenderAlt to Boolean.
                return ConvertHelper.ToDouble (this.RenderNegated (types));
            }

            public virtual CodeExpression RenderNegated (SimulationCodeTypes types) {
                return this.Source .GetCapacity (types);
            }

            public virtual CodeExpression RenderAlt (SimulationCodeTypes types) {
                return ConvertHelper.ToBoolean (this.RenderNegated (types));
            }
        }
    }

    //
    // content
    //

    public partial class StorageContentTransact : SamplingTermBase {
		private global::CodeDomAdapters.Expression Func;
        public StorageContentTransact (Expression m) {
            Func = m;
        }

        public override Expression Derivative (DataUnit p) {
            Trace.Assert (p.GetContext () .IsTransactSpace (), "unit.Space.IsTransactSpace");
            // Content borrows its derivative from capacity: the result is whatever
            // StorageCapacityTransact yields for the same argument and unit.
            return new StorageCapacityTransact (Func) .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            Trace.Assert (p.GetContext () .IsTransactSpace (), "unit.Space.IsTransactSpace");
            // Gradient stays a content term and recurses into the argument, unlike Derivative.
            return new StorageContentTransact (Func .Gradient (p));
        }

        public override Marker Simplify () {
            // Same SizedNested marker as capacity for a named argument, Marker.Tertiary otherwise.
            if (TypeMask.IsNamed (Func .Simplify () .Options ()))
                return new Marker (TypeMask.SizedNested);
            return Marker.Tertiary;
        }

        public override Marker Normalize () {
            if (TypeMask.IsNamed (Func .Normalize () .Options ()))
                return new Marker (TypeMask.SizedNested);
            throw new InvalidTermException (Func, "Expected the storage entity");
        }

        public override string Describe (string s) {
            return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageContentBlockExpression (r));\n}})", Func .Describe (s));
        }

        public override ICodeGenerator CreateExpression (SimulationCodeTypes types) {
            return new StorageContentBinding (this, types);
        }

        public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args) {
            return new StorageContentBinding (this, types, args);
        }

        public override string ToString ( ) {
            return "Storage.content" + "(" + Func + ")";
        }

        protected partial class StorageContentBinding : IRoundOperator, ICodeGenerator {
            private global::CacheMetricExpressions.ValueWrapper Source;
            public StorageContentBinding (StorageContentTransact owner, SimulationCodeTypes types) {
                this.Source = (ValueWrapper) owner .Func .CreateExpression (types);
            }

            public StorageContentBinding (StorageContentTransact owner, SimulationCodeTypes types, CodeExpression[] args) {
                this.Source = (ValueWrapper) owner .Func .CreateIndexedExpression (types, args);
            }

            public virtual CodeExpression Render5 (SimulationCodeTypes types) {
                return ConvertHelper.ToDouble (this.RenderNegated (types));
            }

            public virtual CodeExpression RenderNegated (SimulationCodeTypes types) {
                // Base rendering built by ContentExpression from the wrapped argument; Render5 and
                // RenderAlt convert its result.
                return ContentExpression.BuildContent (types, this.Source);
            }

            public virtual CodeExpression RenderAlt (SimulationCodeTypes types) {
                return ConvertHelper.ToBoolean (this.RenderNegated (types));
            }
        }
    }

    public partial class StorageContentBlock : ComputationFunction {
        private static long counter = 1L;
		private global::CodeDomAdapters.Expression Func;
        public StorageContentBlock (Expression m) {
            Func = m;
        }

        public override Expression Derivative (DataUnit p) {
            Trace.Assert (!p.GetContext () .IsTransactSpace () || p.GetContext () .IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            // The block form also borrows the capacity derivative, after asserting the same
            // context rule as the other Block classes.
            return new StorageCapacityTransact (Func) .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            Trace.Assert (!p.GetContext () .IsTransactSpace () || p.GetContext () .IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            var i = p.GetContext ();
            var id = counter++;
            // The first call names the node "(storage-content-1)"; the counter is separate from
            // the other storage blocks.
            var c = new TimerNode (i, "(storage-content-" + id + ")") .Value () .Lookup ("(value)");
            p.GetInputs () .Add (c);
            c .SetCategory (Status.Value4);
            // ContentOption stores Func unchanged in the registered slot.
            c .SetValue (new ContentOption (Func));
            return new MapReference (c);
        }

        public override string ToString ( ) {
            return "Storage.content" + "(" + Func + ")";
        }
    }

    public partial class StorageContentSelector : ComputationFunction {
		private global::CodeDomAdapters.Expression Func;
        public StorageContentSelector (Expression m) {
            Func = m;
        }

        public override Expression Derivative (DataUnit p) {
            // Same routing order as the averageHoldingTime selector: transact, then the
            // nested-sub-space error, then Block.
            if (p.GetContext () .IsTransactSpace ())
                return new StorageContentTransact (Func) .Derivative (p);
            if (p.GetContext () .IsNestedTransactSubSpace ()) 
                return new ErrorMessage ("The Storage.content function cannot be nested within block computation");
            return new StorageContentBlock (Func) .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            if (p.GetContext () .IsTransactSpace ())
                return new StorageContentTransact (Func) .Gradient (p);
            if (p.GetContext () .IsNestedTransactSubSpace ()) 
                return new ErrorMessage ("The Storage.content function cannot be nested within block computation");
            return new StorageContentBlock (Func) .Gradient (p);
        }

        public override string ToString() {
            return "Storage.content" + "(" + Func + ")";
        }
    }

    //
    // contentStats
    //

    public partial class StorageContentStatsTransact : SamplingTermBase {
		private global::CodeDomAdapters.Expression Func;
        public StorageContentStatsTransact (Expression m) {
            Func = m;
        }

        public override Expression Derivative (DataUnit p) {
            Trace.Assert (p.GetContext () .IsTransactSpace (), "unit.Space.IsTransactSpace");
            // The derivative is a ChoiceExpression pairing empty timing statistics with the
            // capacity term, differentiated as a whole.
            return new ChoiceExpression (new EmptyTimingStats (), new StorageCapacityTransact (Func)) .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            Trace.Assert (p.GetContext () .IsTransactSpace (), "unit.Space.IsTransactSpace");
            return new StorageContentStatsTransact (Func .Gradient (p));
        }

        public override Marker Simplify () {
            // Statistics functions mark a named argument LazyNested rather than SizedNested.
            if (TypeMask.IsNamed (Func .Simplify () .Options ()))
                return new Marker (TypeMask.LazyNested);
            return Marker.Tertiary;
        }

        public override Marker Normalize () {
            if (TypeMask.IsNamed (Func .Normalize () .Options ()))
                return new Marker (TypeMask.LazyNested);
            throw new InvalidTermException (Func, "Expected the storage entity");
        }

        public override string Describe (string s) {
            return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageContentStatsBlockExpression (r));\n}})", Func .Describe (s));
        }

        public override ICodeGenerator CreateExpression (SimulationCodeTypes types) {
            return new StorageContentStatsBinding (this, types);
        }

        public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args) {
            return new StorageContentStatsBinding (this, types, args);
        }

        public override string ToString ( ) {
            return "Storage.contentStats" + "(" + Func + ")";
        }

        protected partial class StorageContentStatsBinding : IRangeNode, ICodeGenerator {
            private global::CacheMetricExpressions.ValueWrapper Source;
            public StorageContentStatsBinding (StorageContentStatsTransact owner, SimulationCodeTypes types) {
                this.Source = (ValueWrapper) owner .Func .CreateExpression (types);
            }

            public StorageContentStatsBinding (StorageContentStatsTransact owner, SimulationCodeTypes types, CodeExpression[] args) {
                this.Source = (ValueWrapper) owner .Func .CreateIndexedExpression (types, args);
            }

            public virtual CodeExpression GetPointerExpression (SimulationCodeTypes types) {
                // Builds the content statistics from the wrapped argument on each call.
                return ContentStatsExpression.BuildContentStats (types, this.Source);
            }
        }
    }

    public partial class StorageContentStatsBlock : ComputationFunction {
        private static long counter = 1L;
		private global::CodeDomAdapters.Expression Func;
        public StorageContentStatsBlock (Expression m) {
            Func = m;
        }

        public override Expression Derivative (DataUnit p) {
            Trace.Assert (!p.GetContext () .IsTransactSpace () || p.GetContext () .IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            // Uses the same pairing of empty timing stats and capacity as the Transact form.
            return new ChoiceExpression (new EmptyTimingStats (), new StorageCapacityTransact (Func)) .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            Trace.Assert (!p.GetContext () .IsTransactSpace () || p.GetContext () .IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            var i = p.GetContext ();
            var id = counter++;
            // The first call names the node "(storage-content-stats-1)", with this class's own
            // counter.
            var c = new TimerNode (i, "(storage-content-stats-" + id + ")") .Value () .Lookup ("(value)");
            p.GetInputs () .Add (c);
            c .SetCategory (Status.Value4);
            // The option holds the raw argument; its slot is registered as an input above.
            c .SetValue (new ContentStatsOption (Func));
            return new MapReference (c);
        }

        public override string ToString ( ) {
            return "Storage.contentStats" + "(" + Func + ")";
        }
    }

    //
    // contentUtilisation
    //

    public partial class StorageContentUtilisationTransact : SamplingTermBase {
		private global::CodeDomAdapters.Expression Func;
        public StorageContentUtilisationTransact (Expression m) {
            Func = m;
        }

        public override Expression Derivative (DataUnit p) {
            Trace.Assert (p.GetContext () .IsTransactSpace (), "unit.Space.IsTransactSpace");
            // The derivative is that of the constant 0, independent of the argument.
            return new ConstantReturn (0) .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            Trace.Assert (p.GetContext () .IsTransactSpace (), "unit.Space.IsTransactSpace");
            return new StorageContentUtilisationTransact (Func .Gradient (p));
        }

        public override Marker Simplify () {
            // The utilisation value is marked SizedNested like content, unlike the LazyNested
            // statistics forms.
            if (TypeMask.IsNamed (Func .Simplify () .Options ()))
                return new Marker (TypeMask.SizedNested);
            return Marker.Tertiary;
        }

        public override Marker Normalize () {
            if (TypeMask.IsNamed (Func .Normalize () .Options ()))
                return new Marker (TypeMask.SizedNested);
            throw new InvalidTermException (Func, "Expected the storage entity");
        }

        public override string Describe (string s) {
            return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageContentUtilisationBlockExpression (r));\n}})", Func .Describe (s));
        }

        public override ICodeGenerator CreateExpression (SimulationCodeTypes types) {
            return new StorageContentUtilisationBinding (this, types);
        }

        public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args) {
            return new StorageContentUtilisationBinding (this, types, args);
        }

        public override string ToString ( ) {
            return "Storage.contentUtilisation" + "(" + Func + ")";
        }

        protected partial class StorageContentUtilisationBinding : IRoundOperator, ICodeGenerator {
            private global::CacheMetricExpressions.ValueWrapper Source;
            public StorageContentUtilisationBinding (StorageContentUtilisationTransact owner, SimulationCodeTypes types) {
                this.Source = (ValueWrapper) owner .Func .CreateExpression (types);
            }

            public StorageContentUtilisationBinding (StorageContentUtilisationTransact owner, SimulationCodeTypes types, CodeExpression[] args) {
                this.Source = (ValueWrapper) owner .Func .CreateIndexedExpression (types, args);
            }

            public virtual CodeExpression Render5 (SimulationCodeTypes types) {
                return ConvertHelper.ToDouble (this.RenderNegated (types));
            }

            public virtual CodeExpression RenderNegated (SimulationCodeTypes types) {
                // Base rendering built by ContentUtilisationExpression; Render5 and RenderAlt
                // convert its result.
                return ContentUtilisationExpression.BuildContentUtilisation (types, this.Source);
            }

            public virtual CodeExpression RenderAlt (SimulationCodeTypes types) {
                return ConvertHelper.ToBoolean (this.RenderNegated (types));
            }
        }
    }

    public partial class StorageContentUtilisationBlock : ComputationFunction {
        private static long counter = 1L;
		private global::CodeDomAdapters.Expression Func;
        public StorageContentUtilisationBlock (Expression m) {
            Func = m;
        }

        public override Expression Derivative (DataUnit p) {
            Trace.Assert (!p.GetContext () .IsTransactSpace () || p.GetContext () .IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            // The block form also yields the derivative of the constant 0.
            return new ConstantReturn (0) .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            Trace.Assert (!p.GetContext () .IsTransactSpace () || p.GetContext () .IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            var i = p.GetContext ();
            var id = counter++;
            // The first call names the node "(storage-content-utilisation-1)".
            var c = new TimerNode (i, "(storage-content-utilisation-" + id + ")") .Value () .Lookup ("(value)");
            p.GetInputs () .Add (c);
            c .SetCategory (Status.Value4);
            // ContentUtilisationOption stores Func unchanged.
            c .SetValue (new ContentUtilisationOption (Func));
            return new MapReference (c);
        }

        public override string ToString ( ) {
            return "Storage.contentUtilisation" + "(" + Func + ")";
        }
    }

    //
    // contentUtilisationStats
    //

    public partial class StorageContentUtilisationStatsTransact : SamplingTermBase {
		private global::CodeDomAdapters.Expression Func;
        public StorageContentUtilisationStatsTransact (Expression m) {
            Func = m;
        }

        public override Expression Derivative (DataUnit p) {
            Trace.Assert (p.GetContext () .IsTransactSpace (), "unit.Space.IsTransactSpace");
            // Pairs empty timing stats with the constant 0, whereas contentStats pairs them with
            // capacity.
            return new ChoiceExpression (new EmptyTimingStats (), new ConstantReturn (0)) .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            Trace.Assert (p.GetContext () .IsTransactSpace (), "unit.Space.IsTransactSpace");
            return new StorageContentUtilisationStatsTransact (Func .Gradient (p));
        }

        public override Marker Simplify () {
            // A named argument gives LazyNested; anything else gives Marker.Tertiary, and
            // Normalize below throws instead.
            if (TypeMask.IsNamed (Func .Simplify () .Options ()))
                return new Marker (TypeMask.LazyNested);
            return Marker.Tertiary;
        }

        public override Marker Normalize () {
            if (TypeMask.IsNamed (Func .Normalize () .Options ()))
                return new Marker (TypeMask.LazyNested);
            throw new InvalidTermException (Func, "Expected the storage entity");
        }

        public override string Describe (string s) {
            return string.Format ("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageContentUtilisationStatsBlockExpression (r));\n}})", Func .Describe (s));
        }

        public override ICodeGenerator CreateExpression (SimulationCodeTypes types) {
            return new StorageContentUtilisationStatsBinding (this, types);
        }

        public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args) {
            return new StorageContentUtilisationStatsBinding (this, types, args);
        }

        public override string ToString ( ) {
            return "Storage.contentUtilisationStats" + "(" + Func + ")";
        }

        protected partial class StorageContentUtilisationStatsBinding : IRangeNode, ICodeGenerator {
            private global::CacheMetricExpressions.ValueWrapper Source;
            public StorageContentUtilisationStatsBinding (StorageContentUtilisationStatsTransact owner, SimulationCodeTypes types) {
                this.Source = (ValueWrapper) owner .Func .CreateExpression (types);
            }

            public StorageContentUtilisationStatsBinding (StorageContentUtilisationStatsTransact owner, SimulationCodeTypes types, CodeExpression[] args) {
                this.Source = (ValueWrapper) owner .Func .CreateIndexedExpression (types, args);
            }

            public virtual CodeExpression GetPointerExpression (SimulationCodeTypes types) {
                // Builds the utilisation statistics from the wrapped argument; this binding
                // exposes only this pointer expression.
                return ContentUtilisationStatsExpression.BuildContentUtilisationStats (types, this.Source);
            }
        }
    }

    public partial class StorageContentUtilisationStatsBlock : ComputationFunction {
        private static long counter = 1L;
		private global::CodeDomAdapters.Expression Func;
        public StorageContentUtilisationStatsBlock (Expression m) {
            Func = m;
        }

        public override Expression Derivative (DataUnit p) {
            Trace.Assert (!p.GetContext () .IsTransactSpace () || p.GetContext () .IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            // Uses the same pairing of empty timing stats and the constant 0 as the Transact form.
            return new ChoiceExpression (new EmptyTimingStats (), new ConstantReturn (0)) .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            Trace.Assert (!p.GetContext () .IsTransactSpace () || p.GetContext () .IsNestedTransactSubSpace (), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            var i = p.GetContext ();
            var id = counter++;
            // The first call names the node "(storage-content-utilisation-stats-1)".
            var c = new TimerNode (i, "(storage-content-utilisation-stats-" + id + ")") .Value () .Lookup ("(value)");
            p.GetInputs () .Add (c);
            c .SetCategory (Status.Value4);
            // The option holds Func unchanged, after the slot is marked Status.Value4.
            c .SetValue (new ContentUtilisationStatsOption (Func));
            return new MapReference (c);
        }

        public override string ToString ( ) {
            return "Storage.contentUtilisationStats" + "(" + Func + ")";
        }
    }

    public partial class StorageContentUtilisationStatsSelector : ComputationFunction {
		private global::CodeDomAdapters.Expression Func;
        public StorageContentUtilisationStatsSelector (Expression m) {
            Func = m;
        }

        public override Expression Derivative (DataUnit p) {
            // Routing order matches the other selectors. Transact contexts get the sampling term,
            // nested sub-spaces get an error expression, and the rest get a new timer node.
            if (p.GetContext () .IsTransactSpace ())
                return new StorageContentUtilisationStatsTransact (Func) .Derivative (p);
            if (p.GetContext () .IsNestedTransactSubSpace ()) 
                return new ErrorMessage ("The Storage.contentUtilisationStats function cannot be nested within block computation");
            return new StorageContentUtilisationStatsBlock (Func) .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            if (p.GetContext () .IsTransactSpace ())
                return new StorageContentUtilisationStatsTransact (Func) .Gradient (p);
            if (p.GetContext () .IsNestedTransactSubSpace ()) 
                return new ErrorMessage ("The Storage.contentUtilisationStats function cannot be nested within block computation");
            return new StorageContentUtilisationStatsBlock (Func) .Gradient (p);
        }

        public override string ToString() {
            return "Storage.contentUtilisationStats" + "(" + Func + ")";
        }
    }

}
