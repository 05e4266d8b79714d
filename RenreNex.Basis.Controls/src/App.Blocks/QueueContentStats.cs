/*
 * Wraps a queue expression in a compute node that can be classified by type, rendered as script
 * text, or emitted as CodeDOM code through ContentStatsCodeGen. The public constructor gives an
 * unbound node. Prepend returns a bound copy whose fragment is the gradient for that unit. Each
 * Emit method hands the same unit and fragment to its own ContentStatsCodeGen helper, so a node
 * that never went through Prepend gives those helpers a null unit. The expression references keep
 * only the unit.
 */
using System.CodeDom;
using App.CodeGeneration;
using App.Evaluation;
using App.Facility;
using App.FunctionTerms;
using App.Streams;
using CacheMetricExpressions;
using CodeDomAdapters;
using ComputeNodes;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
    public class QueueContentStats : ComputeNodeBase
    {
        /// <summary>
        /// Null for nodes from the public constructor; a unit is set only through Prepend.
        /// </summary>
        private readonly DataUnit containerUnit;
        /// <summary>
        /// After Prepend this holds the gradient for the bound unit, not the original expression.
        /// </summary>
        private readonly Expression queueFragment;

        protected QueueContentStats(DataUnit containerUnit, Expression queueFragment)
        {
            this.containerUnit = containerUnit;
            this.queueFragment = queueFragment;
        }

        public QueueContentStats(Expression queueFragment)
        {
            this.containerUnit = null;
            this.queueFragment = queueFragment;
        }

        public override CodeGenerator Append(DataUnit containerUnit)
        {
            // Does not read this node's fields: the emitter is built from a choice between
            // EmptyValueTerm and ConstantReturn(0), then appended to the given unit.
            return new IExpressionEmitter(new ChoiceExpression(new App.Evaluation.EmptyValueTerm(), new ConstantReturn(0))).Append(containerUnit);
        }

        public override CodeGenerator Prepend(DataUnit containerUnit)
        {
            // Builds a new node instead of changing this one, so the unbound original can be
            // prepended again.
            return new QueueContentStats(containerUnit, this.queueFragment.Gradient(containerUnit));
        }

        public override Marker ToDescriptor()
        {
            // Checks the simplified fragment; boxed options give the lazy nested marker and
            // anything else falls back to Tertiary.
            if (TypeMask.IsBoxed(this.queueFragment.Simplify().Options()))
            {
                return new Marker(TypeMask.LazyNested);
            }
            else
            {
                return Marker.Tertiary;
            }
        }

        public override Marker ToReference()
        {
            // Uses the normalized fragment and has no fallback, so a fragment whose options are
            // not boxed ends in an InvalidTermException naming it.
            if (TypeMask.IsBoxed(this.queueFragment.Normalize().Options()))
            {
                return new Marker(TypeMask.LazyNested);
            }
            throw new InvalidTermException(this.queueFragment, "Expected the queue entity");
        }

        public override string Translate(string containerIndex)
        {
            // Doubled braces are string.Format escapes and come out as single braces; {0} is the
            // fragment described for the given index.
            return string.Format(
@"simulation.Bind({0}, function(r) {{
  return TranslationOptionModule.QueueContentStatsDynamicsExpression (r);
}})",
                this.queueFragment.Describe(containerIndex));
        }

        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            return new ContentStatsReference(this, types);
        }

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
        {
            return new ContentStatsReference(this, types, args);
        }

        public override void EmitMember(
            CodeTypeMemberCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            // The five Emit methods share one argument pattern and differ only in the helper
            // called: member, statements, leveled statements, checked initialization, final
            // assignment.
            ContentStatsCodeGen.AddStatsMember(
                container, types, options, this.containerUnit, this.queueFragment);
        }

        public override void EmitStatements(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            ContentStatsCodeGen.AddStatsStatement(
                container, types, options, this.containerUnit, this.queueFragment);
        }

        public override void EmitStatementsAt(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options,
            int level
        )
        {
            ContentStatsCodeGen.AddStatsIndexedStatement(
                container, types, options, level, this.containerUnit, this.queueFragment);
        }

        public override void EmitInitialization(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            ContentStatsCodeGen.AddStatsCheckedStatement(
                container, types, options, this.containerUnit, this.queueFragment);
        }

        public override void EmitFinalization(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            ContentStatsCodeGen.AddStatsAssignment(
                container,
                types,
                options,
                this.containerUnit,
                this.queueFragment);
        }

        public override Expression GetStatements()
        {
            return new QueueContentStatsFunction(this.queueFragment);
        }

        public override string ToString()
        {
            // A null fragment adds nothing between the parentheses.
            return string.Concat(
                "Queue.contentStats(",
                this.queueFragment,
                ")");
        }

        /// <summary>
        /// Copies the owner's container unit when created and keeps nothing else from the owner.
        /// </summary>
        protected class ContentStatsReference : IRangeNode, ICodeGenerator
        {
            private readonly DataUnit containerUnit;

            public ContentStatsReference(QueueContentStats owner, SimulationCodeTypes types)
            {
                this.containerUnit = owner.containerUnit;
            }

            public ContentStatsReference(
                QueueContentStats owner,
                SimulationCodeTypes types,
                CodeExpression[] args)
            {
                this.containerUnit = owner.containerUnit;
            }

            public virtual CodeExpression GetPointerExpression(SimulationCodeTypes types)
            {
                // The unit passed here is null when the owner was never prepended.
                return ContentStatsCodeGen.GenerateDelayValue(types, this.containerUnit);
            }
        }
    }
}
