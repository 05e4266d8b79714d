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
	/// Builds the invocation of the EnqueueCount queue property.
	/// </summary>
	public class EnqueueCountInvokeBuilder : CodeGenBase
	{
		/// <summary>
		/// Returns a view for the specified queue network variable.
		/// </summary>
		public static global::System.CodeDom.CodeExpression BuildEnqueueCountInvoke (SimulationCodeTypes ctx, ICeilOperator netVar)
		{
			// The generated call has the shape
			// Queue.EnqueueCount(netVar.Value).Invoke.Invoke(point).
			global::System.CodeDom.CodeTypeReferenceExpression thisTypeRef = ctx.QueueModuleExpression ();
			global::System.CodeDom.CodeExpression idExpr = new global::System.CodeDom.CodePropertyReferenceExpression (netVar.Render (ctx), "Value");
			// The emitted code requires an enclosing parameter named "point".
			global::System.CodeDom.CodeExpression point = new global::System.CodeDom.CodeArgumentReferenceExpression ("point");
			return
				new global::System.CodeDom.CodeMethodInvokeExpression (
					new global::System.CodeDom.CodePropertyReferenceExpression (
						new global::System.CodeDom.CodeMethodInvokeExpression (
							thisTypeRef,
							"EnqueueCount",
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
	/// Generates the delayed state of the EnqueueCount queue property.
	/// </summary>
	public class EnqueueCountCodeGen : DelayStateCodeGen
	{
		/// <summary>
		/// Returns the delayed value converted to a double.
		/// </summary>
		public static new global::System.CodeDom.CodeExpression GenerateDelayValue (SimulationCodeTypes ctx, DataUnit netVar)
		{
			// The Int32 count is widened to a double for numeric expressions.
			return ConvertHelper.ToDouble (RawEnqueueCountExpression (ctx, netVar));
		}
		/// <summary>
		/// Returns the delayed value as it is.
		/// </summary>
		public static global::System.CodeDom.CodeExpression RawEnqueueCountExpression (SimulationCodeTypes ctx, DataUnit netVar)
		{
			// The field lookup depends only on netVar, not on the emitter.
			return DelayStateCodeGen.GenerateDelayValue (ctx, netVar);
		}
		/// <summary>
		/// Returns the delayed value converted to a boolean.
		/// </summary>
		public static global::System.CodeDom.CodeExpression WrappedEnqueueCountExpression (SimulationCodeTypes ctx, DataUnit netVar)
		{
			// This is the same stored count used as a boolean.
			return ConvertHelper.ToBoolean (RawEnqueueCountExpression (ctx, netVar));
		}

		/// <summary>
		/// Adds the members that keep the delayed value.
		/// </summary>
		public static void AddEnqueueCountMember (global::System.CodeDom.CodeTypeMemberCollection members,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// A new emitter is created on each call, with Int32 as the type and 0 as the start
			// value.
			DelayStateCodeGen.AddDelayField (members, ctx, entity, netVar, new EnqueueCountEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that keep the delayed value.
		/// </summary>
		public static void AddEnqueueCountStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			DelayStateCodeGen.AddDelayStatement (methodBodyStmts, ctx, entity, netVar, new EnqueueCountEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that keep the delayed value at the specified index.
		/// </summary>
		public static void AddEnqueueCountIndexedStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity,
			int netVarIndex, DataUnit netVar,
			Expression meas)
		{
			// netVarIndex is passed through unchecked.
			DelayStateCodeGen.AddDelayStatementAt (methodBodyStmts, ctx, entity, netVarIndex, netVar, new EnqueueCountEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements of the delayed value through the base generator's unsupported variant.
		/// </summary>
		public static void AddEnqueueCountCheckedStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// The base generator decides what the unsupported variant emits.
			DelayStateCodeGen.AddDelayUnsupported (methodBodyStmts, ctx, entity, netVar, new EnqueueCountEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that update the delayed value.
		/// </summary>
		public static void AddEnqueueCountAssignment (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// The update stores the count read at the current point.
			DelayStateCodeGen.AddDelayUpdate (methodBodyStmts, ctx, entity, netVar, new EnqueueCountEmitter (netVar, meas));
		}
		/// <summary>
		/// Provides the EnqueueCount value source.
		/// </summary>
		public class EnqueueCountEmitter : DelayStateCodeGen.DelayValueSource
		{
			private DataUnit netVarValue;
			private Expression measValue;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public EnqueueCountEmitter (DataUnit netVar, Expression meas)
			{
				this.netVarValue = netVar;
				this.measValue = meas;
			}

			/// <summary>
			/// Returns the type of the value.
			/// </summary>
			public override global::System.CodeDom.CodeTypeReference CreateTypeReference (SimulationCodeTypes ctx)
			{
				// The type must stay Int32 so that the double and boolean converters apply.
				return ctx.Int32Type ();
			}

			/// <summary>
			/// Returns the initial value.
			/// </summary>
			public override global::System.CodeDom.CodeExpression CreateInitialValue (SimulationCodeTypes ctx)
			{
				// The count starts at 0 before the first update.
				return new global::System.CodeDom.CodePrimitiveExpression (0);
			}

			/// <summary>
			/// Returns the updated value read from the queue.
			/// </summary>
			public override global::System.CodeDom.CodeExpression CreateUpdateValue (SimulationCodeTypes ctx)
			{
				// A non-null node selects the indexed construction of the measure, using the
				// node's parameters.
				IExpressionNode node = this.netVarValue.GetContext ().GetLayer ();
				global::System.CodeDom.CodeExpression [] args = node != null ? node.Parameters () : null;
				ICeilOperator op = node != null
					? (ICeilOperator)this.measValue.CreateIndexedExpression (ctx, args)
					: (ICeilOperator)this.measValue.CreateExpression (ctx);
				// The chosen operator is wrapped into the EnqueueCount invocation.
				return EnqueueCountInvokeBuilder.BuildEnqueueCountInvoke (ctx, op);
			}
		}
	}
}
