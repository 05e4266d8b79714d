/*
 * Generates the CodeDOM call that builds a transact block which increments a counter and then
 * passes the transact on. The counter's Value is read from the model reference and handed to
 * IncCount. The result is wrapped by the Proc type's From and followed by proc.Return(transact)
 * through proc.Combine. That chain is rendered to C# text and embedded as the body of a lambda
 * given to the block module.
 */
using System.CodeDom;

using Core;
using ModelGraph;
using Model;
using App.Expressions;
using CacheMetricExpressions;

namespace App.Generators;

public class CounterCodeBuilder : CodeGenBase {

    public static CodeExpression Build(SimulationCodeTypes ctx, CodeExpressionRef m) {
        CodeExpression transact = ctx.BlockModuleExpression();
        CodeExpression x = ctx.TransactTypeExpression();
        CodeTypeReferenceExpression counterModule = ctx.TransactCounterModuleExpression();
        
        // Only the name is emitted, so it binds to the transact parameter of the lambda snippet
        // built below; renaming either side breaks the generated code.
        CodeExpression transact2 =
            new CodeArgumentReferenceExpression("transact");
        CodeExpression m_counterValue =
            new CodePropertyReferenceExpression(m.ToExpression(ctx), "Value");
        CodeExpression m_counterIncremented =
            new CodeMethodInvokeExpression(
                counterModule,
                "IncCount",
                m_counterValue);
                
        CodeExpression expr1 =
            m_counterIncremented;
        CodeExpression expr2 =
            new CodeFieldReferenceExpression(ctx.ProcWorkflowExpression(), "proc");
        CodeExpression expr3 =
            new CodeMethodInvokeExpression(ctx.ProcTypeExpression(), "From", expr1);
        CodeExpression expr4 =
            new CodeMethodInvokeExpression(expr2, "Return", transact2);
        CodeExpression expr5 =
            new CodeMethodInvokeExpression(expr2, "Combine", expr3, expr4);
        
        // The transact type is rendered as text and spliced into the method name twice, e.g. a
        // type rendering as T gives ArrCDelegateTimePoint<T, T>.
        string returnType = global::Core.CodeGenerator.GenerateExpression(x);
        string funcType = "ArrCDelegateTimePoint<" + returnType + ", " + returnType + ">";
        
        CodeExpression item1 = new CodeSnippetExpression("(transact, time, point) => " + global::Core.CodeGenerator.GenerateExpression(expr5));
       
        return new CodeMethodInvokeExpression(
            transact,
            funcType,
            item1);
    }
}
