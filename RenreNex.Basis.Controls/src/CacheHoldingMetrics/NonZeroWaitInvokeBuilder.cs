using System.CodeDom;
using App.Generators;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
	/// <summary>
	/// Builds the invocation of the NonZeroEntryWaitTime queue property.
	/// </summary>
	public class NonZeroWaitInvokeBuilder : CodeGenBase
	{
		/// <summary>
		/// Returns a view for the specified queue network variable.
		/// </summary>
		public static global::System.CodeDom.CodeExpression BuildNonZeroWaitInvoke (SimulationCodeTypes ctx, ICeilOperator netVar)
		{
			// The generated call has the shape
			// Queue.NonZeroEntryWaitTime(netVar.Value).Invoke.Invoke(point).
			global::System.CodeDom.CodeTypeReferenceExpression thisTypeRef = ctx.QueueModuleExpression ();
			global::System.CodeDom.CodeExpression idExpr = new global::System.CodeDom.CodePropertyReferenceExpression (netVar.Render (ctx), "Value");
			// The emitted code requires an enclosing parameter named "point".
			global::System.CodeDom.CodeExpression point = new global::System.CodeDom.CodeArgumentReferenceExpression ("point");
			return
				new global::System.CodeDom.CodeMethodInvokeExpression (
					new global::System.CodeDom.CodePropertyReferenceExpression (
						new global::System.CodeDom.CodeMethodInvokeExpression (
							thisTypeRef,
							"NonZeroEntryWaitTime",
							new global::System.CodeDom.CodeExpression [] { idExpr }),
						"Invoke"),
					"Invoke",
					new global::System.CodeDom.CodeExpression [] { point });
		}
	}
}

namespace App.CodeGeneration
{
	/// <summary>
	/// Generates the delayed state of the NonZeroEntryWaitTime queue property.
	/// </summary>
	public class NonZeroWaitCodeGen : DelayStateCodeGen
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
		public static void AddNonZeroMember (global::System.CodeDom.CodeTypeMemberCollection members,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// Each call creates a new emitter of the double sampling-statistics type.
			DelayStateCodeGen.AddDelayField (members, ctx, entity, netVar, new NonZeroWaitEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that keep the delayed value.
		/// </summary>
		public static void AddNonZeroStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			DelayStateCodeGen.AddDelayStatement (methodBodyStmts, ctx, entity, netVar, new NonZeroWaitEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that keep the delayed value at the specified index.
		/// </summary>
		public static void AddNonZeroIndexedStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity,
			int netVarIndex, DataUnit netVar,
			Expression meas)
		{
			// The index is passed through to the base generator unchanged.
			DelayStateCodeGen.AddDelayStatementAt (methodBodyStmts, ctx, entity, netVarIndex, netVar, new NonZeroWaitEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements of the delayed value through the base generator's unsupported variant.
		/// </summary>
		public static void AddNonZeroCheckedStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// The base generator decides what the unsupported variant emits.
			DelayStateCodeGen.AddDelayUnsupported (methodBodyStmts, ctx, entity, netVar, new NonZeroWaitEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that update the delayed value.
		/// </summary>
		public static void AddNonZeroAssignment (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// The update replaces the stored statistics with those read at the current point.
			DelayStateCodeGen.AddDelayUpdate (methodBodyStmts, ctx, entity, netVar, new NonZeroWaitEmitter (netVar, meas));
		}
		/// <summary>
		/// Provides the NonZeroEntryWaitTime value source.
		/// </summary>
		public class NonZeroWaitEmitter : DelayStateCodeGen.DelayValueSource
		{
			private DataUnit netVarValue;
			private Expression measValue;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public NonZeroWaitEmitter (DataUnit netVar, Expression meas)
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
				// The chosen operator is wrapped into the NonZeroEntryWaitTime invocation.
				return NonZeroWaitInvokeBuilder.BuildNonZeroWaitInvoke (ctx, op);
			}
		}
	}
}
