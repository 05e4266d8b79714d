/*
 * Turns a queue expression into a compute node that gives a type marker, a script binding, CodeDOM
 * code through NonZeroWaitCodeGen, and a matching function expression. Nodes start unbound with a
 * null container unit. Prepend is the only way to get a node tied to a unit, and it also replaces
 * the fragment with its gradient for that unit. Type checks run the fragment through Simplify or
 * Normalize first. Emission sends the stored unit and fragment unchanged to the helpers.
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
    public class QueueNonZeroEntryWaitTime : ComputeNodeBase
    {
        /// <summary>
        /// Stays null unless the node came from Prepend; every NonZeroWaitCodeGen call receives it
        /// as is.
        /// </summary>
        private readonly DataUnit containerUnit;
        private readonly Expression queueFragment;

        protected QueueNonZeroEntryWaitTime(DataUnit containerUnit, Expression queueFragment)
        {
            this.containerUnit = containerUnit;
            this.queueFragment = queueFragment;
        }

        public QueueNonZeroEntryWaitTime(Expression queueFragment)
        {
            this.containerUnit = null;
            this.queueFragment = queueFragment;
        }

        public override CodeGenerator Append(DataUnit containerUnit)
        {
            // The appended emitter is built from an empty computation alone, so the fragment plays
            // no part in the result.
            return new IExpressionEmitter(new EmptyComputation()).Append(containerUnit);
        }

        public override CodeGenerator Prepend(DataUnit containerUnit)
        {
            // Example: an unbound node on fragment q, prepended with unit u, yields a node holding
            // u and q.Gradient(u).
            return new QueueNonZeroEntryWaitTime(containerUnit, this.queueFragment.Gradient(containerUnit));
        }

        public override Marker ToDescriptor()
        {
            // Boxed options on the simplified fragment yield the global nested marker; other types
            // fall back to Tertiary.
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
            // Stricter than ToDescriptor: if the normalized fragment is not boxed, this throws
            // instead of returning a fallback marker.
            if (TypeMask.IsBoxed(this.queueFragment.Normalize().Options()))
            {
                return new Marker(TypeMask.GlobalNested);
            }
            throw new InvalidTermException(this.queueFragment, "Expected the queue entity");
        }

        public override string Translate(string containerIndex)
        {
            // The fragment is described for the given container index and placed as the first
            // argument of the bind call.
            return string.Format(
@"simulation.Bind({0}, function(r) {{
  return TranslationOptionModule.QueueNonZeroEntryWaitTimeDynamicsExpression (r);
}})",
                this.queueFragment.Describe(containerIndex));
        }

        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            return new NonZeroEntryWaitTimeReference(this, types);
        }

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
        {
            return new NonZeroEntryWaitTimeReference(this, types, args);
        }

        public override void EmitMember(
            CodeTypeMemberCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            NonZeroWaitCodeGen.AddNonZeroMember(
                container, types, options, this.containerUnit, this.queueFragment);
        }

        public override void EmitStatements(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            NonZeroWaitCodeGen.AddNonZeroStatement(
                container, types, options, this.containerUnit, this.queueFragment);
        }

        public override void EmitStatementsAt(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options,
            int level
        )
        {
            NonZeroWaitCodeGen.AddNonZeroIndexedStatement(
                container, types, options, level, this.containerUnit, this.queueFragment);
        }

        public override void EmitInitialization(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            NonZeroWaitCodeGen.AddNonZeroCheckedStatement(
                container, types, options, this.containerUnit, this.queueFragment);
        }

        public override void EmitFinalization(
            CodeStatementCollection container,
            SimulationCodeTypes types,
            CodeGenOptions options
        )
        {
            // Adds the assignment through NonZeroWaitCodeGen from the same unit and fragment as
            // the other Emit methods.
            NonZeroWaitCodeGen.AddNonZeroAssignment(
                container,
                types,
                options,
                this.containerUnit,
                this.queueFragment);
        }

        public override Expression GetStatements()
        {
            // Returns a function expression over the stored fragment, which is the gradient after
            // Prepend.
            return new QueueNonZeroEntryWaitTimeFunction(this.queueFragment);
        }

        public override string ToString()
        {
            // Produces the text Queue.nonZeroEntryWaitTime(...) with the fragment's own text
            // inside.
            return string.Concat(
                "Queue.nonZeroEntryWaitTime(",
                this.queueFragment,
                ")");
        }

        /// <summary>
        /// Multiply-operator reference handed out by both factories; it stores only the owner's
        /// unit.
        /// </summary>
        protected class NonZeroEntryWaitTimeReference : IMultiplyOperator, ICodeGenerator
        {
            private readonly DataUnit containerUnit;

            public NonZeroEntryWaitTimeReference(QueueNonZeroEntryWaitTime owner, SimulationCodeTypes types)
            {
                this.containerUnit = owner.containerUnit;
            }

            public NonZeroEntryWaitTimeReference(
                QueueNonZeroEntryWaitTime owner,
                SimulationCodeTypes types,
                CodeExpression[] args)
            {
                this.containerUnit = owner.containerUnit;
            }

            public virtual CodeExpression Render4(SimulationCodeTypes types)
            {
                // Renders through NonZeroWaitCodeGen from the stored unit alone, without the
                // fragment.
                return NonZeroWaitCodeGen.GenerateDelayValue(types, this.containerUnit);
            }
        }
    }
}
