/*
 * Defines three model-expression terms for block computations. SeizeBlock and SelectBlock each
 * create a new numbered node under the unit's context in Gradient. They keep that node's "(value)"
 * slot, register it as an input of the unit, store a compute-node option in it and return a
 * MapReference to it. BlockGeneratorBySignal instead stays a term. It checks its signal's type
 * mask in Simplify or Normalize, prints a textual form in Describe, and hands code generation to a
 * nested BySignalBinding that renders the signal through BySignalGenerator.
 */
using System;
using System.CodeDom;

using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using App.Expressions;
using App.Facility;
using ModelExpressions;
using ComputeNodes;
using Models;

namespace Expressions {
    //
    // seize
    //
    public partial class SeizeBlock : ComputationFunction {
		private global::CodeDomAdapters.Expression Func;
        /// <summary>
        /// Shared by every SeizeBlock and started at 1 by the static constructor. Each Gradient
        /// call takes the current value and increments it, so the first two calls name nodes
        /// "(seize-block-1)" and "(seize-block-2)".
        /// </summary>
        private static long counter;
        public SeizeBlock (Expression m) {
            Func = m;
        }

        /// <summary>
        /// The derivative does not depend on Func. It is whatever an IdentityBlock yields for the
        /// same unit.
        /// </summary>
        public override Expression Derivative (DataUnit p) {
            return new IdentityBlock () .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            var i = p.GetContext ();
            var id = counter++;
            // The node hangs off the unit's context, and only its "(value)" slot is kept. Because
            // counter++ returns the value before incrementing, id is the number used in the name.
            var c = new ValueNode (i, "(seize-block-" + id + ")") .Value () .Lookup ("(value)");
            // The slot is registered as an input of p before it holds a value. The returned
            // MapReference points at this same slot.
            p.GetInputs () .Add (c);
            // The slot receives the compute-node SeizeBlock wrapping the original Func, not a
            // gradient of it.
            c .SetValue (new ComputeNodes.SeizeBlock (Func));
            return new MapReference (c);
        }

        public override string ToString() {
            return "Block.seize" + "(" + Func + ")";
        }

        static SeizeBlock () {
            counter = 1L;
        }
    }

    //
    // select
    //

    public partial class SelectBlock : ComputationFunction {
		private global::CodeDomAdapters.Expression Func;
		private global::CodeDomAdapters.Expression Left;
		private global::CodeDomAdapters.Expression Right;
        /// <summary>
        /// Kept separate from SeizeBlock's counter, so select nodes are numbered independently,
        /// also from 1.
        /// </summary>
        private static long counter;
        public SelectBlock (Expression predicate, Expression l, Expression r) {
            Func = predicate;
            Left = l;
            Right = r;
        }

        /// <summary>
        /// Delegates to a TerminateBlockExpression rather than the identity used by seize. The
        /// predicate and both branches are ignored.
        /// </summary>
        public override Expression Derivative (DataUnit p) {
            return new TerminateBlockExpression () .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            var i = p.GetContext ();
            var id = counter++;
            // Unlike seize, the node is a TransactScope; the same "(value)" slot pattern follows.
            var c = new TransactScope (i, "(select-block-" + id + ")") .Value () .Lookup ("(value)");
            p.GetInputs () .Add (c);
            // The predicate and both branches are stored unchanged in one SelectBlockOption.
            c .SetValue (new ComputeNodes.SelectBlockOption (Func, Left, Right));
            return new MapReference (c);
        }

        public override string ToString() {
            return "Block.select (if " + Func + " then " + Left + " else " + Right + ")";
        }

        static SelectBlock () {
            counter = 1L;
        }
    }

    //
    // bySignal
    //

    public partial class BlockGeneratorBySignal : SamplingTermBase {
		private global::CodeDomAdapters.Expression Signal;
		private global::ModelGraph.DataUnit Symbol;
        /// <summary>
        /// Leaves the symbol empty. Derivative and Gradient build new terms through the
        /// two-argument constructor, with the unit filled in.
        /// </summary>
        public BlockGeneratorBySignal (Expression m) {
            Symbol = null;
            Signal = m;
        }

