/*
 * Supplies a match-chain creation node with a Dynamic type marker in three forms: the script call
 * CreateMatchChain, CodeDom code through ResourceCodeBuilder, and a MatchChainCreateTerm tree. The
 * public constructor gives an instance with no unit. Append and Prepend return a fresh instance
 * bound to the given unit and leave the receiver unchanged. That bound unit is what the emitters
 * and MatchChainBinding pass on.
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
    public class MatchChainOption : ComputeNodeBase
    {
        /// <summary>
        /// Null on instances from the public constructor, and set only through the protected one.
        /// </summary>
        private DataUnit unit;

        protected MatchChainOption(DataUnit unit)
        {
            this.unit = unit;
        }

        public MatchChainOption()
        {
            unit = null;
        }

        /// <summary>
        /// Append and Prepend behave the same. Neither adds inputs to the unit, unlike nodes that
        /// read other units.
        /// </summary>
        public override CodeGenerator Append(DataUnit unit)
        {
            return new MatchChainOption(unit);
        }

        public override CodeGenerator Prepend(DataUnit unit)
        {
            return new MatchChainOption(unit);
        }

        /// <summary>
        /// Both markers are Dynamic with no checks, so type checking cannot fail here.
        /// </summary>
        public override Marker ToDescriptor()
        {
            return new Marker(TypeMask.Dynamic);
        }

        public override Marker ToReference()
        {
            return new Marker(TypeMask.Dynamic);
        }

        public override string Translate(string simulation)
        {
            return "TranslationOptionModule.CreateMatchChain()";
        }

        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            return new MatchChainBinding(this, types);
        }

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] indices)
        {
            return new MatchChainBinding(this, types, indices);
        }

        /// <summary>
        /// Each emitter forwards the bound unit to the matching ResourceCodeBuilder helper, and
        /// EmitStatementsAt also forwards the index.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
        {
            ResourceCodeBuilder.AddField(members, types, options, unit);
        }

        public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            ResourceCodeBuilder.AddInitialization(statements, types, options, unit);
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
        {
            ResourceCodeBuilder.AddIndexed(statements, types, options, index, unit);
        }

        public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            ResourceCodeBuilder.AddNothing(statements, types, options, unit);
        }

        public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            ResourceCodeBuilder.AddEntityAssignment(statements, types, options, unit);
        }

        public override Expression GetStatements()
        {
            return new MatchChainCreateTerm();
        }

        public override string ToString()
        {
            return "MatchChain.create()";
        }

        /// <summary>
        /// Copies the owner's unit at construction. The two constructors differ only in whether
        /// indices are stored.
        /// </summary>
        protected class MatchChainBinding : INegateOperator, ICodeGenerator
        {
            private DataUnit unit;
            private CodeExpression[] indices;

            public MatchChainBinding(MatchChainOption owner, SimulationCodeTypes types)
            {
                unit = owner.unit;
                indices = null;
            }

            public MatchChainBinding(MatchChainOption owner, SimulationCodeTypes types, CodeExpression[] indices)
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
                    return ResourceCodeBuilder.BuildReference(types, unit);
                }
                return ResourceCodeBuilder.BuildCall(types, unit, indices);
            }
        }
    }
}
