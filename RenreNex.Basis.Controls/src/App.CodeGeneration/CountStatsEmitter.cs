/*
 * Generates CodeDOM for a CountStats operator that takes both a counted expression and a scale
 * expression. Each Add method passes a new CountStatsHelper to the matching DelayStateCodeGen
 * routine. The helper declares an IntTimingStatsType state. Its start value is built by
 * SumAddGenerator from the module's empty Int32 statistics, the counted expression's alternate
 * rendering and the scale's Render5 output. Each step it calls the facility module's CountStats.
 * The state is read back unconverted.
 */
using System.CodeDom;

using ModelGraph;
using CodeDomAdapters;
using App.Generators;
using CacheMetricExpressions;

namespace App.CodeGeneration
{
	public class CountStatsEmitter: DelayStateCodeGen
	{
		public new static CodeExpression GenerateDelayValue(SimulationCodeTypes context, DataUnit unit)
		{
			// Hides the base method but returns its result unchanged, with no double or boolean
			// conversion.
			return DelayStateCodeGen.GenerateDelayValue(context, unit);
		}

		public static void AddMember(CodeTypeMemberCollection collection, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr, Expression scale)
		{
			DelayStateCodeGen.AddDelayField(collection, context, options, unit, new CountStatsHelper(unit, expr, scale));
		}

		public static void AddStatement(CodeStatementCollection ccol, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr, Expression scale)
		{
			DelayStateCodeGen.AddDelayStatement(ccol, context, options, unit, new CountStatsHelper(unit, expr, scale));
		}

		public static void AddStatement(CodeStatementCollection ccol, SimulationCodeTypes context, CodeGenOptions options, int index, DataUnit unit, Expression expr, Expression scale)
		{
			// Index overload: places the statement at that position via AddDelayStatementAt.
			DelayStateCodeGen.AddDelayStatementAt(ccol, context, options, index, unit, new CountStatsHelper(unit, expr, scale));
		}

		public static void AddStatementChecked(CodeStatementCollection ccol, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr, Expression scale)
		{
			DelayStateCodeGen.AddDelayUnsupported(ccol, context, options, unit, new CountStatsHelper(unit, expr, scale));
		}

		public static void AddInvokeStatement(CodeStatementCollection collection, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression expr, Expression scale)
		{
			DelayStateCodeGen.AddDelayUpdate(collection, context, options, unit, new CountStatsHelper(unit, expr, scale));
		}

		public class CountStatsHelper: DelayStateCodeGen.DelayValueSource
		{
			private DataUnit unit;
			private Expression expr;
			/// <summary>
			/// Only used when building the initial value, through GetRoundOperator; the update
			/// expression ignores it.
			/// </summary>
			private Expression scale;

			public CountStatsHelper(DataUnit unit, Expression expr, Expression scale)
			{
				this.unit = unit;
				this.expr = expr;
				this.scale = scale;
			}

			public override CodeTypeReference CreateTypeReference(SimulationCodeTypes context)
			{
				return context.IntTimingStatsType();
			}

			public override CodeExpression CreateInitialValue(SimulationCodeTypes context)
			{
				// EmptyInt32s on the timing stats module is the first operand of the three-way
				// add.
				CodeExpression em = new CodePropertyReferenceExpression(context.TimingStatsModuleExpression(), "EmptyInt32s");

				// The operands are, in order, the empty stats, the RenderAlt output of expr and
				// the Render5 output of scale. Each is built fresh, so the layer is looked up once
				// per operator.
				return SumAddGenerator.CreateAddThreeInvoke(context, em, GetDivideOperator(context).RenderAlt(context), GetRoundOperator(context).Render5(context));
			}

			public override CodeExpression CreateUpdateValue(SimulationCodeTypes context)
			{
				CodeTypeReferenceExpression module = context.FacilityModuleExpression();
				// The update uses only expr's Render output, read through its Value property.
				CodeExpression value = new CodePropertyReferenceExpression(GetDivideOperator(context).Render(context), "Value");
				// Names a parameter point that the generated method must declare.
				CodeExpression point = new CodeArgumentReferenceExpression("point");

				// Produces Module.CountStats(x.Value).Invoke.Invoke(point).
				return new CodeMethodInvokeExpression(
					new CodePropertyReferenceExpression(
						new CodeMethodInvokeExpression(module, "CountStats", value), "Invoke"), "Invoke", point);
			}

			private IDivideOperator GetDivideOperator(SimulationCodeTypes context)
			{
				IExpressionNode node = unit.GetContext().GetLayer();
				CodeExpression[] parameters = node != null ? node.Parameters() : null;

				// With no layer, expr is built without indices; otherwise it is indexed by the
				// layer's parameters. The result must be an IDivideOperator, or the cast throws.
				if (node == null)
				{
					return (IDivideOperator)expr.CreateExpression(context);
				}

				return (IDivideOperator)expr.CreateIndexedExpression(context, parameters);
			}

			/// <summary>
			/// Mirrors GetDivideOperator, but applies to scale and casts to IRoundOperator. A scale
			/// that builds anything else throws InvalidCastException.
			/// </summary>
			private IRoundOperator GetRoundOperator(SimulationCodeTypes context)
			{
				IExpressionNode node = unit.GetContext().GetLayer();
				CodeExpression[] parameters = node != null ? node.Parameters() : null;

				if (node == null)
				{
					return (IRoundOperator)scale.CreateExpression(context);
				}

				return (IRoundOperator)scale.CreateIndexedExpression(context, parameters);
			}
		}
	}
}