        public BlockGeneratorBySignal (DataUnit s, Expression t) {
            Symbol = s;
            Signal = t;
        }

        public override Expression Derivative (DataUnit p) {
            // Recurses into Signal and rebuilds the term around the result, passing p as the
            // symbol. Gradient below does the same with Signal's gradient.
            return new BlockGeneratorBySignal (p, Signal .Derivative (p));
        }

        public override Expression Gradient (DataUnit p) {
            return new BlockGeneratorBySignal (p, Signal .Gradient (p));
        }

        /// <summary>
        /// Maps a range qualifier to an arrival type mask: full gives IndexedFull and optional
        /// gives IndexedOptional. Any other qualifier gives CounterDefaults.Empty instead of
        /// failing.
        /// </summary>
        private TypeMask ArrivalType (Qualifier q) {
            if (Qualifier.IsFull (q))
                return TypeMask.IndexedFull;
            if (Qualifier.IsOptional (q))
                return TypeMask.IndexedOptional;
            return CounterDefaults.Empty;
        }

        /// <summary>
        /// Same mapping as ArrivalType, but an unrecognised qualifier raises InvalidTermException
        /// naming Signal.
        /// </summary>
        private TypeMask ArrivalTypeStrict (Qualifier q) {
            if (Qualifier.IsFull (q))
                return TypeMask.IndexedFull;
            if (Qualifier.IsOptional (q))
                return TypeMask.IndexedOptional;
            throw new InvalidTermException (Signal, "Unknown type of arrival events");
        }

        /// <summary>
        /// Only ranged masks are examined further; a non-ranged mask yields CounterDefaults.Empty.
        /// </summary>
        private TypeMask SignalType (TypeMask t) {
            if (TypeMask.IsRanged (t))
                return ArrivalType (t .GetQualifier ());
            return CounterDefaults.Empty;
        }

        private TypeMask SignalTypeStrict (TypeMask t) {
            if (TypeMask.IsRanged (t))
                return ArrivalTypeStrict (t .GetQualifier ());
            throw new InvalidTermException (Signal, "Expected a signal computation");
        }

        public override Marker Simplify () {
            // Lenient path: a signal of the wrong kind yields an empty marker. Normalize below
            // uses the strict helpers and throws instead.
            return new Marker (SignalType (Signal .Simplify () .Options ()));
        }

        public override Marker Normalize () {
            return new Marker (SignalTypeStrict (Signal .Normalize () .Options ()));
        }

        public override string Describe (string s) {
            // Doubled braces are format escapes, so the output holds literal braces around the
            // function body. Signal's own description fills {0}.
            return string.Format ("simulation.Bind({0}, function(s) {{\n  return simulation.Return (TranslationOptionModule.GeneratorBlockBySignal(s));\n}})", Signal .Describe (s));
        }

        public override ICodeGenerator CreateExpression (SimulationCodeTypes types) {
            return new BySignalBinding (this, types);
        }

        public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args) {
            return new BySignalBinding (this, types, args);
        }

        public override string ToString() {
            return "BlockGenerator.bySignal" + " (" + Signal + ")";
        }

        protected partial class BySignalBinding : IModuloOperator, ICodeGenerator {
			private global::CacheMetricExpressions.ExpressionBase Source;
            public BySignalBinding (BlockGeneratorBySignal owner, SimulationCodeTypes types) {
                // The cast throws InvalidCastException if the signal's generator is not an
                // ExpressionBase. The indexed constructor below has the same requirement for the
                // indexed generator.
                this.Source = (ExpressionBase) owner .Signal .CreateExpression (types);
            }

            public BySignalBinding (BlockGeneratorBySignal owner, SimulationCodeTypes types, CodeExpression[] args) {
                this.Source = (ExpressionBase) owner .Signal .CreateIndexedExpression (types, args);
            }

            public virtual CodeExpression Render (SimulationCodeTypes types) {
                // Passes the stored signal expression to BySignalGenerator on every call; nothing
                // is cached.
                return CacheHoldingMetrics.BySignalGenerator.GenerateBySignal (types, this.Source);
            }
        }

    }
}
