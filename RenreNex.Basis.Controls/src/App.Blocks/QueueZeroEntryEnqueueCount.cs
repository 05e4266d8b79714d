/*
 * Wraps a queue expression as a compute node. Its Append path is built from ConstantReturn(0), its
 * type checks give the sized nested marker for boxed fragments, and its emission runs through
 * ZeroEnqueueCodeGen. Prepend is the only way to bind a container unit, and it also swaps in the
 * fragment's gradient for that unit. GetStatements hands the stored fragment to Expressions2. The
 * nested reference offers three renderings, each built from the stored unit alone.
 */
using System.CodeDom;
using App.CodeGeneration;
using App.FunctionTerms;
using CacheMetricExpressions;
using CodeDomAdapters;
using ComputeNodes;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
    public class QueueZeroEntryEnqueueCount : ComputeNodeBase
    {
        /// <summary>
        /// Null until Prepend binds a unit; all three reference renderings read this value.
        /// </summary>
        private readonly DataUnit containerUnit;
        private readonly Expression queueFragment;

        protected QueueZeroEntryEnqueueCount(DataUnit containerUnit, Expression queueFragment)
        {
            this.containerUnit = containerUnit;
            this.queueFragment = queueFragment;
        }

        public QueueZeroEntryEnqueueCount(Expression queueFragment)
        {
            this.containerUnit = null;
            this.queueFragment = queueFragment;
        }

        public override CodeGenerator Append(DataUnit containerUnit)
        {
            // The emitter is built from ConstantReturn(0) alone, so Append does not depend on this
            // node's fragment or unit.
            return new IExpressionEmitter(new ConstantReturn(0)).Append(containerUnit);
        }

        public override CodeGenerator Prepend(DataUnit containerUnit)
        {
            // Example: binding unit u to a node on fragment q gives a new node on q.Gradient(u);
            // this node stays unbound.
            return new QueueZeroEntryEnqueueCount(containerUnit, this.queueFragment.Gradient(containerUnit));
        }

        public override Marker ToDescriptor()
        {
            // A simplified fragment with boxed options gives the sized nested marker; any other
            // type returns Tertiary.
            if (TypeMask.IsBoxed(this.queueFragment.Simplify().Options()))
            {
                return new Marker(TypeMask.SizedNested);
            }
            else
            {
                return Marker.Tertiary;
            }
        }

        public override Marker ToReference()
        {
            // Here the fragment is normalized and a non-boxed result is an error, so callers
            // needing a reference must expect InvalidTermException.
            if (TypeMask.IsBoxed(this.queueFragment.Normalize().Options()))
            {
                return new Marker(TypeMask.SizedNested);
            }
            throw new InvalidTermException(this.queueFragment, "Expected the queue entity");
        }

        public override string Translate(string containerIndex)
        {
            // Builds the script binding from the fragment's description at the given container
            // index, with braces escaped for string.Format.
            return string.Format(
@"simulation.Bind({0}, function(r) {{
  return TranslationOptionModule.QueueZeroEntryEnqueueCountDynamicsExpression (r);
}})",
                this.queueFragment.Describe(containerIndex));
        }

        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            return new ZeroEntryEnqueueCountReference(this, types);
        }

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
        {
            return new ZeroEntryEnqueueCountReference(this, types, args);
        }

        public override void EmitMember(
            CodeTypeMemberCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            // Each Emit method forwards to a ZeroEnqueueCodeGen helper with the same unit and
            // fragment; only EmitStatementsAt adds the level.
            ZeroEnqueueCodeGen.AddZeroMember(
                container, types, options, this.containerUnit, this.queueFragment);
        }

        public override void EmitStatements(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            ZeroEnqueueCodeGen.AddZeroStatement(
                container, types, options, this.containerUnit, this.queueFragment);
        }

        public override void EmitStatementsAt(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options,
            int level
        )
        {
            ZeroEnqueueCodeGen.AddZeroIndexedStatement(
                container, types, options, level, this.containerUnit, this.queueFragment);
        }

        public override void EmitInitialization(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            ZeroEnqueueCodeGen.AddZeroCheckedStatement(
                container, types, options, this.containerUnit, this.queueFragment);
        }

        public override void EmitFinalization(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            ZeroEnqueueCodeGen.AddZeroAssignment(
                container,
                types,
                options,
                this.containerUnit,
                this.queueFragment);
        }

        public override Expression GetStatements()
        {
            // The stored fragment, possibly a gradient after Prepend, goes to Expressions2
            // unchanged.
            return new global::Expressions.Expressions2(this.queueFragment);
        }

        public override string ToString()
        {
            // A null fragment leaves the parentheses empty in the text.
            return string.Concat(
                "Queue.zeroEntryEnqueueCount(",
                this.queueFragment,
                ")");
        }

        /// <summary>
        /// Round-operator reference with three renderings that share one stored unit and never read
        /// the owner's fragment.
        /// </summary>
        protected class ZeroEntryEnqueueCountReference : IRoundOperator, ICodeGenerator
        {
            private readonly DataUnit containerUnit;

            public ZeroEntryEnqueueCountReference(QueueZeroEntryEnqueueCount owner, SimulationCodeTypes types)
            {
                this.containerUnit = owner.containerUnit;
            }

            public ZeroEntryEnqueueCountReference(
                QueueZeroEntryEnqueueCount owner,
                SimulationCodeTypes types,
                CodeExpression[] args
            )
            {
                this.containerUnit = owner.containerUnit;
            }

            public virtual CodeExpression Render5(SimulationCodeTypes types)
            {
                // Delay value taken from the stored unit.
                return ZeroEnqueueCodeGen.GenerateDelayValue(types, this.containerUnit);
            }

            public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
            {
                // Raw zero expression from the same unit, with no wrapping applied by this method.
                return ZeroEnqueueCodeGen.RawZeroExpression(types, this.containerUnit);
            }

            public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
            {
                // The wrapped form of the zero expression, also taken from the stored unit alone.
                return ZeroEnqueueCodeGen.WrappedZeroExpression(types, this.containerUnit);
            }
        }
    }
}
