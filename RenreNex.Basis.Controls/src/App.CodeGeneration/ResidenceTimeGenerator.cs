/*
 * Generates CodeDOM for a state slot that holds an average residence time: a double field that
 * starts as NaN and is recomputed by LinkChainModule.AverageResidenceTime at the current point.
 * Each static Add method wraps the unit and source expression in a new ResidenceTimeMember and
 * passes it to one inherited DelayStateCodeGen helper, which chooses what gets emitted. The two
 * getters take the base value expression through this class's GenerateDelayValue and wrap it in an
 * Int32 or boolean conversion.
 */
using global::System;
using global::System.CodeDom;
using global::ModelGraph;
using global::App.Generators;
using global::CacheMetricExpressions;

namespace App.CodeGeneration
{
	public class ResidenceTimeGenerator : global::App.Generators.DelayStateCodeGen
	{
		/// <summary>
		/// Hides the base member with new, yet only forwards to it. The getters below call it
		/// through this class, which resolves to the same base value.
		/// </summary>
		public static new global::System.CodeDom.CodeExpression GenerateDelayValue(global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.DataUnit unit)
		{
			return global::App.Generators.DelayStateCodeGen.GenerateDelayValue(types, unit);
		}

		public static global::System.CodeDom.CodeExpression GetCounterValueExpression(global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.DataUnit unit)
		{
			// Wraps the base value expression in ConvertHelper.ToInt32, although the field this
			// class declares is a double.
			return global::Model.ConvertHelper.ToInt32(global::App.CodeGeneration.ResidenceTimeGenerator.GenerateDelayValue(types, unit));
		}

		public static global::System.CodeDom.CodeExpression GetCounterTypeExpression(global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.DataUnit unit)
		{
			// Same base expression as GetCounterValueExpression, wrapped in
			// ConvertHelper.ToBoolean instead.
			return global::Model.ConvertHelper.ToBoolean(global::App.CodeGeneration.ResidenceTimeGenerator.GenerateDelayValue(types, unit));
		}

		public static void AddCounterMember(global::System.CodeDom.CodeTypeMemberCollection members, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			// A new ResidenceTimeMember is built per call, so the Add methods keep no shared
			// state. They differ only in which base helper receives the member.
			global::App.Generators.DelayStateCodeGen.AddDelayField(members, types, options, unit, new global::App.CodeGeneration.ResidenceTimeGenerator.ResidenceTimeMember(unit, expression));
		}

		public static void AddCounterStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayStatement(statements, types, options, unit, new global::App.CodeGeneration.ResidenceTimeGenerator.ResidenceTimeMember(unit, expression));
		}

		public static void AddIndexedCounterStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, int index, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayStatementAt(statements, types, options, index, unit, new global::App.CodeGeneration.ResidenceTimeGenerator.ResidenceTimeMember(unit, expression));
		}

		public static void AddCounterReferenceStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayUnsupported(statements, types, options, unit, new global::App.CodeGeneration.ResidenceTimeGenerator.ResidenceTimeMember(unit, expression));
		}

		public static void AddCounterDirectStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayUpdate(statements, types, options, unit, new global::App.CodeGeneration.ResidenceTimeGenerator.ResidenceTimeMember(unit, expression));
		}

		/// <summary>
		/// Supplies a double type, a NaN starting value and the AverageResidenceTime refresh. unit
		/// and expression are used only by CreateUpdateValue.
		/// </summary>
		public class ResidenceTimeMember : global::App.Generators.DelayStateCodeGen.DelayValueSource
		{
			private global::ModelGraph.DataUnit unit;
			private global::CodeDomAdapters.Expression expression;

			public ResidenceTimeMember(global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
			{
				this.unit = unit;
				this.expression = expression;
			}

			public override global::System.CodeDom.CodeTypeReference CreateTypeReference(global::ModelGraph.SimulationCodeTypes types)
			{
				return types.DoubleType();
			}

			public override global::System.CodeDom.CodeExpression CreateInitialValue(global::ModelGraph.SimulationCodeTypes types)
			{
				// The field starts as NaN rather than 0. Before its first update the field holds
				// NaN, and any arithmetic on it also yields NaN instead of a residence time of
				// zero.
				return new CodePrimitiveExpression(double.NaN);
			}

			public override global::System.CodeDom.CodeExpression CreateUpdateValue(global::ModelGraph.SimulationCodeTypes types)
			{
				// If the unit's context has a layer node, its parameters feed
				// CreateIndexedExpression. If not, parameters is null and CreateExpression is used
				// instead.
				global::ModelGraph.IExpressionNode node = this.unit.GetContext().GetLayer();
				global::System.CodeDom.CodeExpression[] parameters = ((node != null) ? node.Parameters() : null);
				global::System.CodeDom.CodeTypeReferenceExpression linkChainModule = types.LinkChainModuleExpression();
				// The cast to ILogOperator throws during generation if the built expression is
				// anything else. The rendered result is read through .Value.
				global::System.CodeDom.CodeExpression value = new CodePropertyReferenceExpression(((node != null) ? ((global::CacheMetricExpressions.ILogOperator)this.expression.CreateIndexedExpression(types, parameters)).Render(types) : ((global::CacheMetricExpressions.ILogOperator)this.expression.CreateExpression(types)).Render(types)), "Value");
				global::System.CodeDom.CodeExpression point = new CodeArgumentReferenceExpression("point");

				// Emits LinkChainModule.AverageResidenceTime(value).Invoke.Invoke(point). point
				// refers to a parameter that the enclosing generated method must declare.
				return new CodeMethodInvokeExpression(new CodePropertyReferenceExpression(new CodeMethodInvokeExpression(linkChainModule, "AverageResidenceTime", new global::System.CodeDom.CodeExpression[] { value }), "Invoke"), "Invoke", new global::System.CodeDom.CodeExpression[] { point });
			}
		}
	}
}
