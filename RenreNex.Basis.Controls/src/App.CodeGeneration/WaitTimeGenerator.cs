/*
 * Generates CodeDOM for a state slot that holds wait-time sampling statistics: a field of the
 * double sampling-stats type that starts from SamplingStatsModule.EmptyDoubles and is recomputed
 * through WaitTimeExpression.Build. Each static Add method wraps the unit and source expression in
 * a new WaitTimeMember and hands it to one inherited DelayStateCodeGen helper, which chooses what
 * gets emitted. As in TotalWaitTimeGenerator, the update passes the unrendered value wrapper to
 * the builder, and this class offers no converting getters.
 */
using global::System;
using global::System.CodeDom;
using global::ModelGraph;
using global::App.Generators;
using global::CacheMetricExpressions;

namespace App.CodeGeneration
{
	public class WaitTimeGenerator : global::App.Generators.DelayStateCodeGen
	{
		/// <summary>
		/// Hides the base member with new but only forwards to it, so calls through either type
		/// give the same expression.
		/// </summary>
		public static new global::System.CodeDom.CodeExpression GenerateDelayValue(global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.DataUnit unit)
		{
			return global::App.Generators.DelayStateCodeGen.GenerateDelayValue(types, unit);
		}

		public static void AddCounterMember(global::System.CodeDom.CodeTypeMemberCollection members, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			// A fresh WaitTimeMember is built per call, so the five Add methods share no state.
			// They differ only in the base helper they call.
			global::App.Generators.DelayStateCodeGen.AddDelayField(members, types, options, unit, new global::App.CodeGeneration.WaitTimeGenerator.WaitTimeMember(unit, expression));
		}

		public static void AddCounterStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayStatement(statements, types, options, unit, new global::App.CodeGeneration.WaitTimeGenerator.WaitTimeMember(unit, expression));
		}

		public static void AddIndexedCounterStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, int index, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayStatementAt(statements, types, options, index, unit, new global::App.CodeGeneration.WaitTimeGenerator.WaitTimeMember(unit, expression));
		}

		public static void AddCounterReferenceStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayUnsupported(statements, types, options, unit, new global::App.CodeGeneration.WaitTimeGenerator.WaitTimeMember(unit, expression));
		}

		public static void AddCounterDirectStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayUpdate(statements, types, options, unit, new global::App.CodeGeneration.WaitTimeGenerator.WaitTimeMember(unit, expression));
		}

		/// <summary>
		/// Fixes the sampling-stats type and its empty starting value. unit and expression matter
		/// only to CreateUpdateValue.
		/// </summary>
		public class WaitTimeMember : global::App.Generators.DelayStateCodeGen.DelayValueSource
		{
			private global::ModelGraph.DataUnit unit;
			private global::CodeDomAdapters.Expression expression;

			public WaitTimeMember(global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
			{
				this.unit = unit;
				this.expression = expression;
			}

			public override global::System.CodeDom.CodeTypeReference CreateTypeReference(global::ModelGraph.SimulationCodeTypes types)
			{
				return types.DoubleSamplingStatsType();
			}

			public override global::System.CodeDom.CodeExpression CreateInitialValue(global::ModelGraph.SimulationCodeTypes types)
			{
				// Starts from the EmptyDoubles property of the sampling-stats module, read by the
				// generated code rather than written as a literal.
				return new CodePropertyReferenceExpression(types.SamplingStatsModuleExpression(), "EmptyDoubles");
			}

			public override global::System.CodeDom.CodeExpression CreateUpdateValue(global::ModelGraph.SimulationCodeTypes types)
			{
				// A layer node on the unit's context selects CreateIndexedExpression with that
				// node's parameters; otherwise parameters stays null and CreateExpression is used.
				// Either result must be a ValueWrapper, or the cast in the return throws while
				// generating.
				global::ModelGraph.IExpressionNode node = this.unit.GetContext().GetLayer();
				global::System.CodeDom.CodeExpression[] parameters = ((node != null) ? node.Parameters() : null);
				// Emits StorageModule.WaitTime(storage.Value).Invoke.Invoke(point); the storage's binding is its value wrapper.
				return global::CacheMetricExpressions.WaitTimeExpression.Build(types, (global::CacheMetricExpressions.ValueWrapper)((node != null) ? this.expression.CreateIndexedExpression(types, parameters) : this.expression.CreateExpression(types)));
			}
		}
	}
}
