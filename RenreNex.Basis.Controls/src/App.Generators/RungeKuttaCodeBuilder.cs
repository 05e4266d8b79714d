/*
 * Generates CodeDOM declarations and statements that integrate one data unit's value over time.
 * The method is Euler, second-order Runge-Kutta or fourth-order Runge-Kutta, chosen by a
 * CodeGenOptions value. Each unit owns a group of fields on the generated class, and every builder
 * here rebuilds the same field names from the unit id. As a result, declarations, start-value
 * assignments, per-step updates and final statements all share one set of fields without passing
 * them around. When the unit's context has a layer node, references are rendered through that node
 * and statements are placed in a block the node declares; otherwise they are plain this-field
 * references. The nested StageUpdateWriter fills the K rate fields from a source unit's
 * expression, and the outer step updates read them.
 */
using System;
using System.Collections.Generic;
using System.CodeDom;

using ModelGraph;
using Core;
using Model;
using CacheMetricExpressions;

namespace App.Generators
{
    /// <summary>
    /// Field names are "var" + id + tag + stage suffix. The tag is empty for the value, "Y" for the
    /// base value that intermediate steps offset from, or "K1" to "K4" for rates. The suffix comes
    /// from StageSuffix. For example, unit id 7 with RK4 at stage 2 names its third rate var7K3N2,
    /// while stage 1 would use var7K3.
    /// </summary>
    public class RungeKuttaCodeBuilder : CodeGenBase
    {
        /// <summary>
        /// Reads the stage-1 value field, "this.var&lt;id&gt;" with no tag or suffix, and passes it
        /// through MapExpression; no layer node rendering is applied here.
        /// </summary>
        public static CodeExpression ToExpression(SimulationCodeTypes types, DataUnit unit)
        {
            return types.MapExpression(CreateVariableReference(types, unit));
        }

        /// <summary>
        /// Refers to the same stage-1 value field, but first routes it through the layer node's
        /// RenderWithArgs with the caller's index expressions, then maps the result.
        /// </summary>
        public static CodeExpression ToExpressionWithArgs(SimulationCodeTypes types, CodeExpression[] indices, DataUnit unit)
        {
            return types.MapExpression(CreateVariableReference(types, indices, unit));
        }

        /// <summary>
        /// Wraps the mapped stage-1 value reference in ConvertHelper.ToInt32, so generated code
        /// reads the floating value field as an integer.
        /// </summary>
        public static CodeExpression ToWrappedExpression(SimulationCodeTypes types, DataUnit unit)
        {
            return ConvertHelper.ToInt32(types.MapExpression(CreateVariableReference(types, unit)));
        }

        /// <summary>
        /// Indexed form of ToWrappedExpression: RenderWithArgs applies the indices first, and the
        /// integer conversion wraps the mapped result.
        /// </summary>
        public static CodeExpression ToWrappedExpressionWithArgs(SimulationCodeTypes types, CodeExpression[] indices, DataUnit unit)
        {
            return ConvertHelper.ToInt32(types.MapExpression(CreateVariableReference(types, indices, unit)));
        }

        /// <summary>
        /// Wraps the mapped stage-1 value reference in ConvertHelper.ToBoolean, giving a boolean
        /// view of the same field.
        /// </summary>
        public static CodeExpression ToAlternateExpression(SimulationCodeTypes types, DataUnit unit)
        {
            return ConvertHelper.ToBoolean(types.MapExpression(CreateVariableReference(types, unit)));
        }

        /// <summary>
        /// Indexed form of ToAlternateExpression, with indices applied by the layer node before the
        /// boolean conversion.
        /// </summary>
        public static CodeExpression ToAlternateExpressionWithArgs(SimulationCodeTypes types, CodeExpression[] indices, DataUnit unit)
        {
            return ConvertHelper.ToBoolean(types.MapExpression(CreateVariableReference(types, indices, unit)));
        }

