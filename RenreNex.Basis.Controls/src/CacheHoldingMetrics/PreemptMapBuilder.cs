/*
 * Builds a block that preempts a facility for each transact and then returns the transact to the
 * process workflow. Both methods emit a lambda "(transact, time, point) => proc.Combine(<preempt
 * call>, proc.Return(transact))". They pass it to a generic ArrCDelegateTimePoint method on the
 * block module, whose type arguments are the transact type written out as text. The transfer
 * variant adds a transfer id and a pass object name between the two operands and the facility
 * value.
 */
using System.CodeDom;

using CacheMetricExpressions;
using Core;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
    public class PreemptMapBuilder : CodeGenBase
    {
        public static CodeExpression CreatePreemptMapViaTransferExpression(
            SimulationCodeTypes types,
            IDivideOperator facilityExpr,
            IRoundOperator firstArg,
            IRoundOperator secondArg,
            ISubtractOperator transferIdExpr,
            string passObjectName)
        {
            CodeExpression blockModule = types.BlockModuleExpression();
            CodeExpression transactType = types.TransactTypeExpression();
            CodeTypeReferenceExpression facilityModule = types.FacilityExtraModuleExpression();
            // This name must match the lambda's first parameter, because the body is turned into
            // text and only binds through that name.
            CodeExpression argTransactRef = new CodeArgumentReferenceExpression("transact");
            // The facility operator is rendered and then its Value property is read, so the
            // preempt call receives the facility's value rather than its wrapper.
            CodeExpression facilityValue =
                new CodePropertyReferenceExpression(
                    facilityExpr.Render(types),
                    "Value");
            // Both operands use RenderAlt while the transfer id uses Render; the pass object name
            // becomes a string literal.
            CodeExpression expr1 =
                new CodeMethodInvokeExpression(
                    facilityModule,
                    "PreemptMapViaTransfer",
                    argTransactRef,
                    firstArg.RenderAlt(types),
                    secondArg.RenderAlt(types),
                    transferIdExpr.Render(types),
                    new CodePrimitiveExpression(passObjectName),
                    facilityValue);
            CodeExpression procRef =
                new CodeFieldReferenceExpression(
                    types.ProcWorkflowExpression(),
                    "proc");
            CodeExpression expr2 =
                new CodeMethodInvokeExpression(
                    procRef,
                    "Return",
                    argTransactRef);
            // The preempt call is passed to Combine first and the Return second.
            CodeExpression expr3 =
                new CodeMethodInvokeExpression(
                    procRef,
                    "Combine",
                    expr1,
                    expr2);
            // The generic method name is assembled as a string; if the transact type renders as
            // "Tx", it becomes "ArrCDelegateTimePoint<Tx, Tx>".
            string transactTypeName = CodeGenerator.GenerateExpression(transactType);
            string methodName = "ArrCDelegateTimePoint<" + transactTypeName + ", " + transactTypeName + ">";
            // The body is generated to source text and wrapped in a snippet because CodeDom has no
            // lambda node, so it only compiles if the target language matches CodeGenerator's
            // output.
            CodeExpression r1 = new CodeSnippetExpression(
                "(transact, time, point) => " + CodeGenerator.GenerateExpression(expr3));
            return new CodeMethodInvokeExpression(
                blockModule,
                methodName,
                r1);
        }

        /// <summary>
        /// Same construction as the transfer variant, but calls PreemptMap with just the two
        /// operands and the facility value.
        /// </summary>
        public static CodeExpression CreatePreemptMapExpression(
            SimulationCodeTypes types,
            IDivideOperator facilityExpr,
            IRoundOperator firstArg,
            IRoundOperator secondArg)
        {
            CodeExpression blockModule = types.BlockModuleExpression();
            CodeExpression transactType = types.TransactTypeExpression();
            CodeTypeReferenceExpression facilityModule = types.FacilityExtraModuleExpression();
            CodeExpression argTransactRef = new CodeArgumentReferenceExpression("transact");
            CodeExpression facilityValue =
                new CodePropertyReferenceExpression(
                    facilityExpr.Render(types),
                    "Value");
            CodeExpression expr1 =
                new CodeMethodInvokeExpression(
                    facilityModule,
                    "PreemptMap",
                    argTransactRef,
                    firstArg.RenderAlt(types),
                    secondArg.RenderAlt(types),
                    facilityValue);
            CodeExpression procRef =
                new CodeFieldReferenceExpression(
                    types.ProcWorkflowExpression(),
                    "proc");
            CodeExpression expr2 =
                new CodeMethodInvokeExpression(
                    procRef,
                    "Return",
                    argTransactRef);
            CodeExpression expr3 =
                new CodeMethodInvokeExpression(
                    procRef,
                    "Combine",
                    expr1,
                    expr2);
            // Same string-built generic name as above: the transact type is used for both type
            // arguments.
            string transactTypeName = CodeGenerator.GenerateExpression(transactType);
            string methodName = "ArrCDelegateTimePoint<" + transactTypeName + ", " + transactTypeName + ">";
            CodeExpression r1 = new CodeSnippetExpression(
                "(transact, time, point) => " + CodeGenerator.GenerateExpression(expr3));
            return new CodeMethodInvokeExpression(
                blockModule,
                methodName,
                r1);
        }
    }
}
