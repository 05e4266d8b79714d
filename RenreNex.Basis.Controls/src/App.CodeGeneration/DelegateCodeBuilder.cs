/*
 * Generates CodeDom code for a delay state that counts transactions. Every builder method forwards
 * to DelayStateCodeGen. Where a value source is needed, it passes a fresh TotalCountValueProvider
 * that wraps the DataUnit and its argument expression. The provider declares the state as Int32
 * starting at 0. Its update calls TotalCount on the transact counter module for the argument's
 * Value, evaluated at the generated point argument, and indexes the argument by the unit's layer
 * when the context has one.
 */
using System.CodeDom;
using ModelGraph;
using Model;
using App.Expressions;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;

namespace App.CodeGeneration
{
    public class DelegateCodeBuilder : DelayStateCodeGen
    {
        public static CodeExpression GenerateDelayValue(SimulationCodeTypes h, DataUnit c)
        {
            return ConvertHelper.ToDouble(BuildExpressionCore(h, c));
        }

        public static CodeExpression BuildExpressionCore(SimulationCodeTypes h, DataUnit c)
        {
            // The base-class qualifier is needed. An unqualified GenerateDelayValue here would
            // bind to DelegateCodeBuilder.GenerateDelayValue, which has the same parameters and
            // hides the base one. That method calls back into this one, so the two would recurse
            // without end.
            return DelayStateCodeGen.GenerateDelayValue(h, c);
        }

        public static CodeExpression BuildExpressionWrapped(SimulationCodeTypes h, DataUnit c)
        {
            return ConvertHelper.ToBoolean(BuildExpressionCore(h, c));
        }

        public static void AddMemberDelegate(
            CodeTypeMemberCollection t,
            SimulationCodeTypes h, CodeGenOptions s, DataUnit c,
            Expression arg)
        {
            DelayStateCodeGen.AddDelayField(t, h, s, c,
                new TotalCountValueProvider(c, arg));
        }

        public static void AddStatementDelegate(
            CodeStatementCollection t,
            SimulationCodeTypes h, CodeGenOptions s, DataUnit c,
            Expression arg)
        {
            DelayStateCodeGen.AddDelayStatement(t, h, s, c,
                new TotalCountValueProvider(c, arg));
        }

        public static void AddIndexedStatementDelegate(
            CodeStatementCollection t,
            SimulationCodeTypes h, CodeGenOptions s, int with_sc, DataUnit c,
            Expression arg)
        {
            DelayStateCodeGen.AddDelayStatementAt(t, h, s, with_sc, c,
                new TotalCountValueProvider(c, arg));
        }

        public static void AddStatementDelegateCore(
            CodeStatementCollection t,
            SimulationCodeTypes h, CodeGenOptions s, DataUnit c,
            Expression arg)
        {
            DelayStateCodeGen.AddDelayUnsupported(t, h, s, c,
                new TotalCountValueProvider(c, arg));
        }

        public static void AddStatementDelegateWrapped(
            CodeStatementCollection t,
            SimulationCodeTypes h, CodeGenOptions s, DataUnit c,
            Expression arg)
        {
            DelayStateCodeGen.AddDelayUpdate(t, h, s, c,
                new TotalCountValueProvider(c, arg));
        }

        /// <summary>
        /// Value source handed to DelayStateCodeGen. Every Add method above builds a new instance,
        /// which holds only the unit and argument it was given.
        /// </summary>
        public class TotalCountValueProvider : DelayStateCodeGen.DelayValueSource
        {
            DataUnit unit;
            Expression arg;
            
            public TotalCountValueProvider(DataUnit c, Expression _arg)
            {
                unit = c;
                arg = _arg;
            }
            
            public override CodeTypeReference CreateTypeReference(SimulationCodeTypes h)
            {
                return h.Int32Type();
            }
        
            public override System.CodeDom.CodeExpression CreateInitialValue(SimulationCodeTypes h)
            {
                return new CodePrimitiveExpression(0);
            }
            
            public override CodeExpression CreateUpdateValue(SimulationCodeTypes h)
            {
                // A non-null layer means the unit lives in an indexed context. Its Parameters
                // become the index expressions and the argument is rendered indexed. With no
                // layer, ind stays null and the plain CreateExpression path is taken.
                IExpressionNode n = unit.GetContext().GetLayer();

                CodeExpression[] ind = (n != null) ? n.Parameters() : null;

                CodeTypeReferenceExpression ty = h.TransactCounterModuleExpression();
            
                // Both branches cast to CodeExpressionRef, so an argument whose created expression
                // is another type throws InvalidCastException here.
                CodeExpression mx = (n != null)
                    ? ((CodeExpressionRef)arg.CreateIndexedExpression(h, ind)).Resolve(h)
                    : ((CodeExpressionRef)arg.CreateExpression(h)).Resolve(h);
                
                CodeExpression proc =
                    new CodePropertyReferenceExpression(
                        mx, "Value");
                
                // This refers to a parameter called point by name only, so the update expression
                // compiles only inside generated code that has such a parameter in scope.
                CodeExpression point = new CodeArgumentReferenceExpression("point");
                
                // Emits Module.TotalCount(arg.Value).Invoke.Invoke(point). The Invoke property of
                // the TotalCount result is read, and then its Invoke method is called with point.
                return new CodeMethodInvokeExpression(
                    new CodePropertyReferenceExpression(
                        new CodeMethodInvokeExpression(
                            ty, "TotalCount", proc),
                        "Invoke"),
                    "Invoke", point);
            }
        }
    }
}
