/*
 * Exposes a queue expression as a compute node. The node can report a type marker, produce a
 * script binding, emit CodeDOM members and statements through WaitTimeCodeGen, and yield a
 * QueueWaitTimeFunction over the same fragment. A container unit is bound only through Prepend,
 * which returns a new node holding the unit and the fragment's gradient. The nested reference is
 * what generated expressions receive, and it renders from the unit alone.
 */
using System.CodeDom;
using App.CodeGeneration;
using App.Evaluation;
using App.Streams;
using CacheMetricExpressions;
using CodeDomAdapters;
using ComputeNodes;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
    public class QueueWaitTime : ComputeNodeBase
    {
        /// <summary>
        /// Null in nodes made by the public constructor; WaitTimeCodeGen receives whatever is
        /// stored.
        /// </summary>
        private readonly DataUnit containerUnit;
        private readonly Expression queueFragment;

        protected QueueWaitTime(DataUnit containerUnit, Expression queueFragment)
        {
            this.containerUnit = containerUnit;
            this.queueFragment = queueFragment;
        }

        /// <summary>
        /// Leaves the node unbound until Prepend is called on it.
        /// </summary>
        public QueueWaitTime(Expression queueFragment)
        {
            this.containerUnit = null;
            this.queueFragment = queueFragment;
        }

        public override CodeGenerator Append(DataUnit containerUnit)
        {
            // Appends an emitter built from an empty computation; neither field of this node is
            // read here.
            return new IExpressionEmitter(new EmptyComputation()).Append(containerUnit);
        }

        public override CodeGenerator Prepend(DataUnit containerUnit)
        {
            // Calling Prepend on an already prepended node derives again, so the result holds the
            // gradient of the gradient.
            return new QueueWaitTime(containerUnit, this.queueFragment.Gradient(containerUnit));
        }

        public override Marker ToDescriptor()
        {
            // Example: a fragment that simplifies to boxed options gives the global nested marker;
            // one that does not gives Tertiary.
            if (TypeMask.IsBoxed(this.queueFragment.Simplify().Options()))
            {
                return new Marker(TypeMask.GlobalNested);
            }
            else
            {
                return Marker.Tertiary;
            }
        }

        public override Marker ToReference()
        {
            // Uses Normalize rather than Simplify; a non-boxed result throws InvalidTermException
            // carrying the fragment.
            if (TypeMask.IsBoxed(this.queueFragment.Normalize().Options()))
            {
                return new Marker(TypeMask.GlobalNested);
            }
            throw new InvalidTermException(this.queueFragment, "Expected the queue entity");
        }

        public override string Translate(string containerIndex)
        {
            // The bind call receives the fragment's description first and then a callback that
            // passes its argument to the module's expression.
            return string.Format(
@"simulation.Bind({0}, function(r) {{
  return TranslationOptionModule.QueueWaitTimeDynamicsExpression (r);
}})",
                this.queueFragment.Describe(containerIndex));
        }

        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            return new WaitTimeReference(this, types);
        }

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
        {
            return new WaitTimeReference(this, types, args);
        }

        public override void EmitMember(
            CodeTypeMemberCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            // Adds the class member for this node; the remaining Emit methods add statements from
            // the same unit and fragment.
            WaitTimeCodeGen.AddWaitTimeMember(
                container, types, options, this.containerUnit, this.queueFragment);
        }

        public override void EmitStatements(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            WaitTimeCodeGen.AddWaitTimeStatement(
                container, types, options, this.containerUnit, this.queueFragment);
        }

        public override void EmitStatementsAt(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options,
            int level
        )
        {
            // The level argument is passed through unchanged, placed before the unit and fragment.
            WaitTimeCodeGen.AddWaitTimeIndexedStatement(
                container, types, options, level, this.containerUnit, this.queueFragment);
        }

        public override void EmitInitialization(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            WaitTimeCodeGen.AddWaitTimeCheckedStatement(
                container, types, options, this.containerUnit, this.queueFragment);
        }

        public override void EmitFinalization(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            WaitTimeCodeGen.AddWaitTimeAssignment(
                container,
                types,
                options,
                this.containerUnit,
                this.queueFragment);
        }

        public override Expression GetStatements()
        {
            return new QueueWaitTimeFunction(this.queueFragment);
        }

        public override string ToString()
        {
            return string.Concat(
                "Queue.waitTime(",
                this.queueFragment,
                ")");
        }

        /// <summary>
        /// A fresh instance is created on each CreateExpression or CreateIndexedExpression call,
        /// holding the owner's unit.
        /// </summary>
        protected class WaitTimeReference : IMultiplyOperator, ICodeGenerator
        {
            private readonly DataUnit containerUnit;

            public WaitTimeReference(QueueWaitTime owner, SimulationCodeTypes types)
            {
                this.containerUnit = owner.containerUnit;
            }

            public WaitTimeReference(
                QueueWaitTime owner,
                SimulationCodeTypes types,
                CodeExpression[] args)
            {
                this.containerUnit = owner.containerUnit;
            }

            public virtual CodeExpression Render4(SimulationCodeTypes types)
            {
                // Uses WaitTimeCodeGen with the unit only; the fragment is not passed.
                return WaitTimeCodeGen.GenerateDelayValue(types, this.containerUnit);
            }
        }
    }
}
