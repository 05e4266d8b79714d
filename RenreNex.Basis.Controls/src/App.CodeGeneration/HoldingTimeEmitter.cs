/*
 * Generates CodeDOM for the HoldingTime operator through DelayStateCodeGen. Each Add method builds
 * a new HoldingTimeHelper from the unit and expression and passes it to the base routine with the
 * matching role. The helper declares the state as DoubleSamplingStatsType and starts it from the
 * sampling stats module's EmptyDoubles. Each step it calls the facility module's HoldingTime with
 * the rendered expression's Value. The state is read back unconverted.
 */
using System.CodeDom;

using ModelGraph;
using CodeDomAdapters;
using App.Generators;
using CacheMetricExpressions;

namespace App.CodeGeneration
{
	public class HoldingTimeEmitter: DelayStateCodeGen
	{
		// operator .HoldingTime
		public new static CodeExpression GenerateDelayValue(SimulationCodeTypes context, DataUnit unit)
		{
			// Returns the base value as is. The explicit DelayStateCodeGen qualifier keeps this
			// hiding method from calling itself.
			return DelayStateCodeGen.GenerateDelayValue(context, unit);
		}

		public static void AddMember(CodeTypeMemberCollection collection, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr)
		{
			DelayStateCodeGen.AddDelayField(collection, context, options, unit, new HoldingTimeHelper(unit, expr));
		}

		public static void AddStatement(CodeStatementCollection ccol, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr)
		{
			DelayStateCodeGen.AddDelayStatement(ccol, context, options, unit, new HoldingTimeHelper(unit, expr));
		}

		public static void AddStatement(CodeStatementCollection ccol, SimulationCodeTypes context, CodeGenOptions options, int index, DataUnit unit, Expression expr)
		{
			// Index overload: the statement goes in at the given position through
			// AddDelayStatementAt.
			DelayStateCodeGen.AddDelayStatementAt(ccol, context, options, index, unit, new HoldingTimeHelper(unit, expr));
		}

		public static void AddStatementChecked(CodeStatementCollection ccol, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr)
		{
			DelayStateCodeGen.AddDelayUnsupported(ccol, context, options, unit, new HoldingTimeHelper(unit, expr));
		}

		public static void AddInvokeStatement(CodeStatementCollection collection, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr)
		{
			DelayStateCodeGen.AddDelayUpdate(collection, context, options, unit, new HoldingTimeHelper(unit, expr));
		}

		public class HoldingTimeHelper: DelayStateCodeGen.DelayValueSource
		{
			private DataUnit unit;
			/// <summary>
			/// Assigned once by the constructor and read on each CreateUpdateValue call.
			/// </summary>
			private Expression expr;

			public HoldingTimeHelper(DataUnit unit, Expression expr)
			{
				this.unit = unit;
				this.expr = expr;
			}

			public override CodeTypeReference CreateTypeReference(SimulationCodeTypes context)
			{
				return context.DoubleSamplingStatsType();
			}

			public override CodeExpression CreateInitialValue(SimulationCodeTypes context)
			{
				// Unlike the count emitters, the start value does not depend on expr. It is
				// EmptyDoubles on the sampling stats module.
				return new CodePropertyReferenceExpression(context.SamplingStatsModuleExpression(), "EmptyDoubles");
			}

			public override CodeExpression CreateUpdateValue(SimulationCodeTypes context)
			{
				IExpressionNode node = unit.GetContext().GetLayer();
				// Parameters are fetched only when the unit's context has a layer. The null array
				// is never used in the other branch.
				CodeExpression[] parameters = node != null ? node.Parameters() : null;
				CodeTypeReferenceExpression module = context.FacilityModuleExpression();
				// Either branch must yield an IDivideOperator, or the cast throws. Its Render
				// output is read through Value.
				CodeExpression value = new CodePropertyReferenceExpression(node != null ? ((IDivideOperator)expr.CreateIndexedExpression(context, parameters)).Render(context) : ((IDivideOperator)expr.CreateExpression(context)).Render(context), "Value");
				// The argument is bound by name, so the enclosing generated method needs a
				// parameter called point.
				CodeExpression point = new CodeArgumentReferenceExpression("point");

				// Builds Module.HoldingTime(x.Value).Invoke.Invoke(point).
				return new CodeMethodInvokeExpression(
					new CodePropertyReferenceExpression(
						new CodeMethodInvokeExpression(module, "HoldingTime", value), "Invoke"), "Invoke", point);
			}
		}
	}
}
