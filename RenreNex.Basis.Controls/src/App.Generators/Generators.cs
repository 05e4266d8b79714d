/*
 * Builds CodeDOM fragments for generated simulation classes: block-factory calls, per-unit storage
 * fields with the statements that set and refresh them, and calls into statistics modules. Storage
 * is keyed by unit id, so a field declared by one method is reached by name from the reference,
 * assignment and update methods. These must all use the same "gen"/"var" prefixes. When a unit's
 * context has a layer, field types, references and assignments are routed through that layer;
 * otherwise plain this-fields are used. The abstract source classes supply the types and values
 * each unit contributes.
 */
using System.CodeDom;
using System.Collections.Generic;
using CacheMetricExpressions;
using Model;
using ModelGraph;
using App.CodeGeneration;

namespace App.Generators {
    using global::Core;
    
    public class ArrayTimePointGenerator : CodeGenBase {

        /// <summary>
        /// Produces Factory.ArrCDelegateTimePoint&lt;E, E&gt;(lambda), where E is the transact
        /// type. The lambda combines a Gather of the transact's id and the negated operand with a
        /// proc.Return of the same transact.
        /// </summary>
        public static CodeExpression BuildArrayTimePoint(SimulationCodeTypes types, IRoundOperator operand) {
            var Factory = types.BlockModuleExpression();
            var Element = types.TransactTypeExpression();
            var GatherType = types.TransactModuleExpression();
            var Transact = new CodeArgumentReferenceExpression("transact");
            var TransactId = new CodePropertyReferenceExpression(Transact, "TransactId");
            var Value = operand.RenderNegated(types);
            var Gather = new CodeMethodInvokeExpression(GatherType, "Gather", TransactId, Value);
            var Proc = new CodeFieldReferenceExpression(types.ProcWorkflowExpression(), "proc");
            var Return = new CodeMethodInvokeExpression(Proc, "Return", Transact);
            var Combine = new CodeMethodInvokeExpression(Proc, "Combine", Gather, Return);
            // The generic type arguments are written into the method-name string, so the transact
            // type expression is first turned into source text.
            var eType = global::Core.CodeGenerator.GenerateExpression(Element);
            var mType = "ArrCDelegateTimePoint<" + eType + ", " + eType + ">";
            // The lambda body is spliced in as source text. Its first parameter must stay named
            // transact because Transact above is an argument reference by that name; time and
            // point are not used in the body.
            var delegateExpr = new CodeSnippetExpression("(transact, time, point) => " + global::Core.CodeGenerator.GenerateExpression(Combine));
            return new CodeMethodInvokeExpression
                (Factory, mType, delegateExpr);
        }
    }
    
    /// <summary>
    /// Manages one field per unit, named "gen" plus the unit id, for example gen12 for id 12.
    /// Declaration, references, assignments and updates each rebuild that name on their own, so
    /// they stay in step only while the prefix matches.
    /// </summary>
    public class IndexedFieldGenerator : CodeGenBase {
        /// <summary>
        /// The three Get*ValueExpression methods share one pattern: each style leaves the built
        /// value raw in one slot and converts it in the other two. Option2 is raw in primary,
        /// Option3 in secondary and Option4 in tertiary. Primary converts to double, secondary to
        /// Int32 and tertiary to Boolean. Any other style throws InvalidOperationException.
        /// </summary>
        public static CodeExpression GetPrimaryValueExpression(SimulationCodeTypes types, DataUnit unit, IndexedFieldSource source) {
            // Option4 is tested first, so a style that answers true to several options takes the
            // Option4 branch.
            if (unit.GetStyle().IsOption4()) {
                return ConvertHelper.ToDouble(source.BuildValue(types));
            } else if (unit.GetStyle().IsOption3()) {
                return ConvertHelper.ToDouble(source.BuildValue(types));
            } else if (unit.GetStyle().IsOption2()) {
                return source.BuildValue(types);
            } else {
                throw new System.InvalidOperationException();
            }
        }

        public static CodeExpression GetSecondaryValueExpression(SimulationCodeTypes types, DataUnit unit, IndexedFieldSource source) {
            if (unit.GetStyle().IsOption4()) {
                return ConvertHelper.ToInt32(source.BuildValue(types));
            } else if (unit.GetStyle().IsOption3()) {
                return source.BuildValue(types);
            } else if (unit.GetStyle().IsOption2()) {
                return ConvertHelper.ToInt32(source.BuildValue(types));
            } else {
                throw new System.InvalidOperationException();
            }
        }

