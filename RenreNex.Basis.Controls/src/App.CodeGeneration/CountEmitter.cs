/*
 * Generates CodeDOM for the Count operator through DelayStateCodeGen. Each Add method wraps the
 * unit and expression in a new CountHelper and passes it to the base routine of the same purpose.
 * The helper gives an Int32 state type, a start value rendered from the expression, and the
 * per-step update call. GenerateDelayValue and ToInvokeExpression both start from
 * ToBaseExpression, which reads the stored state, and convert it to double or to boolean.
 */
using System.CodeDom;

using ModelGraph;
using CodeDomAdapters;
using Model;
using App.Generators;
using CacheMetricExpressions;

namespace App.CodeGeneration
{
	public class CountEmitter: DelayStateCodeGen
	{
		// operator .Count
		public new static CodeExpression GenerateDelayValue(SimulationCodeTypes context, DataUnit unit)
		{
			// Hides the base method, so an unqualified call to GenerateDelayValue within this
			// class would reach this method again. That is why ToBaseExpression names
			// DelayStateCodeGen explicitly.
			return ConvertHelper.ToDouble(ToBaseExpression(context, unit));
		}

		public static CodeExpression ToBaseExpression(SimulationCodeTypes context, DataUnit unit)
		{
			return DelayStateCodeGen.GenerateDelayValue(context, unit);
		}

		public static CodeExpression ToInvokeExpression(SimulationCodeTypes context, DataUnit unit)
		{
			return ConvertHelper.ToBoolean(ToBaseExpression(context, unit));
		}

		public static void AddMember(CodeTypeMemberCollection mainCollection, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr)
		{
			DelayStateCodeGen.AddDelayField(mainCollection, context, options, unit, new CountHelper(unit, expr));
		}

		public static void AddStatement(CodeStatementCollection statementCollection, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr)
		{
			DelayStateCodeGen.AddDelayStatement(statementCollection, context, options, unit, new CountHelper(unit, expr));
		}

		public static void AddStatement(CodeStatementCollection statementCollection, SimulationCodeTypes context, CodeGenOptions options, int index, DataUnit unit, Expression expr)
		{
			// Inserts at the given index in the collection through AddDelayStatementAt, rather
			// than using the position chosen by AddDelayStatement.
			DelayStateCodeGen.AddDelayStatementAt(statementCollection, context, options, index, unit, new CountHelper(unit, expr));
		}

		public static void AddStatementChecked(CodeStatementCollection collection, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr)
		{
			DelayStateCodeGen.AddDelayUnsupported(collection, context, options, unit, new CountHelper(unit, expr));
		}

		public static void AddInvokeStatement(CodeStatementCollection collection, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr)
		{
			DelayStateCodeGen.AddDelayUpdate(collection, context, options, unit, new CountHelper(unit, expr));
		}

		public class CountHelper: DelayStateCodeGen.DelayValueSource
		{
			/// <summary>
			/// Both fields are fixed by the constructor. GetDivideOperator reads them each time an
			/// initial or update value is built.
			/// </summary>
			private DataUnit unit;
			private Expression expr;

			public CountHelper(DataUnit unit, Expression expr)
			{
				this.unit = unit;
				this.expr = expr;
			}

			public override CodeTypeReference CreateTypeReference(SimulationCodeTypes context)
			{
				return context.Int32Type();
			}

			public override CodeExpression CreateInitialValue(SimulationCodeTypes context)
			{
				// Unlike CaptureCount's literal 0, the start value comes from RenderAlt on the
				// same operator whose Render output drives the update.
				return GetDivideOperator(context).RenderAlt(context);
			}

			public override CodeExpression CreateUpdateValue(SimulationCodeTypes context)
			{
				CodeTypeReferenceExpression module = context.FacilityModuleExpression();
				// Reads the property Value on the rendered operator and passes it to the facility
				// module's Count method.
				CodeExpression value = new CodePropertyReferenceExpression(GetDivideOperator(context).Render(context), "Value");
				// Binds to a generated-method parameter named point by name alone, so the
				// enclosing method must declare one.
				CodeExpression point = new CodeArgumentReferenceExpression("point");

				// Yields Module.Count(x.Value).Invoke.Invoke(point).
				return new CodeMethodInvokeExpression(
					new CodePropertyReferenceExpression(
						new CodeMethodInvokeExpression(module, "Count", value), "Invoke"), "Invoke", point);
			}

			private IDivideOperator GetDivideOperator(SimulationCodeTypes context)
			{
				// The layer is queried again on every call, so the initial and update values each
				// build their own operator.
				IExpressionNode node = unit.GetContext().GetLayer();
				CodeExpression[] parameters = node != null ? node.Parameters() : null;

				// Without a layer the expression is built plainly. With one, it is indexed by the
				// layer's parameters. Either way the result must implement IDivideOperator, or the
				// cast throws.
				if (node == null)
				{
					return (IDivideOperator)expr.CreateExpression(context);
				}

				return (IDivideOperator)expr.CreateIndexedExpression(context, parameters);
			}
		}
	}
}
