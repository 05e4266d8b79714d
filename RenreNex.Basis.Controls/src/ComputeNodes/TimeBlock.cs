/*
 * Defines the compute node for simulation time, which owns one double field in the generated class
 * and fills it from the class's mint or t field. EmitMember declares that field, EmitStatements
 * assigns it from mint and EmitStatementsAt from t, and the nested TimeTranslator reads it back as
 * a double, an int or a bool. All of these build the field name from the attached unit's id, so
 * the unit must be set, which Prepend does by returning a new node. Append instead builds a
 * derivative expression from a start unit found in the scope.
 */
using System;
using System.CodeDom;
using System.Diagnostics;

namespace ComputeNodes
{
    public class TimeBlock : global::App.CodeGeneration.ComputeNodeBase
    {
        /// <summary>
        /// Leaves value null; such an instance serves GetStatements and ToString, but the Emit
        /// methods and the translator dereference value and need the instance made by Prepend.
        /// </summary>
        public TimeBlock()
        {
            this.value = null;
        }

        private TimeBlock(global::ModelGraph.DataUnit value)
        {
            this.value = value;
        }

        public override global::CodeDomAdapters.CodeGenerator Append(global::ModelGraph.DataUnit unit)
        {
            // Finds the start unit: the child keyed by FirstString under the closed view of the
            // scope's opened view.
            global::ModelGraph.DataUnit start = unit.GetScope().GetOpenedView().GetClosedView().Children().Item(global::ModelGraph.ResourceStrings.FirstString);
            Trace.Assert(start != null, "starttime != null");
            global::CodeDomAdapters.Expression quantityExpression = new global::App.Facility.InstanceExpression(start);
            // The emitter pairs the unit with the gradient of the start-unit expression taken with
            // respect to that unit, rather than with a TimeBlock.
            return new IExpressionEmitter(unit, quantityExpression.Gradient(unit));
        }

        public override global::CodeDomAdapters.CodeGenerator Prepend(global::ModelGraph.DataUnit value)
        {
            return new TimeBlock(value);
        }

        public override global::ModelGraph.Marker ToDescriptor()
        {
            return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.Optional, global::Core.ScopeKeyword.Time);
        }

        public override global::ModelGraph.Marker ToReference()
        {
            return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.Optional, global::Core.ScopeKeyword.Time);
        }

        public override String Translate(String inPort)
        {
            return "simulation.Return(TranslationOptionModule.Time())";
        }

        public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes translator)
        {
            return new TimeTranslator(this, translator);
        }

        public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes translator, CodeExpression[] arguments)
        {
            return new TimeTranslator(this, translator);
        }

        public override void EmitMember(CodeTypeMemberCollection statements, global::ModelGraph.SimulationCodeTypes translator, global::ModelGraph.CodeGenOptions xe)
        {
            CodeMemberField statement = new CodeMemberField();
            // The field name is "var" followed by the unit id, so if GetId gives 7 the field is
            // var7; EmitStatements, EmitStatementsAt and GetVariableReference rebuild the same
            // name and must stay in step with it.
            statement.Name = ("var" + value.GetId());
            statement.Type = translator.MapTypeArgument(new CodeTypeReference(typeof(Double)));
            statements.Add(statement);
        }

        public override void EmitStatements(CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes translator, global::ModelGraph.CodeGenOptions xe)
        {
            CodeThisReferenceExpression thisExpression = new CodeThisReferenceExpression();
            CodeExpression statement1 = new CodeFieldReferenceExpression(thisExpression, "var" + value.GetId());
            CodeExpression statement2 = new CodeFieldReferenceExpression(thisExpression, "mint");
            // Assigns this.mint to the field through CreateAssignment, with the source passed
            // through MapExpression first.
            statements.Add(translator.CreateAssignment(statement1, translator.MapExpression(statement2)));
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes translator, global::ModelGraph.CodeGenOptions xe, int localTime)
        {
            CodeThisReferenceExpression thisExpression = new CodeThisReferenceExpression();
            CodeExpression statement1 = new CodeFieldReferenceExpression(thisExpression, "var" + value.GetId());
            CodeExpression statement2 = new CodeFieldReferenceExpression(thisExpression, "t");
            // Unlike EmitStatements, this reads this.t and builds the statement with
            // CreateAssignmentValue.
            statements.Add(translator.CreateAssignmentValue(statement1, translator.MapExpression(statement2)));
        }

        public override void EmitInitialization(CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes translator, global::ModelGraph.CodeGenOptions xe)
        {
            // do nothing
        }

        public override void EmitFinalization(CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes translator, global::ModelGraph.CodeGenOptions xe)
        {
            // do nothing
        }

        private CodeExpression GetVariableReference()
        {
            CodeThisReferenceExpression thisExpression = new CodeThisReferenceExpression();
            return new CodeFieldReferenceExpression(thisExpression, "var" + value.GetId());
        }

        public override String ToString()
        {
            return global::ModelGraph.ResourceStrings.ThirdString;
        }

        public override global::CodeDomAdapters.Expression GetStatements()
        {
            // Wraps a fresh TimeBlock with no unit, not this instance, in an IterantCombinator.
            return new global::App.Facility.IterantCombinator(new TimeBlock());
        }

        protected class TimeTranslator : global::CacheMetricExpressions.IRoundOperator, global::Core.ICodeGenerator
        {
            /// <summary>
            /// Only the owner is kept; every Render method receives the code types again as its
            /// argument.
            /// </summary>
            public TimeTranslator(TimeBlock owner, global::ModelGraph.SimulationCodeTypes translator)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Returns the mapped var field reference as it is; the two methods below wrap the same
            /// reference in a ConvertHelper conversion to Int32 or Boolean.
            /// </summary>
            public virtual CodeExpression Render5(global::ModelGraph.SimulationCodeTypes translator)
            {
                // conventional variable

                return translator.MapExpression(owner.GetVariableReference());
            }

            public virtual CodeExpression RenderNegated(global::ModelGraph.SimulationCodeTypes translator)
            {
                // conventional variable

                return global::Model.ConvertHelper.ToInt32(translator.MapExpression(owner.GetVariableReference()));
            }

            public virtual CodeExpression RenderAlt(global::ModelGraph.SimulationCodeTypes translator)
            {
                // conventional variable

                return global::Model.ConvertHelper.ToBoolean(translator.MapExpression(owner.GetVariableReference()));
            }

            private TimeBlock owner;
        }

        private global::ModelGraph.DataUnit value;
    }
}
