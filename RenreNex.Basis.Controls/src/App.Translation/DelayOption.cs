/*
 * Translates a delay of an input by a delay amount, with an order and an initial value, into three
 * forms: a script string from Translate, CodeDom code from the Emit methods and DelayBinding, and
 * an expression tree from GetStatements. Prepend wires the graph around the value unit, and the
 * nested DelaySyncUnit and DelayEntityUnit register their own inputs from the same owner fields.
 * Type checks need the initial unit and delay unit to have an Option2 style. TRACE is defined here
 * so that the Trace.Assert calls in this file stay compiled in, since they are conditional on that
 * symbol.
 */
#define TRACE

using System.CodeDom;
using System.Diagnostics;
using App.CodeGeneration;
using App.Evaluation;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ComputeNodes;
using Core;
using ModelGraph;
using Simulation.Expressions;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Translation
{
    public class DelayOption : ComputeNodeBase
    {
        /// <summary>
        /// The delayed unit. Its initial unit, from GetInitUnit, supplies the starting value, and
        /// the checks, emitters and bindings all read it.
        /// </summary>
        private DataUnit value;
        private DataUnit input;
        private DataUnit delay;
        private DataUnit sync;
        private DataUnit entity;
        /// <summary>
        /// Passed unchanged to every DelayCodeGen helper and to DelayN in the script.
        /// </summary>
        private int order;
        /// <summary>
        /// Term for the initial value. Append differentiates it against the initial unit, and
        /// ToReference reports errors against it.
        /// </summary>
        private Expression initialTerm;

        public DelayOption(DataUnit value, DataUnit input, DataUnit delay, DataUnit sync, DataUnit entity, int order, Expression initialTerm)
        {
            this.value = value;
            this.input = input;
            this.delay = delay;
            this.sync = sync;
            this.entity = entity;
            this.order = order;
            this.initialTerm = initialTerm;
        }

        /// <summary>
        /// Valid only for the value's initial unit, which is checked by assertion. Returns a
        /// wrapper that binds that unit to the derivative of initialTerm with respect to it.
        /// </summary>
        public override CodeGenerator Append(DataUnit unit)
        {
            Trace.Assert(unit == value.GetInitUnit(), "unit == value.Initial");
            return new BindingWrapper(unit, initialTerm.Derivative(unit));
        }

        /// <summary>
        /// Must be called with value itself, which must own an initial unit. Adds the four related
        /// units as children. Entity is also added as an input, so it is both a child and a
        /// dependency of value. Returns this node rather than a copy.
        /// </summary>
        public override CodeGenerator Prepend(DataUnit unit)
        {
            Trace.Assert(unit == value, "unit == value");
            Trace.Assert(unit.IsInitOwned(), "unit.HasInitial");
            unit.GetChildren().Add(input);
            unit.GetChildren().Add(delay);
            unit.GetChildren().Add(sync);
            unit.GetChildren().Add(entity);
            unit.GetInputs().Add(entity);
            return this;
        }

        /// <summary>
        /// Non-throwing twin of ToReference. It runs the same two checks in the same order, but a
        /// failed check yields Marker.Tertiary. When both pass, the result is an Optional marker.
        /// </summary>
        public override Marker ToDescriptor()
        {
            if (!value.GetInitUnit().GetStyle().IsOption2())
            {
                return Marker.Tertiary;
            }
            if (!delay.GetStyle().IsOption2())
            {
                return Marker.Tertiary;
            }
            return new Marker(TypeMask.Optional);
        }

        /// <summary>
        /// The initial unit is checked first, so when both checks fail the error names initialTerm.
        /// A bad delay alone raises an error tied to the delay unit.
        /// </summary>
        public override Marker ToReference()
        {
            if (!value.GetInitUnit().GetStyle().IsOption2())
            {
                throw new InvalidTermException(initialTerm, global::Core.ResourceStrings.Get("Scalar_Init_Delay"));
            }
            if (!delay.GetStyle().IsOption2())
            {
                throw new InvalidUnitException(delay, global::Core.ResourceStrings.Get("Scalar_Delay_Delay"));
            }
            return new Marker(TypeMask.Optional);
        }

        /// <summary>
        /// The script binds the initial value to i and the delay to t, defers reading the input
        /// into x, then returns DelayN(x, t, order, i). Placeholders are {0} simulation, {1}
        /// initial unit id, {2} delay id, {3} input id and {4} order, and doubled braces become
        /// literal braces under string.Format. For example, with simulation "s" and order 3, every
        /// lookup starts s.get_Map() and the last call reads DelayN(x, t, 3, i).
        /// </summary>
        public override string Translate(string simulation)
        {
            string format = "simulation.Bind({0}.get_Map().eval().get_Item({1}), function(i) {{\n  return simulation.Bind({0}.get_Map().eval().get_Item({2}), function(t) {{\n    var x = simulation.Delay(function() {{\n      return {0}.get_Map().eval().get_Item({3});\n    }});\n    return simulation.Return(TranslationOptionModule.DelayN(x, t, {4}, i));\n  }});\n}})";
            return string.Format(format, simulation, value.GetInitUnit().GetId(), delay.GetId(), input.GetId(), order);
        }

        /// <summary>
        /// Both factories return a DelayBinding over this node. The indexed one keeps its indices
        /// for the indexed render variants.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            return new DelayBinding(this, types);
        }

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] indices)
        {
            return new DelayBinding(this, types, indices);
        }

        /// <summary>
        /// Each Emit method hands value and order to a DelayCodeGen helper. EmitStatements also
        /// passes delay, and EmitStatementsAt passes the index.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
        {
            DelayCodeGen.AddDelayMembers(members, types, options, value, order);
        }

        public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            DelayCodeGen.AddDelayStatements(statements, types, options, value, delay, order);
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
        {
            DelayCodeGen.AddDelayStatementsAt(statements, types, options, index, value, order);
        }

        public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            DelayCodeGen.AddDelayUpdate(statements, types, options, value, order);
        }

        public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            DelayCodeGen.AddDelayAssignment(statements, types, options, value, order);
        }

        /// <summary>
        /// Gives "delay.." when value's priority is zero, otherwise value's own description.
        /// </summary>
        public override string ToString()
        {
            if (!(value.GetPriority() != 0))
            {
                return "delay..";
            }
            return value.Describe();
        }

        /// <summary>
        /// Builds the tree from the unwrapped values of input, delay and the initial unit, with
        /// order placed between delay and the initial value.
        /// </summary>
        public override Expression GetStatements()
        {
            return new DelayNode(CodeGenerator.Unwrap(input.GetValue()), CodeGenerator.Unwrap(delay.GetValue()), order, CodeGenerator.Unwrap(value.GetInitUnit().GetValue()));
        }

        /// <summary>
        /// Renders the delay in three forms, each with a scalar and an indexed variant chosen by
        /// HasIndices.
        /// </summary>
        protected class DelayBinding : IRoundOperator, ICodeGenerator
        {
            private DelayOption owner;
            private CodeExpression[] indices;

            public DelayBinding(DelayOption owner, SimulationCodeTypes types) : this(owner, types, null)
            {
            }

            public DelayBinding(DelayOption owner, SimulationCodeTypes types, CodeExpression[] indices)
            {
                this.owner = owner;
                this.indices = indices;
            }

            /// <summary>
            /// Indices alone are not enough. Value's context must also have a layer, otherwise the
            /// scalar variant is used and any indices are ignored.
            /// </summary>
            private bool HasIndices()
            {
                return indices != null && owner.value.GetContext().GetLayer() != null;
            }

            /// <summary>
            /// Each form passes value, delay and order, and the indexed variant puts the indices
            /// before them.
            /// </summary>
            public virtual CodeExpression Render5(SimulationCodeTypes types)
            {
                if (!HasIndices())
                {
                    return DelayCodeGen.DelayEqualityExpression(types, owner.value, owner.delay, owner.order);
                }
                return DelayCodeGen.DelayEqualityIndexed(types, indices, owner.value, owner.delay, owner.order);
            }

            public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
            {
                if (!HasIndices())
                {
                    return DelayCodeGen.GenerateDelayEquality(types, owner.value, owner.delay, owner.order);
                }
                return DelayCodeGen.GenerateDelayEqualityIndexed(types, indices, owner.value, owner.delay, owner.order);
            }

            public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
            {
                if (!HasIndices())
                {
                    return DelayCodeGen.GenerateDelayInequality(types, owner.value, owner.delay, owner.order);
                }
                return DelayCodeGen.GenerateDelayInequalityIndexed(types, indices, owner.value, owner.delay, owner.order);
            }
        }

        /// <summary>
        /// Node for the delay's sync unit. All delay state is read through owner, and its own two
        /// terms serve only as error targets in ToReference.
        /// </summary>
        public class DelaySyncUnit : UnsupportedComputeNode
        {
            private DelayOption owner;
            private Expression inputTerm;
            private Expression delayTerm;

            public DelaySyncUnit(DelayOption owner, Expression inputTerm, Expression delayTerm)
            {
                this.owner = owner;
                this.inputTerm = inputTerm;
                this.delayTerm = delayTerm;
            }

            /// <summary>
            /// Always throws, so this node is set up only through Prepend.
            /// </summary>
            public override CodeGenerator Append(DataUnit unit)
            {
                throw new System.InvalidOperationException();
            }

            /// <summary>
            /// Registers value, input, delay and entity as inputs of the given unit, so the sync
            /// step depends on the delayed value as well as its input. No assertion checks which
            /// unit is passed.
            /// </summary>
            public override CodeGenerator Prepend(DataUnit unit)
            {
                unit.GetInputs().Add(owner.value);
                unit.GetInputs().Add(owner.input);
                unit.GetInputs().Add(owner.delay);
                unit.GetInputs().Add(owner.entity);
                return this;
            }

            /// <summary>
            /// Checks input and delay instead of the initial unit. A failure gives Tertiary here,
            /// while ToReference throws and tests input first.
            /// </summary>
            public override Marker ToDescriptor()
            {
                if (!owner.input.GetStyle().IsOption2())
                {
                    return Marker.Tertiary;
                }
                if (!owner.delay.GetStyle().IsOption2())
                {
                    return Marker.Tertiary;
                }
                return new Marker(TypeMask.Optional);
            }

            public override Marker ToReference()
            {
                if (!owner.input.GetStyle().IsOption2())
                {
                    throw new InvalidTermException(inputTerm, global::Core.ResourceStrings.Get("Scalar_Input_Delay"));
                }
                if (!owner.delay.GetStyle().IsOption2())
                {
                    throw new InvalidTermException(delayTerm, global::Core.ResourceStrings.Get("Scalar_Delay_Delay"));
                }
                return new Marker(TypeMask.Optional);
            }

            /// <summary>
            /// The script form yields an empty optional. The CodeDom emitters below do their work
            /// through DelayMemberGen.
            /// </summary>
            public override string Translate(string simulation)
            {
                return "simulation.Return(TranslationOptionModule.None())";
            }

            /// <summary>
            /// Each emitter passes value, input, delay and order to a DelayMemberGen helper, and
            /// EmitStatementsAt puts the index first.
            /// </summary>
            public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
            {
                DelayCodeGen.DelayMemberGen.AddDelayFields(members, types, options, owner.value, owner.input, owner.delay, owner.order);
            }

            public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
            {
                DelayCodeGen.DelayMemberGen.AddDelayAssignments(statements, types, options, owner.value, owner.input, owner.delay, owner.order);
            }

            public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
            {
                DelayCodeGen.DelayMemberGen.AddDelayChain(statements, types, options, index, owner.value, owner.input, owner.delay, owner.order);
            }

            public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
            {
                DelayCodeGen.DelayMemberGen.AddDelayUnsupported(statements, types, options, owner.value, owner.input, owner.delay, owner.order);
            }

            public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
            {
                DelayCodeGen.DelayMemberGen.AddDelayCopy(statements, types, options, owner.value, owner.input, owner.delay, owner.order);
            }

            public override string ToString()
            {
                return "(... the delay synchronization unit ...)";
            }

            /// <summary>
            /// No tree form exists, so this throws NotSupportedException.
            /// </summary>
            public override Expression GetStatements()
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Node for the entity unit. It records dependencies and a Volatile type, and emits no
        /// code.
        /// </summary>
        public class DelayEntityUnit : UnsupportedComputeNode
        {
            private DelayOption owner;

            public DelayEntityUnit(DelayOption owner)
            {
                this.owner = owner;
            }

            public override CodeGenerator Append(DataUnit unit)
            {
                throw new System.InvalidOperationException();
            }

            /// <summary>
            /// Asserts that the unit is owner.entity, then makes it depend on the initial unit and
            /// the delay. These are the two units the owner's type checks inspect.
            /// </summary>
            public override CodeGenerator Prepend(DataUnit unit)
            {
                Trace.Assert(unit == owner.entity, "unit == parent.entity");
                unit.GetInputs().Add(owner.value.GetInitUnit());
                unit.GetInputs().Add(owner.delay);
                return this;
            }

            /// <summary>
            /// Both markers are Volatile with no checks, so this unit never fails type checking.
            /// </summary>
            public override Marker ToDescriptor()
            {
                return new Marker(TypeMask.Volatile);
            }

            public override Marker ToReference()
            {
                return new Marker(TypeMask.Volatile);
            }

            public override string Translate(string simulation)
            {
                return "simulation.Return(TranslationOptionModule.None())";
            }

            public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
            {
            }

            public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
            {
            }

            public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
            {
            }

            public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
            {
            }

            public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
            {
            }

            public override string ToString()
            {
                return "(... the delay entity unit ...)";
            }

            public override Expression GetStatements()
            {
                throw new System.NotSupportedException();
            }
        }
    }
}