        /// <summary>
        /// Unlike the update builders, this overload dereferences the layer node without checking
        /// for null, so it only suits units whose context has a layer. The unit id alone chooses
        /// the field, so it always targets the unsuffixed stage-1 value.
        /// </summary>
        private static CodeExpression CreateVariableReference(SimulationCodeTypes types, CodeExpression[] indices, DataUnit unit)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),
                                    "var" + unit.GetId().ToString());
            return node.RenderWithArgs(types, indices, field);
        }

        /// <summary>
        /// Plain this.var&lt;id&gt; reference, with no layer rendering and no stage suffix.
        /// </summary>
        private static CodeExpression CreateVariableReference(SimulationCodeTypes types, DataUnit unit)
        {
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),
                        "var" + unit.GetId().ToString());
        }

        /// <summary>
        /// The single-stage entry points pass stageCount 1, so StageSuffix returns an empty suffix
        /// and the names carry no stage tag.
        /// </summary>
        public static void AddFieldDeclarations(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit)
        {
            AddStagedFieldDeclarations(members, types, options, unit, 1);
        }

        /// <summary>
        /// Start values come from the unit's init unit expression, as chosen in
        /// AddStagedUpdateStatements.
        /// </summary>
        public static void AddUpdateStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit)
        {
            AddStagedUpdateStatements(statements, types, options, unit, 1);
        }

        /// <summary>
        /// The meaning and valid range of step depend on the method: Euler ignores it, RK2 accepts
        /// 0 or 1, and RK4 accepts 0 to 3.
        /// </summary>
        public static void AddUpdateStatementsAtStep(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, DataUnit unit)
        {
            AddStepUpdateStatements(statements, types, options, step, unit, 1);
        }

        /// <summary>
        /// Initialisation is not supported for these units; this always ends in a
        /// NotSupportedException.
        /// </summary>
        public static void AddInitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit)
        {
            AddInitStatementsUnsupported(statements, types, options, unit, 1);
        }

        public static void AddFinalStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit)
        {
            AddFinalStagedStatements(statements, types, options, unit, 1);
        }

        /// <summary>
        /// Declares one full field group per stage, from stageCount down to 1; a stageCount of 0 or
        /// less declares nothing. Example: RK2 with stageCount 2 adds 8 fields, first the N2 group
        /// (value, Y, K1, K2) and then the unsuffixed group.
        /// </summary>
        public static void AddStagedFieldDeclarations(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, int stageCount)
        {
            for (int stage = stageCount; stage > 0; stage--)
            {
                DeclareFields(members, types, options, unit, StageSuffix(stage));
            }
        }

        public static void AddStagedUpdateStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, int stageCount)
        {
            // Uses the expression of the unit's init unit as the writer for start values; callers
            // that want another source call AddStagedUpdateStatementsWithRate directly.
            AddStagedUpdateStatementsWithRate(statements, types, options, unit, stageCount, unit.GetInitUnit().GetValue());
        }

        /// <summary>
        /// Emits start-value assignments for every stage, highest stage first. With a layer node,
        /// the node declares arguments for every field of every stage, each stage's assignments go
        /// into the block's own collection, and the block's statements are then appended to the
        /// caller's collection. Without a node, the assignments go straight into the caller's
        /// collection.
        /// </summary>
        public static void AddStagedUpdateStatementsWithRate(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, int stageCount, IExpressionWriter writer)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            if (node != null)
            {
                // The references and types must line up one to one. Both lists put the highest
                // stage first and use the per-method component order. For example, RK4 with
                // stageCount 2 gives 12 references and 12 types.
                CodeExpression[] fields = GetFieldReferences(options, unit, stageCount);
                CodeTypeReference[] fieldTypes = GetFieldTypes(types, options, stageCount);
                // The update path hands the node explicit fields and types via DeclareArgs, while
                // the step and rate paths call DeclareAll with no field list.
                StatementBlock block = node.DeclareArgs(types, fields, fieldTypes);
                for (int stage = stageCount; stage > 0; stage--)
                {
                    AddValueAssignments(block.StatementCollection(), types, options, unit, StageSuffix(stage), writer);
                }
                statements.AddRange(block.Statements());
            }
            else
            {
                for (int stage = stageCount; stage > 0; stage--)
                {
                    AddValueAssignments(statements, types, options, unit, StageSuffix(stage), writer);
                }
            }
        }

        /// <summary>
        /// Emits one integration step for each stage, highest stage first, using the same
        /// layer-block wrapping as the start-value path. The step number is checked only inside the
        /// per-method builders, so an invalid value throws during generation.
        /// </summary>
        public static void AddStepUpdateStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, DataUnit unit, int stageCount)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            if (node != null)
            {
                StatementBlock block = node.DeclareAll(types);
                for (int stage = stageCount; stage > 0; stage--)
                {
                    AddStepAssignments(block.StatementCollection(), types, options, step, unit, StageSuffix(stage));
                }
                statements.AddRange(block.Statements());
            }
            else
            {
                for (int stage = stageCount; stage > 0; stage--)
                {
                    AddStepAssignments(statements, types, options, step, unit, StageSuffix(stage));
                }
            }
        }

        /// <summary>
        /// Parameters are ignored; calling this always throws NotSupportedException.
        /// </summary>
        public static void AddInitStatementsUnsupported(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, int stageCount)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Emits per-stage final statements, highest stage first. Only layered units produce output
        /// here; for a unit without a layer node, every stage contributes nothing.
        /// </summary>
        public static void AddFinalStagedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, int stageCount)
        {
            for (int stage = stageCount; stage > 0; stage--)
            {
                AddFinalAssignments(statements, types, options, unit, StageSuffix(stage));
            }
        }

        /// <summary>
        /// Selects the per-method field layout. Any CodeGenOptions value other than Euler,
        /// RungeKutta2 or RungeKutta4 throws InvalidOperationException, and the three dispatchers
        /// below follow the same rule.
        /// </summary>
        private static void DeclareFields(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, string suffix)
        {
            switch (options)
            {
                case CodeGenOptions.Euler:
                    DeclareEulerFields(members, types, unit, suffix);
                    break;
                case CodeGenOptions.RungeKutta2:
                    DeclareRungeKutta2Fields(members, types, unit, suffix);
                    break;
                case CodeGenOptions.RungeKutta4:
                    DeclareRungeKutta4Fields(members, types, unit, suffix);
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Routes start-value assignments to the chosen method, forwarding the writer that supplies
        /// the start expression.
        /// </summary>
        private static void AddValueAssignments(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, string suffix, IExpressionWriter writer)
        {
            switch (options)
            {
                case CodeGenOptions.Euler:
                    AddEulerValueAssignments(statements, types, unit, suffix, writer);
                    break;
                case CodeGenOptions.RungeKutta2:
                    AddRungeKutta2ValueAssignments(statements, types, unit, suffix, writer);
                    break;
                case CodeGenOptions.RungeKutta4:
                    AddRungeKutta4ValueAssignments(statements, types, unit, suffix, writer);
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Routes a single step to the chosen method; step validation happens in the per-method
        /// builder.
        /// </summary>
        private static void AddStepAssignments(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, DataUnit unit, string suffix)
        {
            switch (options)
            {
                case CodeGenOptions.Euler:
                    AddEulerStepAssignments(statements, types, step, unit, suffix);
                    break;
                case CodeGenOptions.RungeKutta2:
                    AddRungeKutta2StepAssignments(statements, types, step, unit, suffix);
                    break;
                case CodeGenOptions.RungeKutta4:
                    AddRungeKutta4StepAssignments(statements, types, step, unit, suffix);
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Routes final statements to the chosen method for one stage suffix.
        /// </summary>
        private static void AddFinalAssignments(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, string suffix)
        {
            switch (options)
            {
                case CodeGenOptions.Euler:
                    AddEulerFinalAssignments(statements, types, unit, suffix);
                    break;
                case CodeGenOptions.RungeKutta2:
                    AddRungeKutta2FinalAssignments(statements, types, unit, suffix);
                    break;
                case CodeGenOptions.RungeKutta4:
                    AddRungeKutta4FinalAssignments(statements, types, unit, suffix);
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Euler needs only the value and one rate, K1. The field type starts as the mapped double
        /// type, and a layer node may replace it through ResolveType. The two fields always share
        /// one type.
        /// </summary>
        private static void DeclareEulerFields(CodeTypeMemberCollection members, SimulationCodeTypes types, DataUnit unit, string suffix)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            CodeTypeReference fieldType = types.MapTypeArgument(new CodeTypeReference(typeof(Double)));
            if (node != null)
            {
                fieldType = node.ResolveType(fieldType);
            }
            CodeTypeMember valueField = new CodeMemberField(fieldType,
                "var" + unit.GetId().ToString() + suffix);
            CodeTypeMember k1Field = new CodeMemberField(fieldType,
                "var" + unit.GetId().ToString() + "K1" + suffix);
            members.Add(valueField);
            members.Add(k1Field);
        }

        /// <summary>
        /// Assigns the rounded start expression to the value and resets K1 to 0.0. With a layer,
        /// both targets are rendered through the node and the start expression is built against the
        /// node's parameters. The writer's result is cast to IRoundOperator, so a writer producing
        /// any other expression type makes the cast throw InvalidCastException.
        /// </summary>
        private static void AddEulerValueAssignments(CodeStatementCollection statements, SimulationCodeTypes types, DataUnit unit, string suffix, IExpressionWriter writer)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            CodeThisReferenceExpression self = new CodeThisReferenceExpression();
            CodeExpression value = new CodeFieldReferenceExpression(self,
                "var" + unit.GetId().ToString() + suffix);
            CodeExpression k1 = new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K1" + suffix);
            CodeExpression initial;
            CodeExpression zero = new CodePrimitiveExpression(0.0);
            if (node != null)
            {
                value = node.RenderWith(types, value);
                k1 = node.RenderWith(types, k1);
                initial = ((IRoundOperator)writer.CreateIndexedExpression(types, node.Parameters())).Render5(types);
            }
            else
            {
                initial = ((IRoundOperator)writer.CreateExpression(types)).Render5(types);
            }
            // Start values use CreateAssignment, while the step builders below use
            // CreateAssignmentValue.
            statements.Add(types.CreateAssignment(value, initial));
            statements.Add(types.CreateAssignment(k1, zero));
        }

        /// <summary>
        /// Euler ignores step, so every call emits value = value + dt * K1, with dt read from a
        /// "dt" field of the generated class. Example: value 5, K1 2 and dt 0.5 give 5 + 0.5 * 2 =
        /// 6.
        /// </summary>
        private static void AddEulerStepAssignments(CodeStatementCollection statements, SimulationCodeTypes types, int step, DataUnit unit, string suffix)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            CodeThisReferenceExpression self = new CodeThisReferenceExpression();
            CodeExpression value = new CodeFieldReferenceExpression(self,
                "var" + unit.GetId().ToString() + suffix);
            CodeExpression k1 = new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K1" + suffix);
            CodeExpression dt = new CodeFieldReferenceExpression(self, "dt");
            if (node != null)
            {
                value = node.RenderWith(types, value);
                k1 = node.RenderWith(types, k1);
            }
            // Operands go through MapExpression, while the assignment target stays the unmapped,
            // possibly node-rendered reference.
            CodeExpression delta = new CodeBinaryOperatorExpression(types.MapExpression(dt),
                    CodeBinaryOperatorType.Multiply, types.MapExpression(k1));
            CodeExpression next = new CodeBinaryOperatorExpression(types.MapExpression(value),
                    CodeBinaryOperatorType.Add, delta);
            statements.Add(types.CreateAssignmentValue(value, next));
        }

        /// <summary>
        /// For layered units, passes the raw value and K1 references (not node-rendered) to
        /// node.AssignAll and adds whatever it returns; nothing is emitted without a layer.
        /// </summary>
        private static void AddEulerFinalAssignments(CodeStatementCollection statements, SimulationCodeTypes types, DataUnit unit, string suffix)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            if (node != null)
            {
                CodeThisReferenceExpression self = new CodeThisReferenceExpression();
                CodeExpression value = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + suffix);
                CodeExpression k1 = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "K1" + suffix);
                statements.AddRange(node.AssignAll(types, new CodeExpression[] { value, k1 }));
            }
        }

        /// <summary>
        /// RK2 keeps four same-typed fields: value, the base Y, and rates K1 and K2. The type is
        /// resolved the same way as for Euler.
        /// </summary>
        private static void DeclareRungeKutta2Fields(CodeTypeMemberCollection members, SimulationCodeTypes types, DataUnit unit, string suffix)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            CodeTypeReference fieldType = types.MapTypeArgument(new CodeTypeReference(typeof(Double)));
            if (node != null)
            {
                fieldType = node.ResolveType(fieldType);
            }
            CodeTypeMember valueField = new CodeMemberField(fieldType,
                "var" + unit.GetId().ToString() + suffix);
            CodeTypeMember yField = new CodeMemberField(fieldType,
                "var" + unit.GetId().ToString() + "Y" + suffix);
            CodeTypeMember k1Field = new CodeMemberField(fieldType,
                "var" + unit.GetId().ToString() + "K1" + suffix);
            CodeTypeMember k2Field = new CodeMemberField(fieldType,
                "var" + unit.GetId().ToString() + "K2" + suffix);
            members.Add(valueField);
            members.Add(yField);
            members.Add(k1Field);
            members.Add(k2Field);
        }

        /// <summary>
        /// Order matters here: Y is assigned from the mapped value, so the value assignment must
        /// come first for Y to receive the start value rather than the old field content. Both
        /// rates are then zeroed.
        /// </summary>
        private static void AddRungeKutta2ValueAssignments(CodeStatementCollection statements, SimulationCodeTypes types, DataUnit unit, string suffix, IExpressionWriter writer)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            CodeThisReferenceExpression self = new CodeThisReferenceExpression();
            CodeExpression value = new CodeFieldReferenceExpression(self,
                "var" + unit.GetId().ToString() + suffix);
            CodeExpression y = new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "Y" + suffix);
            CodeExpression k1 = new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K1" + suffix);
            CodeExpression k2 = new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K2" + suffix);
            CodeExpression initial;
            CodeExpression zero = new CodePrimitiveExpression(0.0);
            if (node != null)
            {
                value = node.RenderWith(types, value);
                y = node.RenderWith(types, y);
                k1 = node.RenderWith(types, k1);
                k2 = node.RenderWith(types, k2);
                initial = ((IRoundOperator)writer.CreateIndexedExpression(types, node.Parameters())).Render5(types);
            }
            else
            {
                initial = ((IRoundOperator)writer.CreateExpression(types)).Render5(types);
            }
            statements.Add(types.CreateAssignment(value, initial));
            statements.Add(types.CreateAssignment(y, types.MapExpression(value)));
            statements.Add(types.CreateAssignment(k1, zero));
            statements.Add(types.CreateAssignment(k2, zero));
        }

        /// <summary>
        /// RK2 step builder. Both steps add to Y rather than to value, so Y stays the base of the
        /// current step until step 0 replaces it.
        /// </summary>
        private static void AddRungeKutta2StepAssignments(CodeStatementCollection statements, SimulationCodeTypes types, int step, DataUnit unit, string suffix)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            CodeExpression self = new CodeThisReferenceExpression();
            CodeExpression dt = new CodeFieldReferenceExpression(self, "dt");
            CodeExpression value = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + suffix);
            CodeExpression y = new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "Y" + suffix);
            CodeExpression k1 = new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K1" + suffix);
            if (node != null)
            {
                value = node.RenderWith(types, value);
                y = node.RenderWith(types, y);
                k1 = node.RenderWith(types, k1);
            }
            // Step 0 combines both rates as value = Y + dt/2 * (K1 + K2), then copies the new
            // value into Y so the next step starts from it. Example: Y 1, dt 0.2, K1 1 and K2 3
            // give 1 + 0.1 * 4 = 1.4. Because it reads both rates, it gives the combined result
            // only after K1 and K2 hold the current step's rates.
            if (step == 0)
            {
                CodeExpression two = new CodePrimitiveExpression(2.0);
                CodeExpression k2 = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "K2" + suffix);
                if (node != null)
                {
                    k2 = node.RenderWith(types, k2);
                }
                CodeExpression halfStep = new CodeBinaryOperatorExpression(types.MapExpression(dt),
                    CodeBinaryOperatorType.Divide, two);
                CodeExpression kSum = new CodeBinaryOperatorExpression(types.MapExpression(k1),
                    CodeBinaryOperatorType.Add, types.MapExpression(k2));
                CodeExpression delta = new CodeBinaryOperatorExpression(halfStep,
                    CodeBinaryOperatorType.Multiply, kSum);
                CodeExpression next = new CodeBinaryOperatorExpression(types.MapExpression(y),
                    CodeBinaryOperatorType.Add, delta);
                statements.Add(types.CreateAssignmentValue(value, next));
                statements.Add(types.CreateAssignmentValue(y, types.MapExpression(value)));
            }
            else if (step == 1)
            {
                CodeExpression delta = new CodeBinaryOperatorExpression(types.MapExpression(dt),
                    CodeBinaryOperatorType.Multiply, types.MapExpression(k1));
                CodeExpression next = new CodeBinaryOperatorExpression(types.MapExpression(y),
                    CodeBinaryOperatorType.Add, delta);
                statements.Add(types.CreateAssignmentValue(value, next));
            }
            else
            {
                // Any step other than 0 or 1 is rejected with ArgumentException.
                throw new ArgumentException();
            }
        }

        private static void AddRungeKutta2FinalAssignments(CodeStatementCollection statements, SimulationCodeTypes types, DataUnit unit, string suffix)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            if (node != null)
            {
                CodeThisReferenceExpression self = new CodeThisReferenceExpression();
                CodeExpression value = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + suffix);
                CodeExpression y = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "Y" + suffix);
                CodeExpression k1 = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "K1" + suffix);
                CodeExpression k2 = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "K2" + suffix);
                statements.AddRange(node.AssignAll(types, new CodeExpression[] { value, y, k1, k2 }));
            }
        }

        /// <summary>
        /// RK4 keeps six same-typed fields per stage: value, the base Y, and rates K1 to K4.
        /// </summary>
        private static void DeclareRungeKutta4Fields(CodeTypeMemberCollection members, SimulationCodeTypes types, DataUnit unit, string suffix)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            CodeTypeReference fieldType = types.MapTypeArgument(new CodeTypeReference(typeof(Double)));
            if (node != null)
            {
                fieldType = node.ResolveType(fieldType);
            }
            CodeTypeMember valueField = new CodeMemberField(fieldType,
                "var" + unit.GetId().ToString() + suffix);
            CodeTypeMember yField = new CodeMemberField(fieldType,
                "var" + unit.GetId().ToString() + "Y" + suffix);
            CodeTypeMember k1Field = new CodeMemberField(fieldType,
                "var" + unit.GetId().ToString() + "K1" + suffix);
            CodeTypeMember k2Field = new CodeMemberField(fieldType,
                "var" + unit.GetId().ToString() + "K2" + suffix);
            CodeTypeMember k3Field = new CodeMemberField(fieldType,
                "var" + unit.GetId().ToString() + "K3" + suffix);
            CodeTypeMember k4Field = new CodeMemberField(fieldType,
                "var" + unit.GetId().ToString() + "K4" + suffix);
            members.Add(valueField);
            members.Add(yField);
            members.Add(k1Field);
            members.Add(k2Field);
            members.Add(k3Field);
            members.Add(k4Field);
        }

        /// <summary>
        /// Assigns the start value, copies it into Y (which requires the value assignment first),
        /// and zeroes all four rates.
        /// </summary>
        private static void AddRungeKutta4ValueAssignments(CodeStatementCollection statements, SimulationCodeTypes types, DataUnit unit, string suffix, IExpressionWriter writer)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            CodeThisReferenceExpression self = new CodeThisReferenceExpression();
            CodeExpression value = new CodeFieldReferenceExpression(self,
                "var" + unit.GetId().ToString() + suffix);
            CodeExpression y = new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "Y" + suffix);
            CodeExpression k1 = new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K1" + suffix);
            CodeExpression k2 = new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K2" + suffix);
            CodeExpression k3 = new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K3" + suffix);
            CodeExpression k4 = new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K4" + suffix);
            CodeExpression initial;
            CodeExpression zero = new CodePrimitiveExpression(0.0);
            if (node != null)
            {
                value = node.RenderWith(types, value);
                y = node.RenderWith(types, y);
                k1 = node.RenderWith(types, k1);
                k2 = node.RenderWith(types, k2);
                k3 = node.RenderWith(types, k3);
                k4 = node.RenderWith(types, k4);
                initial = ((IRoundOperator)writer.CreateIndexedExpression(types, node.Parameters())).Render5(types);
            }
            else
            {
                initial = ((IRoundOperator)writer.CreateExpression(types)).Render5(types);
            }
            statements.Add(types.CreateAssignment(value, initial));
            statements.Add(types.CreateAssignment(y, types.MapExpression(value)));
            statements.Add(types.CreateAssignment(k1, zero));
            statements.Add(types.CreateAssignment(k2, zero));
            statements.Add(types.CreateAssignment(k3, zero));
            statements.Add(types.CreateAssignment(k4, zero));
        }

        /// <summary>
        /// RK4 step builder. Each step is an offset from Y, and only step 0 moves Y forward. The K
        /// fields needed by each branch are referenced inside that branch.
        /// </summary>
        private static void AddRungeKutta4StepAssignments(CodeStatementCollection statements, SimulationCodeTypes types, int step, DataUnit unit, string suffix)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            CodeExpression self = new CodeThisReferenceExpression();
            CodeExpression dt = new CodeFieldReferenceExpression(self, "dt");
            CodeExpression value = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + suffix);
            CodeExpression y = new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "Y" + suffix);
            if (node != null)
            {
                value = node.RenderWith(types, value);
                y = node.RenderWith(types, y);
            }
            // Step 0 applies the weighted sum value = Y + dt/6 * (K1 + 2K2 + 2K3 + K4), then
            // copies the result into Y. Example: Y 0, dt 0.6 and rates 1, 2, 2, 3 give a sum of 12
            // and 0.6 / 6 * 12 = 1.2.
            if (step == 0)
            {
                CodeExpression k1 = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "K1" + suffix);
                CodeExpression k2 = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "K2" + suffix);
                CodeExpression k3 = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "K3" + suffix);
                CodeExpression k4 = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "K4" + suffix);
                if (node != null)
                {
                    k1 = node.RenderWith(types, k1);
                    k2 = node.RenderWith(types, k2);
                    k3 = node.RenderWith(types, k3);
                    k4 = node.RenderWith(types, k4);
                }
                CodePrimitiveExpression two = new CodePrimitiveExpression(2.0);
                CodeExpression six = new CodePrimitiveExpression(6.0);
                CodeExpression twoK2 = new CodeBinaryOperatorExpression(two,
                    CodeBinaryOperatorType.Multiply, types.MapExpression(k2));
                CodeExpression twoK3 = new CodeBinaryOperatorExpression(two,
                    CodeBinaryOperatorType.Multiply, types.MapExpression(k3));
                CodeExpression kSum = new CodeBinaryOperatorExpression(
                    new CodeBinaryOperatorExpression(
                        new CodeBinaryOperatorExpression(types.MapExpression(k1),
                            CodeBinaryOperatorType.Add, twoK2),
                        CodeBinaryOperatorType.Add,
                        twoK3),
                    CodeBinaryOperatorType.Add,
                    types.MapExpression(k4));
                CodeExpression delta = new CodeBinaryOperatorExpression(
                    new CodeBinaryOperatorExpression(types.MapExpression(dt),
                        CodeBinaryOperatorType.Divide, six),
                    CodeBinaryOperatorType.Multiply,
                    kSum);
                CodeExpression next = new CodeBinaryOperatorExpression(types.MapExpression(y),
                    CodeBinaryOperatorType.Add, delta);
                statements.Add(types.CreateAssignmentValue(value, next));
                statements.Add(types.CreateAssignmentValue(y, types.MapExpression(value)));
            }
            else if (step == 1 || step == 2)
            {
                // The rate name is built from the step number, so step 2 with id 7 at stage 1
                // reads var7K2.
                CodeExpression k = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "K" + step.ToString() + suffix);
                CodeExpression two = new CodePrimitiveExpression(2.0);
                if (node != null)
                {
                    k = node.RenderWith(types, k);
                }
                CodeExpression halfK = new CodeBinaryOperatorExpression(types.MapExpression(k),
                    CodeBinaryOperatorType.Divide, two);
                CodeExpression delta = new CodeBinaryOperatorExpression(types.MapExpression(dt),
                    CodeBinaryOperatorType.Multiply, halfK);
                CodeExpression next = new CodeBinaryOperatorExpression(types.MapExpression(y),
                    CodeBinaryOperatorType.Add, delta);
                statements.Add(types.CreateAssignmentValue(value, next));
            }
            else if (step == 3)
            {
                CodeExpression k = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "K" + step.ToString() + suffix);
                if (node != null)
                {
                    k = node.RenderWith(types, k);
                }
                CodeExpression delta = new CodeBinaryOperatorExpression(types.MapExpression(dt),
                    CodeBinaryOperatorType.Multiply, types.MapExpression(k));
                CodeExpression next = new CodeBinaryOperatorExpression(types.MapExpression(y),
                    CodeBinaryOperatorType.Add, delta);
                statements.Add(types.CreateAssignmentValue(value, next));
            }
            else
            {
                // Any step outside 0 to 3 is rejected with ArgumentException.
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// For layered units, passes the six raw references to node.AssignAll in the order value,
        /// Y, K1 to K4; nothing is emitted without a layer.
        /// </summary>
        private static void AddRungeKutta4FinalAssignments(CodeStatementCollection statements, SimulationCodeTypes types, DataUnit unit, string suffix)
        {
            IExpressionNode node = unit.GetContext().GetLayer();
            if (node != null)
            {
                CodeThisReferenceExpression self = new CodeThisReferenceExpression();
                CodeExpression value = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + suffix);
                CodeExpression y = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "Y" + suffix);
                CodeExpression k1 = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "K1" + suffix);
                CodeExpression k2 = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "K2" + suffix);
                CodeExpression k3 = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "K3" + suffix);
                CodeExpression k4 = new CodeFieldReferenceExpression(self,
                        "var" + unit.GetId().ToString() + "K4" + suffix);
                statements.AddRange(node.AssignAll(types,
                    new CodeExpression[] { value, y, k1, k2, k3, k4 }));
            }
        }

        /// <summary>
        /// Returns the field types for all stages: one per-method type list repeated stageCount
        /// times, so its length matches GetFieldReferences for stageCount 1 or more. Every entry is
        /// the mapped double type, and ResolveType from the layer node is not applied here. For
        /// stageCount 1 or less, a single stage's list is returned.
        /// </summary>
        private static CodeTypeReference[] GetFieldTypes(SimulationCodeTypes types, CodeGenOptions options, int stageCount)
        {
            CodeTypeReference[] result = GetFieldTypes(types, options);
            if (stageCount > 1)
            {
                // Concatenates the per-stage lists in a List, then copies them into an exact-size
                // array for the caller.
                List<CodeTypeReference> list = new List<CodeTypeReference>();
                list.AddRange(result);
                for (int stage = stageCount - 1; stage > 0; stage--)
                {
                    list.AddRange(GetFieldTypes(types, options));
                }
                result = new CodeTypeReference[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    result[i] = list[i];
                }
            }
            return result;
        }
        /// <summary>
        /// Per-method type list; any other CodeGenOptions value throws InvalidOperationException.
        /// </summary>
        private static CodeTypeReference[] GetFieldTypes(SimulationCodeTypes types, CodeGenOptions options)
        {
            switch (options)
            {
                case CodeGenOptions.Euler:
                    return GetEulerFieldTypes(types);
                case CodeGenOptions.RungeKutta2:
                    return GetRungeKutta2FieldTypes(types);
                case CodeGenOptions.RungeKutta4:
                    return GetRungeKutta4FieldTypes(types);
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Two entries, matching the value and K1 fields of an Euler group.
        /// </summary>
        private static CodeTypeReference[] GetEulerFieldTypes(SimulationCodeTypes types)
        {
            return new CodeTypeReference[] {
                types.MapTypeArgument(new CodeTypeReference(typeof(Double))),
                types.MapTypeArgument(new CodeTypeReference(typeof(Double))) };
        }

        /// <summary>
        /// Four entries, matching value, Y, K1 and K2.
        /// </summary>
        private static CodeTypeReference[] GetRungeKutta2FieldTypes(SimulationCodeTypes types)
        {
            return new CodeTypeReference[] {
                types.MapTypeArgument(new CodeTypeReference(typeof(Double))),
                types.MapTypeArgument(new CodeTypeReference(typeof(Double))),
                types.MapTypeArgument(new CodeTypeReference(typeof(Double))),
                types.MapTypeArgument(new CodeTypeReference(typeof(Double))) };
        }

        /// <summary>
        /// Six entries, matching value, Y and K1 to K4.
        /// </summary>
        private static CodeTypeReference[] GetRungeKutta4FieldTypes(SimulationCodeTypes types)
        {
            return new CodeTypeReference[] {
                types.MapTypeArgument(new CodeTypeReference(typeof(Double))),
                types.MapTypeArgument(new CodeTypeReference(typeof(Double))),
                types.MapTypeArgument(new CodeTypeReference(typeof(Double))),
                types.MapTypeArgument(new CodeTypeReference(typeof(Double))),
                types.MapTypeArgument(new CodeTypeReference(typeof(Double))),
                types.MapTypeArgument(new CodeTypeReference(typeof(Double))) };
        }

        /// <summary>
        /// The first group uses stageCount's own suffix, then stageCount - 1 down to 1, which is
        /// the same order as the declaration loops. Example: Euler with id 7 and stageCount 3 gives
        /// var7N3, var7K1N3, var7N2, var7K1N2, var7, var7K1.
        /// </summary>
        private static CodeExpression[] GetFieldReferences(CodeGenOptions options, DataUnit unit, int stageCount)
        {
            CodeExpression[] result = GetFieldReferences(options, unit, StageSuffix(stageCount));
            if (stageCount > 1)
            {
                // Same list-then-array concatenation as GetFieldTypes, so the two arrays keep
                // equal length and order.
                List<CodeExpression> list = new List<CodeExpression>();
                list.AddRange(result);
                for (int stage = stageCount - 1; stage > 0; stage--)
                {
                    list.AddRange(GetFieldReferences(options, unit, StageSuffix(stage)));
                }
                result = new CodeExpression[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    result[i] = list[i];
                }
            }
            return result;
        }

        /// <summary>
        /// Dispatches to the per-method reference layout for one suffix; any other CodeGenOptions
        /// value throws InvalidOperationException.
        /// </summary>
        private static CodeExpression[] GetFieldReferences(CodeGenOptions options, DataUnit unit, string suffix)
        {
            switch (options)
            {
                case CodeGenOptions.Euler:
                    return GetEulerFieldReferences(unit, suffix);
                case CodeGenOptions.RungeKutta2:
                    return GetRungeKutta2FieldReferences(unit, suffix);
                case CodeGenOptions.RungeKutta4:
                    return GetRungeKutta4FieldReferences(unit, suffix);
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Value, then K1: the same order as the Euler type list and as the array
        /// AddEulerFinalAssignments gives to AssignAll.
        /// </summary>
        private static CodeExpression[] GetEulerFieldReferences(DataUnit unit, string suffix)
        {
            CodeExpression self = new CodeThisReferenceExpression();
            return new CodeExpression[] {
                new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + suffix),
                new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K1" + suffix) };
        }

        /// <summary>
        /// Value, Y, K1, K2: the same order used for RK2 declarations and final statements.
        /// </summary>
        private static CodeExpression[] GetRungeKutta2FieldReferences(DataUnit unit, string suffix)
        {
            CodeExpression self = new CodeThisReferenceExpression();
            return new CodeExpression[] {
                new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + suffix),
                new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "Y" + suffix),
                new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K1" + suffix),
                new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K2" + suffix) };
        }

        /// <summary>
        /// Value, Y, K1 to K4: the same order used for RK4 declarations and final statements.
        /// </summary>
        private static CodeExpression[] GetRungeKutta4FieldReferences(DataUnit unit, string suffix)
        {
            CodeExpression self = new CodeThisReferenceExpression();
            return new CodeExpression[] {
                new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + suffix),
                new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "Y" + suffix),
                new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K1" + suffix),
                new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K2" + suffix),
                new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K3" + suffix),
                new CodeFieldReferenceExpression(self,
                    "var" + unit.GetId().ToString() + "K4" + suffix) };
        }

        /// <summary>
        /// Stage 1 maps to an empty suffix, so single-stage names carry no stage tag; any other
        /// stage returns "N" plus its number, for example 2 gives "N2". The loops here only pass
        /// positive stages, but GetFieldReferences passes stageCount directly.
        /// </summary>
        public static String StageSuffix(int stage)
        {
            if (stage != 1)
            {
                return "N" + stage.ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Writes the K rate fields from a source unit's expression. Its target names carry no
        /// stage suffix, so they always address the stage-1 field group.
        /// </summary>
        public class StageUpdateWriter : CodeGenBase
        {
            /// <summary>
            /// Adds no members, whatever its arguments.
            /// </summary>
            public static void DeclareNoStageFields(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, DataUnit source)
            {
            }

            /// <summary>
            /// Emits K1 = source rate for the unit, wrapped in the layer node's DeclareAll block
            /// when a layer exists, or added directly otherwise.
            /// </summary>
            public static void AddStageAssignments(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, DataUnit source)
            {
                IExpressionNode node = unit.GetContext().GetLayer();
                if (node != null)
                {
                    StatementBlock block = node.DeclareAll(types);
                    StageUpdateWriter.AppendK1Assignment(block.StatementCollection(), types, options, unit, source);
                    statements.AddRange(block.Statements());
                }
                else
                {
                    StageUpdateWriter.AppendK1Assignment(statements, types, options, unit, source);
                }
            }

            /// <summary>
            /// Same wrapping as AddStageAssignments, but the target rate is chosen by step through
            /// AppendKStageAssignment.
            /// </summary>
            public static void AddIndexedStageAssignments(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, DataUnit unit, DataUnit source)
            {
                IExpressionNode node = unit.GetContext().GetLayer();
                if (node != null)
                {
                    StatementBlock block = node.DeclareAll(types);
                    StageUpdateWriter.AppendKStageAssignment(block.StatementCollection(), types, options, step, unit, source);
                    statements.AddRange(block.Statements());
                }
                else
                {
                    StageUpdateWriter.AppendKStageAssignment(statements, types, options, step, unit, source);
                }
            }

            /// <summary>
            /// Always throws NotSupportedException, whatever its arguments.
            /// </summary>
            public static void AddStageAssignmentsUnsupported(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, DataUnit source)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Emits nothing, whatever its arguments.
            /// </summary>
            public static void AddNoStageAssignments(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, DataUnit source)
            {
            }

            /// <summary>
            /// The rate is the source unit's value expression, cast to IRoundOperator and rendered
            /// with Render5. When the unit is layered, the expression is built against the node's
            /// parameters and the K1 target is node-rendered.
            /// </summary>
            public static void AppendK1Assignment(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, DataUnit source)
            {
                IExpressionNode node = unit.GetContext().GetLayer();
                CodeExpression k1 = new CodeFieldReferenceExpression(
                    new CodeThisReferenceExpression(),
                    "var" + unit.GetId().ToString() + "K1");
                CodeExpression rate;
                if (node != null)
                {
                    k1 = node.RenderWith(types, k1);
                    rate = ((IRoundOperator)source.GetValue().CreateIndexedExpression(types, node.Parameters()))
                        .Render5(types);
                }
                else
                {
                    rate = ((IRoundOperator)source.GetValue().CreateExpression(types))
                        .Render5(types);
                }
                statements.Add(types.CreateAssignmentValue(k1, rate));
            }

            /// <summary>
            /// The target index is step + 1, so step 0 writes K1 and step 3 writes K4; for example,
            /// step 2 with id 7 writes var7K3. This matches the RK4 builder: outer step n (1 to 3)
            /// reads Kn, and this method with the same step writes K(n+1).
            /// </summary>
            public static void AppendKStageAssignment(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, DataUnit unit, DataUnit source)
            {
                IExpressionNode node = unit.GetContext().GetLayer();
                CodeExpression k = new CodeFieldReferenceExpression(
                    new CodeThisReferenceExpression(),
                    "var" + unit.GetId().ToString() + "K" + (1 + step).ToString());
                CodeExpression rate;
                if (node != null)
                {
                    k = node.RenderWith(types, k);
                    rate = ((IRoundOperator)source.GetValue().CreateIndexedExpression(types, node.Parameters()))
                        .Render5(types);
                }
                else
                {
                    rate = ((IRoundOperator)source.GetValue().CreateExpression(types))
                        .Render5(types);
                }
                // Rate writes use CreateAssignmentValue, the same helper the step updates use.
                statements.Add(types.CreateAssignmentValue(k, rate));
            }
        }
    }
}
