/*
 * Generates CodeDOM for a state slot that holds a total wait time: a double field that starts at 0
 * and is recomputed through TotalWaitTimeExpression.Build. Each static Add method wraps the unit
 * and source expression in a new TotalWaitTimeMember and passes it to one inherited
 * DelayStateCodeGen helper, which chooses what gets emitted. Unlike the queue-count and
 * residence-time members, the update does not render the source itself; it hands the unrendered
 * value wrapper to Build. The getters take the base value and wrap it in an Int32 or boolean
 * conversion.
 */
using global::System;
using global::System.CodeDom;
using global::ModelGraph;
using global::App.Generators;
using global::CacheMetricExpressions;

namespace App.CodeGeneration
{
	public class TotalWaitTimeGenerator : global::App.Generators.DelayStateCodeGen
	{
		/// <summary>
		/// Declared with new, hiding the base member, yet it only forwards to it. The getters below
		/// reach the base value through it.
		/// </summary>
		public static new global::System.CodeDom.CodeExpression GenerateDelayValue(global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.DataUnit unit)
		{
			return global::App.Generators.DelayStateCodeGen.GenerateDelayValue(types, unit);
		}

		public static global::System.CodeDom.CodeExpression GetCounterValueExpression(global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.DataUnit unit)
		{
			// The base value expression wrapped in ConvertHelper.ToInt32, although the field this
			// class declares is a double.
			return global::Model.ConvertHelper.ToInt32(global::App.CodeGeneration.TotalWaitTimeGenerator.GenerateDelayValue(types, unit));
		}

		public static global::System.CodeDom.CodeExpression GetCounterTypeExpression(global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.DataUnit unit)
		{
			// The same base expression, wrapped in ConvertHelper.ToBoolean.
			return global::Model.ConvertHelper.ToBoolean(global::App.CodeGeneration.TotalWaitTimeGenerator.GenerateDelayValue(types, unit));
		}

		public static void AddCounterMember(global::System.CodeDom.CodeTypeMemberCollection members, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			// Each Add method builds its own TotalWaitTimeMember and differs only in the base
			// helper it calls. AddIndexedCounterStatement passes index on unchanged.
			global::App.Generators.DelayStateCodeGen.AddDelayField(members, types, options, unit, new global::App.CodeGeneration.TotalWaitTimeGenerator.TotalWaitTimeMember(unit, expression));
		}

		public static void AddCounterStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayStatement(statements, types, options, unit, new global::App.CodeGeneration.TotalWaitTimeGenerator.TotalWaitTimeMember(unit, expression));
		}

		public static void AddIndexedCounterStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, int index, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayStatementAt(statements, types, options, index, unit, new global::App.CodeGeneration.TotalWaitTimeGenerator.TotalWaitTimeMember(unit, expression));
		}

		public static void AddCounterReferenceStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayUnsupported(statements, types, options, unit, new global::App.CodeGeneration.TotalWaitTimeGenerator.TotalWaitTimeMember(unit, expression));
		}

		public static void AddCounterDirectStatement(global::System.CodeDom.CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes types, global::ModelGraph.CodeGenOptions options, global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
		{
			global::App.Generators.DelayStateCodeGen.AddDelayUpdate(statements, types, options, unit, new global::App.CodeGeneration.TotalWaitTimeGenerator.TotalWaitTimeMember(unit, expression));
		}

		/// <summary>
		/// Supplies a double type with a 0d start. unit and expression are read only when the
		/// refresh expression is built.
		/// </summary>
		public class TotalWaitTimeMember : global::App.Generators.DelayStateCodeGen.DelayValueSource
		{
			private global::ModelGraph.DataUnit unit;
			private global::CodeDomAdapters.Expression expression;

			public TotalWaitTimeMember(global::ModelGraph.DataUnit unit, global::CodeDomAdapters.Expression expression)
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
				// A double literal 0d, not int 0, so the emitted initializer matches the double
				// field type.
				return new CodePrimitiveExpression(0d);
			}

			public override global::System.CodeDom.CodeExpression CreateUpdateValue(global::ModelGraph.SimulationCodeTypes types)
			{
				// With a layer node on the unit's context, the indexed expression over that node's
				// parameters is built; without one, parameters stays null and CreateExpression is
				// used. Either result must be a ValueWrapper, or the cast in the return throws
				// while generating.
				global::ModelGraph.IExpressionNode node = this.unit.GetContext().GetLayer();
				global::System.CodeDom.CodeExpression[] parameters = ((node != null) ? node.Parameters() : null);
				// Emits StorageModule.TotalWaitTime(storage.Value).Invoke.Invoke(point); the storage's binding is its value wrapper.
				return global::CacheMetricExpressions.TotalWaitTimeExpression.Build(types, (global::CacheMetricExpressions.ValueWrapper)((node != null) ? this.expression.CreateIndexedExpression(types, parameters) : this.expression.CreateExpression(types)));
			}
		}
	}
}
