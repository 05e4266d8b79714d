using System.CodeDom;
using App.Generators;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;
using Model;

namespace App.CodeGeneration
{
	/// <summary>
	/// Generates the delayed state of the WaitTime queue property.
	/// </summary>
	public class WaitTimeCodeGen : DelayStateCodeGen
	{
		/// <summary>
		/// Returns the delayed value.
		/// </summary>
		public static new global::System.CodeDom.CodeExpression GenerateDelayValue (SimulationCodeTypes ctx, DataUnit netVar)
		{
			// No conversion is applied, because the stored value is a sampling statistics object.
			return DelayStateCodeGen.GenerateDelayValue (ctx, netVar);
		}
		/// <summary>
		/// Adds the members that keep the delayed value.
		/// </summary>
		public static void AddWaitTimeMember (global::System.CodeDom.CodeTypeMemberCollection members,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// Each call creates a new emitter of the double sampling-statistics type.
			DelayStateCodeGen.AddDelayField (members, ctx, entity, netVar, new WaitTimeEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that keep the delayed value.
		/// </summary>
		public static void AddWaitTimeStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			DelayStateCodeGen.AddDelayStatement (methodBodyStmts, ctx, entity, netVar, new WaitTimeEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that keep the delayed value at the specified index.
		/// </summary>
		public static void AddWaitTimeIndexedStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity,
			int netVarIndex, DataUnit netVar,
			Expression meas)
		{
			// The index is passed through to the base generator unchanged.
			DelayStateCodeGen.AddDelayStatementAt (methodBodyStmts, ctx, entity, netVarIndex, netVar, new WaitTimeEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements of the delayed value through the base generator's unsupported variant.
		/// </summary>
		public static void AddWaitTimeCheckedStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// The base generator decides what the unsupported variant emits.
			DelayStateCodeGen.AddDelayUnsupported (methodBodyStmts, ctx, entity, netVar, new WaitTimeEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that update the delayed value.
		/// </summary>
		public static void AddWaitTimeAssignment (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// The update replaces the stored statistics with those read at the current point.
			DelayStateCodeGen.AddDelayUpdate (methodBodyStmts, ctx, entity, netVar, new WaitTimeEmitter (netVar, meas));
		}
		/// <summary>
		/// Provides the WaitTime value source.
		/// </summary>
		public class WaitTimeEmitter : DelayStateCodeGen.DelayValueSource
		{
			private DataUnit netVarValue;
			private Expression measValue;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public WaitTimeEmitter (DataUnit netVar, Expression meas)
			{
				this.netVarValue = netVar;
				this.measValue = meas;
			}

			/// <summary>
			/// Returns the type of the value.
			/// </summary>
			public override global::System.CodeDom.CodeTypeReference CreateTypeReference (SimulationCodeTypes ctx)
			{
				// The type must agree with EmptyDoubles, which is the initial value below.
				return ctx.DoubleSamplingStatsType ();
			}

			/// <summary>
			/// Returns the initial value.
			/// </summary>
			public override global::System.CodeDom.CodeExpression CreateInitialValue (SimulationCodeTypes ctx)
			{
				// The stored value starts as empty double sampling statistics from the
				// SamplingStats module.
				return new global::System.CodeDom.CodePropertyReferenceExpression (ctx.SamplingStatsModuleExpression (), "EmptyDoubles");
			}

			/// <summary>
			/// Returns the updated value read from the queue.
			/// </summary>
			public override global::System.CodeDom.CodeExpression CreateUpdateValue (SimulationCodeTypes ctx)
			{
				// A non-null node selects the indexed construction of the measure.
				IExpressionNode node = this.netVarValue.GetContext ().GetLayer ();
				global::System.CodeDom.CodeExpression [] args = node != null ? node.Parameters () : null;
				ICeilOperator op = node != null
					? (ICeilOperator)this.measValue.CreateIndexedExpression (ctx, args)
					: (ICeilOperator)this.measValue.CreateExpression (ctx);
				// The chosen operator is wrapped into the WaitTime invocation.
				return WaitTimeInvokeBuilder.BuildWaitTimeInvoke (ctx, op);
			}
		}
	}
}
