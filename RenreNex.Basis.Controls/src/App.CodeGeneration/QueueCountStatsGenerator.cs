/*
 * Generates CodeDOM for a state slot that holds queue-count statistics: a field of the Int
 * timing-stats type that starts from TimingStatsModule.EmptyInt32s and is recomputed by
 * LinkChainModule.QueueCountStats at the current point. Each static Add method wraps the unit and
 * source expression in a new QueueCountStatsMember and hands it to one inherited DelayStateCodeGen
 * helper, which chooses what gets emitted. Unlike QueueCountGenerator, this class offers no
 * converting value getters.
 */
using global::System;
using global::System.CodeDom;
using global::ModelGraph;
using global::App.Generators;
using global::CacheMetricExpressions;

namespace App.CodeGeneration
{
	public class QueueCountStatsGenerator : global::App.Generators.DelayStateCodeGen
	{
		/// <summary>
		/// Hides the base member with new but only forwards to it, so calls through either type
		/// yield the same expression.
		/// </summary>
		public static new global::System.CodeDom.CodeExpression GenerateDelayValue(global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.DataUnit unit)
		{
			return global::App.Generators.DelayStateCodeGen.GenerateDelayValue(types, unit);
		}

		public static void AddCounterMember(global::System.CodeDom.CodeTypeMemberCollection members, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			// Each Add method builds its own QueueCountStatsMember, and the methods differ only in
			// the base helper they call. AddIndexedCounterStatement passes index through
			// untouched.
			global::App.Generators.DelayStateCodeGen.AddDelayField(members, types, options, unit, new global::App.CodeGeneration.QueueCountStatsGenerator.QueueCountStatsMember(unit, expression));
		}

		public static void AddCounterStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayStatement(statements, types, options, unit, new global::App.CodeGeneration.QueueCountStatsGenerator.QueueCountStatsMember(unit, expression));
		}

		public static void AddIndexedCounterStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, int index, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayStatementAt(statements, types, options, index, unit, new global::App.CodeGeneration.QueueCountStatsGenerator.QueueCountStatsMember(unit, expression));
		}

		public static void AddCounterReferenceStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayUnsupported(statements, types, options, unit, new global::App.CodeGeneration.QueueCountStatsGenerator.QueueCountStatsMember(unit, expression));
		}

		public static void AddCounterDirectStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayUpdate(statements, types, options, unit, new global::App.CodeGeneration.QueueCountStatsGenerator.QueueCountStatsMember(unit, expression));
		}

		/// <summary>
		/// Fixes the field type and starting value. unit and expression are read only when
		/// CreateUpdateValue builds the refresh expression.
		/// </summary>
		public class QueueCountStatsMember : global::App.Generators.DelayStateCodeGen.DelayValueSource
		{
			private global::ModelGraph.DataUnit unit;
			private global::CodeDomAdapters.Expression expression;

			public QueueCountStatsMember(global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
			{
				this.unit = unit;
				this.expression = expression;
			}

			public override global::System.CodeDom.CodeTypeReference CreateTypeReference(global::ModelGraph.SimulationCodeTypes types)
			{
				return types.IntTimingStatsType();
			}

			public override global::System.CodeDom.CodeExpression CreateInitialValue(global::ModelGraph.SimulationCodeTypes types)
			{
				// The starting value is the EmptyInt32s property of the timing-stats module, read
				// by the generated code rather than written as a literal.
				return new CodePropertyReferenceExpression(types.TimingStatsModuleExpression(), "EmptyInt32s");
			}

			public override global::System.CodeDom.CodeExpression CreateUpdateValue(global::ModelGraph.SimulationCodeTypes types)
			{
				// A layer node on the unit's context selects the indexed path with that node's
				// parameters. Otherwise parameters stays null and the plain CreateExpression path
				// is used.
				global::ModelGraph.IExpressionNode node = this.unit.GetContext().GetLayer();
				global::System.CodeDom.CodeExpression[] parameters = ((node != null) ? node.Parameters() : null);
				global::System.CodeDom.CodeTypeReferenceExpression linkChainModule = types.LinkChainModuleExpression();
				// The built expression must be an ILogOperator or this cast throws during
				// generation. The rendered result is then read through .Value.
				global::System.CodeDom.CodeExpression value = new CodePropertyReferenceExpression(((node != null) ? ((global::CacheMetricExpressions.ILogOperator)this.expression.CreateIndexedExpression(types, parameters)).Render(types) : ((global::CacheMetricExpressions.ILogOperator)this.expression.CreateExpression(types)).Render(types)), "Value");
				global::System.CodeDom.CodeExpression point = new CodeArgumentReferenceExpression("point");

				// Same call shape as QueueCountGenerator, but through QueueCountStats:
				// LinkChainModule.QueueCountStats(value).Invoke.Invoke(point). point must be a
				// parameter of the generated method.
				return new CodeMethodInvokeExpression(new CodePropertyReferenceExpression(new CodeMethodInvokeExpression(linkChainModule, "QueueCountStats", new global::System.CodeDom.CodeExpression[] { value }), "Invoke"), "Invoke", new global::System.CodeDom.CodeExpression[] { point });
			}
		}
	}
}
