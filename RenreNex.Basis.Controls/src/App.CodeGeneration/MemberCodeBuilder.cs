/*
 * Generates CodeDom fields and statements for a model data unit's result member, choosing the
 * member type and value rendering from flags in the unit's type mask. Two predicates decide
 * whether anything is emitted: one covers any of eleven mask flags, the other five of them.
 * Declaration, result-ref creation, initial writes and node assignments all name the member "res"
 * plus the unit id. The same name must therefore appear in the field declaration and in every
 * later statement. When the unit's context has a layer, that layer wraps the type, the field
 * access and the result name, and supplies the enclosing statement block.
 */
using System;
using System.CodeDom;

using App.Expressions;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;

namespace App.CodeGeneration
{
    public class MemberCodeBuilder : CodeDomBuilder
    {
        /// <summary>
        /// Returns true when the mask has any of the flags Optional, Boxed, Looped, Named, Cached,
        /// Generic, Weak, Global, Lazy, Static or Async, and false only when all eleven are absent.
        /// It is the gate for field declaration, result-ref assignment and node assignment.
        /// </summary>
        private static bool IsReservedNameAnyRun(DataUnit x)
        {
            if (!TypeMask.IsOptional(x.GetStyle().GetMask()))
            {
                if (!TypeMask.IsBoxed(x.GetStyle().GetMask()))
                {
                    if (!TypeMask.IsLooped(x.GetStyle().GetMask()))
                    {
                        if (!TypeMask.IsNamed(x.GetStyle().GetMask()))
                        {
                            if (!TypeMask.IsCached(x.GetStyle().GetMask()))
                            {
                                if (!TypeMask.IsGeneric(x.GetStyle().GetMask()))
                                {
                                    if (!TypeMask.IsWeak(x.GetStyle().GetMask()))
                                    {
                                        if (!TypeMask.IsGlobal(x.GetStyle().GetMask()))
                                        {
                                            if (!TypeMask.IsLazy(x.GetStyle().GetMask()))
                                            {
                                                if (!TypeMask.IsStatic(x.GetStyle().GetMask()))
                                                {
                                                    return TypeMask.IsAsync(x.GetStyle().GetMask());
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when any of Optional, Weak, Global, Lazy or Static is set. This is a subset
        /// of the run-level check, so a unit flagged only as Boxed, say, gets a field but no
        /// initial write.
        /// </summary>
        private static bool IsReservedNameAnyTime(DataUnit x)
        {
            if (!TypeMask.IsOptional(x.GetStyle().GetMask()))
            {
                if (!TypeMask.IsWeak(x.GetStyle().GetMask()))
                {
                    if (!TypeMask.IsGlobal(x.GetStyle().GetMask()))
                    {
                        if (!TypeMask.IsLazy(x.GetStyle().GetMask()))
                        {
                            return TypeMask.IsStatic(x.GetStyle().GetMask());
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Tests the flags in a fixed order and uses the first match. A mask with both Optional and
        /// Boxed therefore takes the Optional path through GenerateValue. Each later branch casts
        /// the created node to a specific operator type and renders it; Weak uses Render3 and
        /// Global uses Render4. A mask with none of the eleven flags throws
        /// InvalidOperationException.
        /// </summary>
        private static CodeExpression GetValueExpression(SimulationCodeTypes context, DataUnit x, Expression expression)
        {
            if (TypeMask.IsOptional(x.GetStyle().GetMask()))
            {
                return CodeDomBuilder.GenerateValue(context, expression.CreateExpression(context));
            }
            if (TypeMask.IsBoxed(x.GetStyle().GetMask()))
            {
                return ((ICeilOperator)expression.CreateExpression(context)).Render(context);
            }
            if (TypeMask.IsLooped(x.GetStyle().GetMask()))
            {
                return ((IDivideOperator)expression.CreateExpression(context)).Render(context);
            }
            if (TypeMask.IsNamed(x.GetStyle().GetMask()))
            {
                return ((ValueWrapper)expression.CreateExpression(context)).Render(context);
            }
            if (TypeMask.IsCached(x.GetStyle().GetMask()))
            {
                return ((ILogOperator)expression.CreateExpression(context)).Render(context);
            }
            if (TypeMask.IsGeneric(x.GetStyle().GetMask()))
            {
                return ((CodeExpressionRef)expression.CreateExpression(context)).Render(context);
            }
            if (TypeMask.IsWeak(x.GetStyle().GetMask()))
            {
                return ((ISqrtOperator)expression.CreateExpression(context)).Render3(context);
            }
            if (TypeMask.IsGlobal(x.GetStyle().GetMask()))
            {
                return ((IMultiplyOperator)expression.CreateExpression(context)).Render4(context);
            }
            if (TypeMask.IsLazy(x.GetStyle().GetMask()))
            {
                return ((IRangeNode)expression.CreateExpression(context)).Render(context);
            }
            if (TypeMask.IsStatic(x.GetStyle().GetMask()))
            {
                return ((IAbsOperator)expression.CreateExpression(context)).Render(context);
            }
            if (TypeMask.IsAsync(x.GetStyle().GetMask()))
            {
                return ((IFloorOperator)expression.CreateExpression(context)).Render(context);
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Indexed twin of the overload above, with the same flag order and casts. Nodes are built
        /// with CreateIndexedExpression so the layer's index parameters reach the rendered value.
        /// </summary>
        private static CodeExpression GetValueExpression(SimulationCodeTypes context, DataUnit x, CodeExpression[] indexes, Expression expression)
        {
            if (TypeMask.IsOptional(x.GetStyle().GetMask()))
            {
                return CodeDomBuilder.GenerateValue(context, expression.CreateIndexedExpression(context, indexes));
            }
            if (TypeMask.IsBoxed(x.GetStyle().GetMask()))
            {
                return ((ICeilOperator)expression.CreateIndexedExpression(context, indexes)).Render(context);
            }
            if (TypeMask.IsLooped(x.GetStyle().GetMask()))
            {
                return ((IDivideOperator)expression.CreateIndexedExpression(context, indexes)).Render(context);
            }
            if (TypeMask.IsNamed(x.GetStyle().GetMask()))
            {
                return ((ValueWrapper)expression.CreateIndexedExpression(context, indexes)).Render(context);
            }
            if (TypeMask.IsCached(x.GetStyle().GetMask()))
            {
                return ((ILogOperator)expression.CreateIndexedExpression(context, indexes)).Render(context);
            }
            if (TypeMask.IsGeneric(x.GetStyle().GetMask()))
            {
                return ((CodeExpressionRef)expression.CreateIndexedExpression(context, indexes)).Render(context);
            }
            if (TypeMask.IsWeak(x.GetStyle().GetMask()))
            {
                return ((ISqrtOperator)expression.CreateIndexedExpression(context, indexes)).Render3(context);
            }
            if (TypeMask.IsGlobal(x.GetStyle().GetMask()))
            {
                return ((IMultiplyOperator)expression.CreateIndexedExpression(context, indexes)).Render4(context);
            }
            if (TypeMask.IsLazy(x.GetStyle().GetMask()))
            {
                return ((IRangeNode)expression.CreateIndexedExpression(context, indexes)).Render(context);
            }
            if (TypeMask.IsStatic(x.GetStyle().GetMask()))
            {
                return ((IAbsOperator)expression.CreateIndexedExpression(context, indexes)).Render(context);
            }
            if (TypeMask.IsAsync(x.GetStyle().GetMask()))
            {
                return ((IFloorOperator)expression.CreateIndexedExpression(context, indexes)).Render(context);
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Maps the first matching mask flag, in the same order as GetValueExpression, to the
        /// result-ref type the generated field will hold. Keeping the two orders aligned makes the
        /// declared field type match the rendered value.
        /// </summary>
        protected static CodeTypeReference GetMemberTypeReference(SimulationCodeTypes context, DataUnit x)
        {
            if (TypeMask.IsOptional(x.GetStyle().GetMask()))
            {
                return context.DoubleResultRefType();
            }
            if (TypeMask.IsBoxed(x.GetStyle().GetMask()))
            {
                return context.QueueResultRefType();
            }
            if (TypeMask.IsLooped(x.GetStyle().GetMask()))
            {
                return context.DictionaryFacilityResultRefType();
            }
            if (TypeMask.IsNamed(x.GetStyle().GetMask()))
            {
                return context.StorageResultRefType();
            }
            if (TypeMask.IsCached(x.GetStyle().GetMask()))
            {
                return context.DictionaryLinkChainResultRefType();
            }
            if (TypeMask.IsGeneric(x.GetStyle().GetMask()))
            {
                return context.TransactCounterResultRefType();
            }
            if (TypeMask.IsWeak(x.GetStyle().GetMask()))
            {
                return context.IntegerSamplingStatsResultRefType();
            }
            if (TypeMask.IsGlobal(x.GetStyle().GetMask()))
            {
                return context.DoubleSamplingStatsResultRefType();
            }
            if (TypeMask.IsLazy(x.GetStyle().GetMask()))
            {
                return context.IntegerTimingStatsResultRefType();
            }
            if (TypeMask.IsStatic(x.GetStyle().GetMask()))
            {
                return context.DoubleTimingStatsResultRefType();
            }
            // For Async, the element type comes from the mask's qualifier, which requires the mask
            // to be a ClrTypeDescriptor. Sized is checked first and maps to the int computation
            // type, then Optional, Weak, Global, Lazy and Static. Any other qualifier throws
            // InvalidOperationException.
            if (TypeMask.IsAsync(x.GetStyle().GetMask()))
            {
                TypeMask mask = ((ClrTypeDescriptor)x.GetStyle().GetMask()).GetQualifier();
                if (TypeMask.IsSized(mask))
                {
                    return context.ReferenceComputationIntRefType();
                }
                if (TypeMask.IsOptional(mask))
                {
                    return context.ReferenceComputationDoubleRefType();
                }
                if (TypeMask.IsWeak(mask))
                {
                    return context.ReferenceComputationSamplingIntStatsRefType();
                }
                if (TypeMask.IsGlobal(mask))
                {
                    return context.ReferenceComputationSamplingDoubleStatsRefType();
                }
                if (TypeMask.IsLazy(mask))
                {
                    return context.ReferenceComputationTimingIntStatsRefType();
                }
                if (TypeMask.IsStatic(mask))
                {
                    return context.ReferenceComputationTimingDoubleStatsRefType();
                }
                throw new InvalidOperationException();
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Declares the member field only for units passing the run-level check. With a layer, the
        /// base type is passed through ResolveType so the layer can turn it into its own container
        /// type. The field name comes from GetResourceName, so later statements must use the same
        /// "res" plus id form.
        /// </summary>
        public static void AddFieldDeclaration(CodeTypeMemberCollection memberCol, SimulationCodeTypes context, CodeGenOptions options, DataUnit x, string resultName)
        {
            if (IsReservedNameAnyRun(x))
            {
                IExpressionNode comp = x.GetContext().GetLayer();
                CodeTypeReference type = GetMemberTypeReference(context, x);
                if (comp != null)
                {
                    type = comp.ResolveType(type);
                }
                CodeMemberField fld = new CodeMemberField(type, GetResourceName(x));
                memberCol.Add(fld);
            }
        }

        /// <summary>
        /// Emits the result-ref creation for the field. Without a layer, the assignment goes
        /// straight into stmts. With a layer, the layer's Declare builds a block around the field
        /// reference and base type.
        /// </summary>
        public static void AddFieldAssignment(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, DataUnit x, Expression expression, string resultName)
        {
            if (IsReservedNameAnyRun(x))
            {
                IExpressionNode comp = x.GetContext().GetLayer();
                if (comp != null)
                {
                    // The assignment is added into the block's own collection before the block's
                    // statements are copied into stmts. Copying first would leave the assignment
                    // out of the output.
                    StatementBlock block = comp.Declare(context, GetResourceFieldReference(x), GetMemberTypeReference(context, x));
                    AddResultRefAssignment(block.StatementCollection(), context, options, x, expression, resultName);
                    stmts.AddRange(block.Statements());
                    return;
                }
                AddResultRefAssignment(stmts, context, options, x, expression, resultName);
            }
        }

        /// <summary>
        /// Emits the initial write only for index 0 and only when the time-level check passes; any
        /// other index produces no statements. With a layer, the write is placed inside the block
        /// returned by DeclareAll.
        /// </summary>
        public static void AddIndexedAssignment(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, int index, DataUnit x, Expression expression)
        {
            if (IsReservedNameAnyTime(x) && index == 0)
            {
                IExpressionNode comp = x.GetContext().GetLayer();
                if (comp != null)
                {
                    StatementBlock block = comp.DeclareAll(context);
                    AddInitialWrite(block.StatementCollection(), context, options, x, expression);
                    stmts.AddRange(block.Statements());
                    return;
                }
                AddInitialWrite(stmts, context, options, x, expression);
            }
        }

        /// <summary>
        /// Shorthand for the index-0 case. The predicate is tested here and again inside
        /// AddIndexedAssignment, so the result is the same as calling that method with 0.
        /// </summary>
        public static void AddAssignment(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, DataUnit x, Expression expression)
        {
            if (IsReservedNameAnyTime(x))
            {
                AddIndexedAssignment(stmts, context, options, 0, x, expression);
            }
        }

        /// <summary>
        /// Passes the run-level check on to AddNodeAssignments, which emits only when the unit has
        /// a layer; for a unit without one this adds nothing.
        /// </summary>
        public static void AddValueWrite(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, DataUnit x, Expression expression)
        {
            if (IsReservedNameAnyRun(x))
            {
                AddNodeAssignments(stmts, context, options, x, expression);
            }
        }

        /// <summary>
        /// Produces "target = run0.CreateResultRef(name, value)". For a unit with id 7 and no
        /// layer, the target is this.res7 and the name is the plain string literal. With a layer,
        /// both the target and the name are rendered with the layer's index parameters. The
        /// generated method must have a parameter named "run0".
        /// </summary>
        private static void AddResultRefAssignment(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, DataUnit x, Expression expression, string resultName)
        {
            IExpressionNode comp = x.GetContext().GetLayer();
            CodeExpression[] indexes = comp != null ? comp.Parameters() : null;
            CodeExpression exp = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), GetResourceName(x));
            if (comp != null)
            {
                exp = comp.RenderWithArgs(context, indexes, exp);
            }
            CodeExpression initExp = comp != null ? GetValueExpression(context, x, indexes, expression) : GetValueExpression(context, x, expression);
            CodeArgumentReferenceExpression runRef = new CodeArgumentReferenceExpression("run0");
            CodeExpression resultNameCode = new CodePrimitiveExpression(resultName);
            if (comp != null)
            {
                resultNameCode = comp.RenderList(indexes, resultNameCode);
            }
            CodeExpression rhs = new CodeMethodInvokeExpression(runRef, "CreateResultRef", resultNameCode, initExp);
            stmts.Add(new CodeAssignStatement(exp, rhs));
        }

        /// <summary>
        /// Produces the call target.WriteValue(value, point0), with the target and value built as
        /// in AddResultRefAssignment. The generated method must declare a parameter named "point0".
        /// </summary>
        private static void AddInitialWrite(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, DataUnit x, Expression expression)
        {
            IExpressionNode comp = x.GetContext().GetLayer();
            CodeExpression[] indexes = comp != null ? comp.Parameters() : null;
            CodeExpression exp = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), GetResourceName(x));
            if (comp != null)
            {
                exp = comp.RenderWithArgs(context, indexes, exp);
            }
            CodeExpression initExp = comp != null ? GetValueExpression(context, x, indexes, expression) : GetValueExpression(context, x, expression);
            CodeExpression pointRef = new CodeArgumentReferenceExpression("point0");
            CodeExpression rhs = new CodeMethodInvokeExpression(exp, "WriteValue", initExp, pointRef);
            stmts.Add(new CodeExpressionStatement(rhs));
        }

        /// <summary>
        /// Lets the layer generate the statements that assign to this.resN. Units without a layer
        /// emit nothing here.
        /// </summary>
        private static void AddNodeAssignments(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, DataUnit x, Expression expression)
        {
            IExpressionNode comp = x.GetContext().GetLayer();
            if (comp != null)
            {
                CodeExpression exp = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), GetResourceName(x));
                stmts.AddRange(comp.Assign(context, exp));
            }
        }

        /// <summary>
        /// Builds the member name from the unit id, so each distinct id gets its own field; id 7
        /// gives "res7".
        /// </summary>
        protected static string GetResourceName(DataUnit x)
        {
            return "res" + x.GetId().ToString();
        }

        /// <summary>
        /// Repeats the "res" plus id naming from GetResourceName, and the two must stay identical.
        /// The field is declared with one and referenced in layer blocks with the other.
        /// </summary>
        protected static CodeExpression GetResourceFieldReference(DataUnit x)
        {
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "res" + x.GetId().ToString());
        }
    }
}
