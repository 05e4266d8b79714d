/*
 * Supplies a queue creation node with a Boxed type marker in three forms: the script call
 * CreateQueue, CodeDom code through StorageCodeBuilder, and a QueueCreateTerm tree. The public
 * constructor gives an instance with no unit. Append and Prepend return a fresh instance bound to
 * the given unit and leave the receiver unchanged. That bound unit is what the emitters and
 * QueueBinding pass on.
 */
using System.CodeDom;
using App.CodeGeneration;
using App.Evaluation;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Translation
{
    public class QueueOption : ComputeNodeBase
    {
        /// <summary>
        /// Null on instances from the public constructor, and set only through the protected one.
        /// </summary>
        private DataUnit unit;

        protected QueueOption(DataUnit unit)
        {
            this.unit = unit;
        }

        public QueueOption()
        {
            unit = null;
        }

        /// <summary>
        /// Append and Prepend behave the same. Neither registers inputs, since queue creation reads
        /// no other unit.
        /// </summary>
        public override CodeGenerator Append(DataUnit unit)
        {
            return new QueueOption(unit);
        }

        public override CodeGenerator Prepend(DataUnit unit)
        {
            return new QueueOption(unit);
        }

        /// <summary>
        /// Both markers are Boxed with no checks, so type checking cannot fail here.
        /// </summary>
        public override Marker ToDescriptor()
        {
            return new Marker(TypeMask.Boxed);
        }

        public override Marker ToReference()
        {
            return new Marker(TypeMask.Boxed);
        }

        public override string Translate(string simulation)
        {
            return "TranslationOptionModule.CreateQueue()";
        }

        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            return new QueueBinding(this, types);
        }

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] indices)
        {
            return new QueueBinding(this, types, indices);
        }

        /// <summary>
        /// Each emitter forwards the bound unit to the matching StorageCodeBuilder helper, and
        /// EmitStatementsAt also forwards the index.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
        {
            StorageCodeBuilder.AddField(members, types, options, unit);
        }

        public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            StorageCodeBuilder.AddInitialization(statements, types, options, unit);
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
        {
            StorageCodeBuilder.AddIndexed(statements, types, options, index, unit);
        }

        public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            StorageCodeBuilder.AddNothing(statements, types, options, unit);
        }

        public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            StorageCodeBuilder.AddEntityAssignment(statements, types, options, unit);
        }

        public override Expression GetStatements()
        {
            return new QueueCreateTerm();
        }

        public override string ToString()
        {
            return "Queue.create()";
        }

        /// <summary>
        /// Copies the owner's unit at construction. The two constructors differ only in whether
        /// indices are stored.
        /// </summary>
        protected class QueueBinding : ICeilOperator, ICodeGenerator
        {
            private DataUnit unit;
            private CodeExpression[] indices;

            public QueueBinding(QueueOption owner, SimulationCodeTypes types)
            {
                unit = owner.unit;
                indices = null;
            }

            public QueueBinding(QueueOption owner, SimulationCodeTypes types, CodeExpression[] indices)
            {
                unit = owner.unit;
                this.indices = indices;
            }

            /// <summary>
            /// Null indices select a plain reference to the unit. Otherwise a call carrying the
            /// index expressions is built, and an empty but non-null array still takes that path.
            /// </summary>
            public virtual CodeExpression Render(SimulationCodeTypes types)
            {
                if (indices == null)
                {
                    return StorageCodeBuilder.BuildReference(types, unit);
                }
                return StorageCodeBuilder.BuildCall(types, unit, indices);
            }
        }
    }
}
