/*
 * Generates CodeDOM for a simulation state slot that holds a queue count: an Int32 field that
 * starts at 0 and is recomputed from a LinkChainModule.QueueCount call at the current point. Each
 * static Add method wraps the unit and its source expression in a new QueueCountMember and passes
 * it to one inherited DelayStateCodeGen helper, which decides what is emitted. QueueCountMember
 * supplies the three things those helpers need: the field type, its starting value and the
 * expression that recomputes it. The value getters reuse the base value expression and add a
 * conversion around it.
 */
using global::System;
using global::System.CodeDom;
using global::ModelGraph;
using global::App.Generators;
using global::CacheMetricExpressions;

namespace App.CodeGeneration
{
	public class QueueCountGenerator : global::App.Generators.DelayStateCodeGen
	{
		public static new global::System.CodeDom.CodeExpression GenerateDelayValue(global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.DataUnit unit)
		{
			return global::Model.ConvertHelper.ToDouble(global::App.CodeGeneration.QueueCountGenerator.GetCounterValueExpression(types, unit));
		}

		/// <summary>
		/// Returns the base value with no conversion. GenerateDelayValue and
		/// GetCounterTypeExpression both wrap this same expression.
		/// </summary>
		public static global::System.CodeDom.CodeExpression GetCounterValueExpression(global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.DataUnit unit)
		{
			return global::App.Generators.DelayStateCodeGen.GenerateDelayValue(types, unit);
		}

		public static global::System.CodeDom.CodeExpression GetCounterTypeExpression(global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.DataUnit unit)
		{
			return global::Model.ConvertHelper.ToBoolean(global::App.CodeGeneration.QueueCountGenerator.GetCounterValueExpression(types, unit));
		}

		/// <summary>
		/// A fresh QueueCountMember is built on every call, so the five Add methods share no state.
		/// They differ only in which base helper receives the member.
		/// </summary>
		public static void AddCounterMember(global::System.CodeDom.CodeTypeMemberCollection members, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayField(members, types, options, unit, new global::App.CodeGeneration.QueueCountGenerator.QueueCountMember(unit, expression));
		}

		public static void AddCounterStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayStatement(statements, types, options, unit, new global::App.CodeGeneration.QueueCountGenerator.QueueCountMember(unit, expression));
		}

		public static void AddIndexedCounterStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, int index, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayStatementAt(statements, types, options, index, unit, new global::App.CodeGeneration.QueueCountGenerator.QueueCountMember(unit, expression));
		}

		public static void AddCounterReferenceStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayUnsupported(statements, types, options, unit, new global::App.CodeGeneration.QueueCountGenerator.QueueCountMember(unit, expression));
		}

		public static void AddCounterDirectStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayUpdate(statements, types, options, unit, new global::App.CodeGeneration.QueueCountGenerator.QueueCountMember(unit, expression));
		}

		/// <summary>
		/// Holds unit and expression from the constructor. Only CreateUpdateValue reads them; the
		/// type and starting value are fixed.
		/// </summary>
		public class QueueCountMember : global::App.Generators.DelayStateCodeGen.DelayValueSource
		{
			private global::ModelGraph.DataUnit unit;
			private global::CodeDomAdapters.Expression expression;

			public QueueCountMember(global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
			{
				this.unit = unit;
				this.expression = expression;
			}

			public override global::System.CodeDom.CodeTypeReference CreateTypeReference(global::ModelGraph.SimulationCodeTypes types)
			{
				return types.Int32Type();
			}

			public override global::System.CodeDom.CodeExpression CreateInitialValue(global::ModelGraph.SimulationCodeTypes types)
			{
				// A literal int 0 that matches the Int32 type above, so the slot holds zero before
				// its first update.
				return new CodePrimitiveExpression(0);
			}

			public override global::System.CodeDom.CodeExpression CreateUpdateValue(global::ModelGraph.SimulationCodeTypes types)
			{
				// With a layer node, the source is built as an indexed expression over that node's
				// parameters. With no layer node, parameters stays null and CreateExpression is
				// used, so null never reaches CreateIndexedExpression.
				global::ModelGraph.IExpressionNode node = this.unit.GetContext().GetLayer();
				global::System.CodeDom.CodeExpression[] parameters = ((node != null) ? node.Parameters() : null);
				global::System.CodeDom.CodeTypeReferenceExpression linkChainModule = types.LinkChainModuleExpression();
				// Whichever path is taken, the result must be an ILogOperator or the cast throws
				// while generating. Its rendered form is then read through .Value.
				global::System.CodeDom.CodeExpression value = new CodePropertyReferenceExpression(((node != null) ? ((global::CacheMetricExpressions.ILogOperator)this.expression.CreateIndexedExpression(types, parameters)).Render(types) : ((global::CacheMetricExpressions.ILogOperator)this.expression.CreateExpression(types)).Render(types)), "Value");
				// Names a parameter called point, so the generated method that receives this
				// expression must declare one.
				global::System.CodeDom.CodeExpression point = new CodeArgumentReferenceExpression("point");

				// Builds LinkChainModule.QueueCount(value).Invoke.Invoke(point). QueueCount's
				// result is read through its Invoke property, and that object's Invoke method is
				// called with point.
				return new CodeMethodInvokeExpression(new CodePropertyReferenceExpression(new CodeMethodInvokeExpression(linkChainModule, "QueueCount", new global::System.CodeDom.CodeExpression[] { value }), "Invoke"), "Invoke", new global::System.CodeDom.CodeExpression[] { point });
			}
		}
	}
}
