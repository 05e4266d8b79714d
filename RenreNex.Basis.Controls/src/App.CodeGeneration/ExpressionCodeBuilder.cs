/*
 * Builds CodeDom expressions and statements for delayed values by delegating to the
 * DelayStateCodeGen base helpers. The value getters differ only in how they wrap the base delay
 * value: as a double, an int, a bool, or with no conversion. The Append/Add methods wrap the given
 * unit, model expression and type in an InvokeAccessor and pass it to the matching base routine.
 * That routine then asks the accessor for the field type, the initial value and the per-update
 * value. The accessor turns the model expression into an IFloorOperator, using indexed creation
 * when the unit's context has a layer.
 */
using System.CodeDom;

using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;
using Model;

namespace App.CodeGeneration
{
    public class ExpressionCodeBuilder : DelayStateCodeGen
    {
        public static new CodeExpression GenerateDelayValue(SimulationCodeTypes context, DataUnit x)
        {
            return ConvertHelper.ToDouble(DelayStateCodeGen.GenerateDelayValue(context, x));
        }

        public static CodeExpression ToSecondaryExpression(SimulationCodeTypes context, DataUnit x)
        {
            return ConvertHelper.ToInt32(DelayStateCodeGen.GenerateDelayValue(context, x));
        }

        /// <summary>
        /// Same base delay value, converted with ConvertHelper.ToBoolean.
        /// </summary>
        public static CodeExpression ToTertiaryExpression(SimulationCodeTypes context, DataUnit x)
        {
            return ConvertHelper.ToBoolean(DelayStateCodeGen.GenerateDelayValue(context, x));
        }

        public static CodeExpression ToRawExpression(SimulationCodeTypes context, DataUnit x)
        {
            return DelayStateCodeGen.GenerateDelayValue(context, x);
        }

        public static CodeExpression ToDirectExpression(SimulationCodeTypes context, DataUnit x)
        {
            return DelayStateCodeGen.GenerateDelayValue(context, x);
        }

        public static CodeExpression ToPlainExpression(SimulationCodeTypes context, DataUnit x)
        {
            return DelayStateCodeGen.GenerateDelayValue(context, x);
        }

        public static CodeExpression ToIndexedExpression(SimulationCodeTypes context, DataUnit x)
        {
            return DelayStateCodeGen.GenerateDelayValue(context, x);
        }

        /// <summary>
        /// Each Add/Append method packs the unit, expression and type into a fresh InvokeAccessor.
        /// It then forwards everything else unchanged to the corresponding DelayStateCodeGen
        /// routine.
        /// </summary>
        public static void AddMemberAccessor(CodeTypeMemberCollection memberCol, SimulationCodeTypes context, CodeGenOptions options, DataUnit x, Expression expression, CodeTypeReference type)
        {
            DelayStateCodeGen.AddDelayField(memberCol, context, options, x, new InvokeAccessor(x, expression, type));
        }

        public static void AppendStatementAccessor(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, DataUnit x, Expression expression, CodeTypeReference type)
        {
            DelayStateCodeGen.AddDelayStatement(stmts, context, options, x, new InvokeAccessor(x, expression, type));
        }

        public static void AppendIndexedStatementAccessor(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, int index, DataUnit x, Expression expression, CodeTypeReference type)
        {
            DelayStateCodeGen.AddDelayStatementAt(stmts, context, options, index, x, new InvokeAccessor(x, expression, type));
        }

        public static void AppendAccessorStatement(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, DataUnit x, Expression expression, CodeTypeReference type)
        {
            DelayStateCodeGen.AddDelayUnsupported(stmts, context, options, x, new InvokeAccessor(x, expression, type));
        }

        public static void AppendWriteStatement(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, DataUnit x, Expression expression, CodeTypeReference type)
        {
            DelayStateCodeGen.AddDelayUpdate(stmts, context, options, x, new InvokeAccessor(x, expression, type));
        }

        /// <summary>
        /// Value source handed to the DelayStateCodeGen routines, which call back into it for the
        /// type, the initial value and the update value of the delayed member.
        /// </summary>
        public class InvokeAccessor : DelayValueSource
        {
            private DataUnit unit;
            private Expression expression;
            private CodeTypeReference type;

            public InvokeAccessor(DataUnit unit, Expression expression, CodeTypeReference type)
            {
                this.unit = unit;
                this.expression = expression;
                this.type = type;
            }

            public override CodeTypeReference CreateTypeReference(SimulationCodeTypes context)
            {
                return context.MapTypeArgument(type);
            }

            public override CodeExpression CreateInitialValue(SimulationCodeTypes context)
            {
                return GetOperator(context).RenderAlt(context);
            }

            /// <summary>
            /// Emits code of the form Module.Read(op.Value).Invoke.Invoke(point). The generated
            /// method that receives this expression must declare a parameter named "point", because
            /// it is referenced only by name.
            /// </summary>
            public override CodeExpression CreateUpdateValue(SimulationCodeTypes context)
            {
                CodeTypeReferenceExpression list_type = context.RefModuleExpression();
                CodeExpression value = new CodePropertyReferenceExpression(GetOperator(context).Render(context), "Value");
                CodeExpression point = new CodeArgumentReferenceExpression("point");
                return new CodeMethodInvokeExpression(new CodePropertyReferenceExpression(new CodeMethodInvokeExpression(list_type, "Read", value), "Invoke"), "Invoke", point);
            }

            /// <summary>
            /// Uses the unit's context layer to choose the creation path. With no layer,
            /// CreateExpression is used; otherwise CreateIndexedExpression with the layer's
            /// parameters. The result is cast to IFloorOperator, so any other node type throws
            /// InvalidCastException.
            /// </summary>
            private IFloorOperator GetOperator(SimulationCodeTypes context)
            {
                IExpressionNode comp = unit.GetContext().GetLayer();
                CodeExpression[] indexes = comp != null ? comp.Parameters() : null;
                if (comp == null)
                {
                    return (IFloorOperator)expression.CreateExpression(context);
                }
                else
                {
                    return (IFloorOperator)expression.CreateIndexedExpression(context, indexes);
                }
            }
        }
    }
}
