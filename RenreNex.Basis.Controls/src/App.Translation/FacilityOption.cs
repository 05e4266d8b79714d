/*
 * A compute node for a facility that carries one DataUnit and turns it into code through
 * EntityCodeBuilder. Each emit stage passes the unit to one builder call. Its bindings render a
 * plain reference to the unit, or a call when indices are given. Its type markers are fixed, and
 * its translation and statement term do not depend on the unit.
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
    /// <summary>
    /// Compute node for a facility, made by Facility.create(). It follows the same pattern as
    /// QueueOption, but uses EntityCodeBuilder and the facility's type mask.
    /// </summary>
    public class FacilityOption : ComputeNodeBase
    {
        /// <summary>
        /// Null from the public constructor; Append and Prepend return new nodes that carry a unit.
        /// </summary>
        private DataUnit unit;

        protected FacilityOption(DataUnit unit)
        {
            this.unit = unit;
        }

        public FacilityOption()
        {
            unit = null;
        }

        /// <summary>
        /// Append and Prepend both return a new node of the same kind bound to the given unit; this
        /// node is left unchanged.
        /// </summary>
        public override CodeGenerator Append(DataUnit unit)
        {
            return new FacilityOption(unit);
        }

        public override CodeGenerator Prepend(DataUnit unit)
        {
            return new FacilityOption(unit);
        }

        /// <summary>
        /// The descriptor and the reference marker are always the facility mask, so this node has no type check
        /// that can fail.
        /// </summary>
        public override Marker ToDescriptor()
        {
            return new Marker(TypeMask.LoopedOptional);
        }

        public override Marker ToReference()
        {
            return new Marker(TypeMask.LoopedOptional);
        }

        /// <summary>
        /// The simulation argument is not used; the text is the same for every facility.
        /// </summary>
        public override string Translate(string simulation)
        {
            return "TranslationOptionModule.CreateFacility()";
        }

        /// <summary>
        /// The binding copies this node's unit when it is made; the indexed form also keeps the
        /// index expressions for Render.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            return new FacilityBinding(this, types);
        }

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] indices)
        {
            return new FacilityBinding(this, types, indices);
        }

        /// <summary>
        /// Each emit stage hands the unit to one EntityCodeBuilder call: a field among the members,
        /// initialization and indexed statements, AddNothing for EmitInitialization, and an entity
        /// assignment at finalization.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
        {
            EntityCodeBuilder.AddField(members, types, options, unit);
        }

        public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            EntityCodeBuilder.AddInitialization(statements, types, options, unit);
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
        {
            EntityCodeBuilder.AddIndexed(statements, types, options, index, unit);
        }

        public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            EntityCodeBuilder.AddNothing(statements, types, options, unit);
        }

        public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            EntityCodeBuilder.AddEntityAssignment(statements, types, options, unit);
        }

        /// <summary>
        /// The statement form is a new FacilityCreateTerm on each call, independent of the unit.
        /// </summary>
        public override Expression GetStatements()
        {
            return new FacilityCreateTerm();
        }

        public override string ToString()
        {
            return "Facility.create()";
        }

        /// <summary>
        /// Renders the facility held by one FacilityOption, in plain or indexed form.
        /// </summary>
        protected class FacilityBinding : IDivideOperator, ICodeGenerator
        {
            private DataUnit unit;
            private CodeExpression[] indices;

            public FacilityBinding(FacilityOption owner, SimulationCodeTypes types)
            {
                unit = owner.unit;
                indices = null;
            }

            public FacilityBinding(FacilityOption owner, SimulationCodeTypes types, CodeExpression[] indices)
            {
                unit = owner.unit;
                this.indices = indices;
            }

            public virtual CodeExpression Render(SimulationCodeTypes types)
            {
                // With no indices the result is a plain reference to the unit. With indices, even
                // an empty array, a call is built.
                if (indices == null)
                {
                    return EntityCodeBuilder.BuildReference(types, unit);
                }
                return EntityCodeBuilder.BuildCall(types, unit, indices);
            }

            /// <summary>
            /// The count of the facility as it is created: its one unit.
            /// </summary>
            public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
            {
                return new CodePrimitiveExpression(1);
            }
        }
    }
}
