/*
 * Generates CodeDOM for the CaptureCount operator on top of DelayStateCodeGen. Each Add method
 * builds a new CaptureCountHelper from the unit and expression and passes it to the matching
 * DelayStateCodeGen routine. The helper supplies an Int32 state type, a literal 0 start value and
 * the per-step update call. The value accessors read that state through the base
 * GenerateDelayValue, converted to double for numeric use or to boolean for invocation.
 */
using System.CodeDom;

using ModelGraph;
using CodeDomAdapters;
using Model;
using App.Generators;
using CacheMetricExpressions;

namespace App.CodeGeneration
{
	public class CaptureCountEmitter: DelayStateCodeGen
	{
		// operator .CaptureCount
		public new static CodeExpression GenerateDelayValue(SimulationCodeTypes context, DataUnit unit)
		{
			// Because this method hides the base one, an unqualified GenerateDelayValue call
			// inside this class would reach itself again. ToBaseExpression therefore qualifies the
			// call with DelayStateCodeGen to get the unconverted value.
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
			DelayStateCodeGen.AddDelayField(mainCollection, context, options, unit, new CaptureCountHelper(unit, expr));
		}

		public static void AddStatement(CodeStatementCollection statementCollection, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr)
		{
			DelayStateCodeGen.AddDelayStatement(statementCollection, context, options, unit, new CaptureCountHelper(unit, expr));
		}

		public static void AddStatement(CodeStatementCollection statementCollection, SimulationCodeTypes context, CodeGenOptions options, int index, DataUnit unit, Expression expr)
		{
			// Same as the overload above, but the statement goes in at the given index through
			// AddDelayStatementAt.
			DelayStateCodeGen.AddDelayStatementAt(statementCollection, context, options, index, unit, new CaptureCountHelper(unit, expr));
		}

		public static void AddStatementChecked(CodeStatementCollection collection, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr)
		{
			DelayStateCodeGen.AddDelayUnsupported(collection, context, options, unit, new CaptureCountHelper(unit, expr));
		}

		public static void AddInvokeStatement(CodeStatementCollection collection, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr)
		{
			DelayStateCodeGen.AddDelayUpdate(collection, context, options, unit, new CaptureCountHelper(unit, expr));
		}

		public class CaptureCountHelper: DelayStateCodeGen.DelayValueSource
		{
			/// <summary>
			/// Set once by the constructor and read again on every CreateUpdateValue call.
			/// </summary>
			private DataUnit unit;
			private Expression expr;

			public CaptureCountHelper(DataUnit unit, Expression expr)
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
				// The counter starts from a fixed zero and does not depend on expr.
				return new CodePrimitiveExpression(0);
			}

			public override CodeExpression CreateUpdateValue(SimulationCodeTypes context)
			{
				IExpressionNode node = unit.GetContext().GetLayer();
				// Layer parameters are only fetched when the unit's context has a layer; otherwise
				// the array stays null and the non-indexed branch below ignores it.
				CodeExpression[] parameters = node != null ? node.Parameters() : null;
				CodeTypeReferenceExpression module = context.FacilityModuleExpression();
				// In both branches expr must build an IDivideOperator, or the cast throws
				// InvalidCastException. The property Value is read on the rendered result.
				CodeExpression value = new CodePropertyReferenceExpression(node != null ? ((IDivideOperator)expr.CreateIndexedExpression(context, parameters)).Render(context) : ((IDivideOperator)expr.CreateExpression(context)).Render(context), "Value");
				// Refers to a parameter by name only, so the update expression compiles only
				// inside a generated method with a parameter called point.
				CodeExpression point = new CodeArgumentReferenceExpression("point");

				// Produces Module.CaptureCount(x.Value).Invoke.Invoke(point), where Module is the
				// facility module type.
				return new CodeMethodInvokeExpression(
					new CodePropertyReferenceExpression(
						new CodeMethodInvokeExpression(module, "CaptureCount", value), "Invoke"), "Invoke", point);
			}
		}
	}
}