        public static CodeExpression GetTertiaryValueExpression(SimulationCodeTypes types, DataUnit unit, IndexedFieldSource source) {
            if (unit.GetStyle().IsOption4()) {
                return source.BuildValue(types);
            } else if (unit.GetStyle().IsOption3()) {
                return ConvertHelper.ToBoolean(source.BuildValue(types));
            } else if (unit.GetStyle().IsOption2()) {
                return ConvertHelper.ToBoolean(source.BuildValue(types));
            } else {
                throw new System.InvalidOperationException();
            }
        }

        /// <summary>
        /// Meant only for units without a layer; Trace.Assert reports a failure if a layer is
        /// present.
        /// </summary>
        public static CodeExpression GetIndexlessFieldReference(SimulationCodeTypes types, DataUnit unit) {
            System.Diagnostics.Trace.Assert(unit.GetContext().GetLayer() == null, "index == null");
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "gen" + unit.GetId().ToString());
        }
        
        /// <summary>
        /// The opposite case: the layer must exist, and it wraps the this.genN field with the
        /// caller's index expressions through RenderWithArgs.
        /// </summary>
        public static CodeExpression GetIndexedFieldReference(SimulationCodeTypes types, CodeExpression[] indexes, DataUnit unit) {
            var index = unit.GetContext().GetLayer();
            System.Diagnostics.Trace.Assert(index != null, "index != null");
            CodeExpression expr = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "gen" + unit.GetId().ToString());
            return index.RenderWithArgs(types, indexes, expr);
        }
        
        /// <summary>
        /// The declared type comes from the source and, for a layered unit, is passed through the
        /// layer's ResolveType. No initializer is set on the field.
        /// </summary>
        public static void AddGeneratedField(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, IndexedFieldSource source) {
            var index = unit.GetContext().GetLayer();
            var dTypeRef = source.GetDeclaredType();
            if (index != null) dTypeRef = index.ResolveType(dTypeRef);
            var dField = new CodeMemberField { Name = "gen" + unit.GetId().ToString(), Type = dTypeRef };
            members.Add(dField);
        }
        
        public static void AddFieldAssignment(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, IndexedFieldSource source) {
            var index = unit.GetContext().GetLayer();
            if (index != null) {
                // For a layered unit, the layer's DeclareArgs builds a block over the field and
                // its unresolved declared type. The initial assignment is written into that
                // block's statement collection first, and only then are the block's statements
                // copied into statements.
                var block = index.DeclareArgs(types, GetFieldExpressions(unit), GetFieldTypes(source));
                AddInitialAssignment(block.StatementCollection(), types, options, unit, source);
                statements.AddRange(block.Statements());
            } else {
                AddInitialAssignment(statements, types, options, unit, source);
            }
        }
        
        public static void AddFieldAssignmentAtZero(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int phase, DataUnit unit, IndexedFieldSource source) {
            // Only phase 0 produces anything; for any other phase, statements is left unchanged.
            if (phase == 0) {
                var index = unit.GetContext().GetLayer();
                if (index != null) {
                    var block = index.DeclareAll(types);
                    AddStepAssignment(block.StatementCollection(), types, options, phase, unit, source);
                    statements.AddRange(block.Statements());
                } else {
                    AddStepAssignment(statements, types, options, phase, unit, source);
                }
            }
        }
                
        /// <summary>
        /// Throws NotSupportedException on every call; nothing is added.
        /// </summary>
        public static void AddUnsupportedStatement(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit) {
            throw new System.NotSupportedException();
        }
        
        public static void AddFieldUpdate(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit) {
            AddIndexedUpdate(statements, types, options, unit);
        }
        
        /// <summary>
        /// GetFieldExpressions and GetFieldTypes return parallel one-element arrays, where the
        /// expression at position 0 pairs with the type at position 0. The type is the source's
        /// declared type as is, not the ResolveType form used for the field declaration.
        /// </summary>
        private static CodeExpression[] GetFieldExpressions(DataUnit unit) {
            CodeExpression dExpr = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "gen" + unit.GetId().ToString());
            return new CodeExpression[] { dExpr };
        }
        
        private static CodeTypeReference[] GetFieldTypes(IndexedFieldSource source) {
            return new CodeTypeReference[] { source.GetDeclaredType() };
        }
        
        private static void AddInitialAssignment(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, IndexedFieldSource source) {
            var index = unit.GetContext().GetLayer();
            var dIndexes = index != null ? index.Parameters() : null;
            CodeExpression dExpr = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "gen" + unit.GetId().ToString());
            if (index != null) dExpr = index.RenderWithArgs(types, dIndexes, dExpr);
            // The source's own initial value is used when the unit is its own init unit or does
            // not own its init; otherwise the init unit's value supplies it.
            if (unit.IsInitUnit() || !unit.IsInitOwned()) {
                statements.Add(new CodeAssignStatement(dExpr, source.GetInitialValue()));
            } else {
                // The init unit's expression is built with the same layer parameters as the target
                // when layered, then cast to DistributionBindingBase; any other binding type
                // throws InvalidCastException here.
                var initExpr = index != null ? ((DistributionBindingBase) unit.GetInitUnit().GetValue().CreateIndexedExpression(types, dIndexes)).CreateGenValue(types) : ((DistributionBindingBase) unit.GetInitUnit().GetValue().CreateExpression(types)).CreateGenValue(types);
                statements.Add(new CodeAssignStatement(dExpr, initExpr));
            }
        }
        
        private static void AddStepAssignment(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int phase, DataUnit unit, IndexedFieldSource source) {
        }
        
        /// <summary>
        /// Units without a layer get no update statements; for layered units the layer's AssignAll
        /// emits them over the genN field.
        /// </summary>
        private static void AddIndexedUpdate(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit) {
            var index = unit.GetContext().GetLayer();
            if (index != null) {
                CodeExpression dExpr = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "gen" + unit.GetId().ToString());
                statements.AddRange(index.AssignAll(types, new CodeExpression[] { dExpr }));
            }
        }
        
        /// <summary>
        /// Per-unit contract: GetDeclaredType types the field, GetInitialValue seeds it, and
        /// BuildValue feeds the style-dependent conversions above.
        /// </summary>
        public abstract class IndexedFieldSource {

            public abstract CodeTypeReference GetDeclaredType();

            public abstract CodeExpression GetInitialValue();

            public abstract CodeExpression BuildValue(SimulationCodeTypes types);
        }
    }
    /// <summary>
    /// Like IndexedFieldGenerator but with two fields per unit, for example gen7 and var7 for id 7.
    /// The gen field has the source's declared type, and the var field has a double mapped through
    /// MapTypeArgument. References to var pass through MapExpression; references to gen do not.
    /// </summary>
    public class VariableFieldGenerator : CodeGenBase {
        public static CodeExpression GetVarReference(SimulationCodeTypes types, DataUnit unit) {
            System.Diagnostics.Trace.Assert(unit.GetContext().GetLayer() == null, "index == null");
            CodeExpression expr = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + unit.GetId().ToString());
            return types.MapExpression(expr);
        }

        public static CodeExpression GetIndexedVarReference(SimulationCodeTypes types, CodeExpression[] indexes, DataUnit unit) {
            var index = unit.GetContext().GetLayer();
            System.Diagnostics.Trace.Assert(index != null, "index != null");
            CodeExpression expr = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + unit.GetId().ToString());
            return types.MapExpression(index.RenderWithArgs(types, indexes, expr));
        }

        /// <summary>
        /// The Wrapped variants convert the var reference to Int32 and the Scaled variants convert
        /// it to Boolean. The MapExpression mapping is applied before the conversion.
        /// </summary>
        public static CodeExpression GetWrappedVarReference(SimulationCodeTypes types, DataUnit unit) {
            return ConvertHelper.ToInt32(GetVarReference(types, unit));
        }

        public static CodeExpression GetWrappedIndexedVarReference(SimulationCodeTypes types, CodeExpression[] indexes, DataUnit unit) {
            return ConvertHelper.ToInt32(GetIndexedVarReference(types, indexes, unit));
        }

        public static CodeExpression GetScaledVarReference(SimulationCodeTypes types, DataUnit unit) {
            return ConvertHelper.ToBoolean(GetVarReference(types, unit));
        }

        public static CodeExpression GetScaledIndexedVarReference(SimulationCodeTypes types, CodeExpression[] indexes, DataUnit unit) {
            return ConvertHelper.ToBoolean(GetIndexedVarReference(types, indexes, unit));
        }

        public static CodeExpression GetGenReference(SimulationCodeTypes types, DataUnit unit) {
            System.Diagnostics.Trace.Assert(unit.GetContext().GetLayer() == null, "index == null");
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "gen" + unit.GetId().ToString());
        }
        
        public static CodeExpression GetIndexedGenReference(SimulationCodeTypes types, CodeExpression[] indexes, DataUnit unit) {
            var index = unit.GetContext().GetLayer();
            System.Diagnostics.Trace.Assert(index != null, "index != null");
            CodeExpression expr = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "gen" + unit.GetId().ToString());
            return index.RenderWithArgs(types, indexes, expr);
        }

        /// <summary>
        /// Both types are resolved through the layer when one is present. The gen field is added
        /// before var, so members gains two entries per call.
        /// </summary>
        public static void AddVarAndGenFields(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, VariableFieldSource source) {
            var index = unit.GetContext().GetLayer();
            var dTypeRef = source.GetVarDeclaredType();
            var vTypeRef = types.MapTypeArgument(new CodeTypeReference(typeof(double)));
            if (index != null) {
                dTypeRef = index.ResolveType(dTypeRef);
                vTypeRef = index.ResolveType(vTypeRef);
            }
            var dField = new CodeMemberField { Name = "gen" + unit.GetId().ToString(), Type = dTypeRef };
            var vField = new CodeMemberField { Name = "var" + unit.GetId().ToString(), Type = vTypeRef };
            members.Add(dField);
            members.Add(vField);
        }

        public static void AddVarAndGenAssignments(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, VariableFieldSource source) {
            var index = unit.GetContext().GetLayer();
            if (index != null) {
                // The expression and type arrays must line up by position. Both put var first and
                // gen second, for example { this.var7, this.gen7 } with { mapped double, declared
                // type }, even though the fields are declared gen first.
                var block = index.DeclareArgs(types, GetVarAndGenExpressions(unit), GetVarAndGenTypes(types, source));
                AddInitialAssignments(block.StatementCollection(), types, options, unit, source);
                statements.AddRange(block.Statements());
            } else {
                AddInitialAssignments(statements, types, options, unit, source);
            }
        }

        public static void AddVarAndGenAssignmentsAtZero(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int phase, DataUnit unit, VariableFieldSource source) {
            if (phase == 0) {
                var index = unit.GetContext().GetLayer();
                if (index != null) {
                    var block = index.DeclareAll(types);
                    AddStepAssignment(block.StatementCollection(), types, options, phase, unit, source);
                    statements.AddRange(block.Statements());
                } else {
                    AddStepAssignment(statements, types, options, phase, unit, source);
                }
            }
        }
                
        public static void AddUnsupportedVarStatement(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit) {
            throw new System.NotSupportedException();
        }
        
        public static void AddVarUpdate(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit) {
            AddIndexedUpdates(statements, types, options, unit);
        }

        private static CodeExpression[] GetVarAndGenExpressions(DataUnit unit) {
            var self = new CodeThisReferenceExpression();
            CodeExpression vExpr = new CodeFieldReferenceExpression(self, "var" + unit.GetId().ToString());
            CodeExpression dExpr = new CodeFieldReferenceExpression(self, "gen" + unit.GetId().ToString());
            return new CodeExpression[] { vExpr, dExpr };
        }
        
        private static CodeTypeReference[] GetVarAndGenTypes(SimulationCodeTypes types, VariableFieldSource source) {
            return new CodeTypeReference[] { types.MapTypeArgument(new CodeTypeReference(typeof(double))), source.GetVarDeclaredType() };
        }
        
        private static void AddInitialAssignments(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, VariableFieldSource source) {
            var index = unit.GetContext().GetLayer();
            var dIndexes = index != null ? index.Parameters() : null;
            CodeExpression dExpr = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "gen" + unit.GetId().ToString());
            CodeExpression vExpr = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + unit.GetId().ToString());
            if (index != null) {
                dExpr = index.RenderWithArgs(types, dIndexes, dExpr);
                vExpr = index.RenderWithArgs(types, dIndexes, vExpr);
            }
            // Same choice as the single-field version. The gen field takes the source's initial
            // value, and the var field takes BuildVarValue through CreateAssignment rather than a
            // plain CodeAssignStatement.
            if (unit.IsInitUnit() || !unit.IsInitOwned()) {
                statements.Add(new CodeAssignStatement(dExpr, source.GetVarInitialValue()));
                statements.Add(types.CreateAssignment(vExpr, source.BuildVarValue(types)));
            } else {
                // The init unit's expression is built and cast twice, once for CreateGenValue and
                // once for CreateVarValue, each with the layer parameters when layered. A binding
                // that is not a DistributionBindingBase throws InvalidCastException.
                var initExpr = index != null ? ((DistributionBindingBase) unit.GetInitUnit().GetValue().CreateIndexedExpression(types, dIndexes)).CreateGenValue(types) : ((DistributionBindingBase) unit.GetInitUnit().GetValue().CreateExpression(types)).CreateGenValue(types);
                var initVarExpr = index != null ? ((DistributionBindingBase) unit.GetInitUnit().GetValue().CreateIndexedExpression(types, dIndexes)).CreateVarValue(types) : ((DistributionBindingBase) unit.GetInitUnit().GetValue().CreateExpression(types)).CreateVarValue(types);
                statements.Add(new CodeAssignStatement(dExpr, initExpr));
                statements.Add(types.CreateAssignment(vExpr, initVarExpr));
            }
        }
        
        /// <summary>
        /// Writes only the var field, indexing it with RenderWith rather than RenderWithArgs and
        /// assigning through CreateAssignmentValue; the gen field is not touched at phase 0.
        /// </summary>
        private static void AddStepAssignment(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int phase, DataUnit unit, VariableFieldSource source) {
            var index = unit.GetContext().GetLayer();
            CodeExpression vExpr = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + unit.GetId().ToString());
            if (index != null) vExpr = index.RenderWith(types, vExpr);            
            statements.Add(types.CreateAssignmentValue(vExpr, source.BuildVarValue(types)));
        }
        
        private static void AddIndexedUpdates(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit) {
            var index = unit.GetContext().GetLayer();
            if (index != null) {
                var self = new CodeThisReferenceExpression();
                CodeExpression vExpr = new CodeFieldReferenceExpression(self, "var" + unit.GetId().ToString());
                CodeExpression dExpr = new CodeFieldReferenceExpression(self, "gen" + unit.GetId().ToString());
                // Passes var before gen, the same order as GetVarAndGenExpressions.
                statements.AddRange(index.AssignAll(types, new CodeExpression[] { vExpr, dExpr }));
            }
        }
        
        /// <summary>
        /// Contract: GetVarDeclaredType types the gen field, GetVarInitialValue seeds it, and
        /// BuildVarValue supplies the var field's value.
        /// </summary>
        public abstract class VariableFieldSource {

            public abstract CodeTypeReference GetVarDeclaredType();

            public abstract CodeExpression GetVarInitialValue();

            public abstract CodeExpression BuildVarValue(SimulationCodeTypes types);
        }
    }
    public class IdentityGenerator : CodeGenBase {
        /// <summary>
        /// Produces Factory.Identity&lt;E&gt;() with no arguments, where E is the transact type
        /// written as text into the method name.
        /// </summary>
        public static CodeExpression CreateIdentityCall(SimulationCodeTypes types) {
            var Factory = types.BlockModuleExpression();
            var Element = types.TransactTypeExpression();
            var eType = global::Core.CodeGenerator.GenerateExpression(Element);
            var mType = "Identity<" + eType + ">";
            return new CodeMethodInvokeExpression
                (Factory, mType);
        }
    }
    public class ElementAddGenerator : CodeGenBase {

        public static CodeExpression CreateAddIntCall(SimulationCodeTypes types, ISqrtOperator first, IRoundOperator second) {
            return CreateAddIntInvoke(types, first.Render3(types), second.RenderNegated(types));
        }

        /// <summary>
        /// Arguments are emitted in reverse: for first a and second b, the call is
        /// SamplingStatsModule.Add&lt;int&gt;(b, a). Through CreateAddIntCall, a is rendered with
        /// Render3 and b with RenderNegated.
        /// </summary>
        public static CodeExpression CreateAddIntInvoke(SimulationCodeTypes types, CodeExpression first, CodeExpression second) {
            return new CodeMethodInvokeExpression
                (types.SamplingStatsModuleExpression(), "Add<int>", second, first);
        }
    }
    public class SumAddGenerator : CodeGenBase {

        public static CodeExpression CreateAddThreeCall(SimulationCodeTypes types, IRangeNode first, IRoundOperator second, IRoundOperator third) {
            return CreateAddThreeInvoke(types, first.RenderRange(types), second.RenderNegated(types), third.Render5(types));
        }

        /// <summary>
        /// Arguments are emitted fully reversed: first a, second b and third c become
        /// TimingStatsModule.Add&lt;int&gt;(c, b, a). Through CreateAddThreeCall, a is rendered by
        /// RenderRange, b by RenderNegated and c by Render5.
        /// </summary>
        public static CodeExpression CreateAddThreeInvoke(SimulationCodeTypes types, CodeExpression first, CodeExpression second, CodeExpression third) {
            return new CodeMethodInvokeExpression
                (types.TimingStatsModuleExpression(), "Add<int>", third, second, first);
        }
    }
}
