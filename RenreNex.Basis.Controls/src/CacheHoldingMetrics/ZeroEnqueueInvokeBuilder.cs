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
	/// Builds the invocation of the ZeroEntryEnqueueCount queue property.
	/// </summary>
	public class ZeroEnqueueInvokeBuilder : CodeGenBase
	{
		/// <summary>
		/// Returns a view for the specified queue network variable.
		/// </summary>
		public static global::System.CodeDom.CodeExpression BuildZeroEnqueueInvoke (SimulationCodeTypes ctx, ICeilOperator netVar)
		{
			// The generated call has the shape
			// Queue.ZeroEntryEnqueueCount(netVar.Value).Invoke.Invoke(point).
			global::System.CodeDom.CodeTypeReferenceExpression thisTypeRef = ctx.QueueModuleExpression ();
			global::System.CodeDom.CodeExpression idExpr = new global::System.CodeDom.CodePropertyReferenceExpression (netVar.Render (ctx), "Value");
			// The emitted code requires an enclosing parameter named "point".
			global::System.CodeDom.CodeExpression point = new global::System.CodeDom.CodeArgumentReferenceExpression ("point");
			return
				new global::System.CodeDom.CodeMethodInvokeExpression (
					new global::System.CodeDom.CodePropertyReferenceExpression (
						new global::System.CodeDom.CodeMethodInvokeExpression (
							thisTypeRef,
							"ZeroEntryEnqueueCount",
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
	/// Generates the delayed state of the ZeroEntryEnqueueCount queue property.
	/// </summary>
	public class ZeroEnqueueCodeGen : DelayStateCodeGen
	{
		/// <summary>
		/// Returns the delayed value converted to a double.
		/// </summary>
		public static new global::System.CodeDom.CodeExpression GenerateDelayValue (SimulationCodeTypes ctx, DataUnit netVar)
		{
			// The Int32 count is widened to a double for numeric expressions.
			return ConvertHelper.ToDouble (RawZeroExpression (ctx, netVar));
		}
		/// <summary>
		/// Returns the delayed value as it is.
		/// </summary>
		public static global::System.CodeDom.CodeExpression RawZeroExpression (SimulationCodeTypes ctx, DataUnit netVar)
		{
			// The field lookup depends only on netVar.
			return DelayStateCodeGen.GenerateDelayValue (ctx, netVar);
		}
		/// <summary>
		/// Returns the delayed value converted to a boolean.
		/// </summary>
		public static global::System.CodeDom.CodeExpression WrappedZeroExpression (SimulationCodeTypes ctx, DataUnit netVar)
		{
			// This is the same stored count used as a boolean.
			return ConvertHelper.ToBoolean (RawZeroExpression (ctx, netVar));
		}

		/// <summary>
		/// Adds the members that keep the delayed value.
		/// </summary>
		public static void AddZeroMember (global::System.CodeDom.CodeTypeMemberCollection members,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// A new emitter is created on each call, with Int32 as the type and 0 as the start
			// value.
			DelayStateCodeGen.AddDelayField (members, ctx, entity, netVar, new ZeroEnqueueEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that keep the delayed value.
		/// </summary>
		public static void AddZeroStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			DelayStateCodeGen.AddDelayStatement (methodBodyStmts, ctx, entity, netVar, new ZeroEnqueueEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that keep the delayed value at the specified index.
		/// </summary>
		public static void AddZeroIndexedStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity,
			int netVarIndex, DataUnit netVar,
			Expression meas)
		{
			// netVarIndex is passed through unchecked.
			DelayStateCodeGen.AddDelayStatementAt (methodBodyStmts, ctx, entity, netVarIndex, netVar, new ZeroEnqueueEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements of the delayed value through the base generator's unsupported variant.
		/// </summary>
		public static void AddZeroCheckedStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// The base generator decides what the unsupported variant emits.
			DelayStateCodeGen.AddDelayUnsupported (methodBodyStmts, ctx, entity, netVar, new ZeroEnqueueEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that update the delayed value.
		/// </summary>
		public static void AddZeroAssignment (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// The update stores the count read at the current point.
			DelayStateCodeGen.AddDelayUpdate (methodBodyStmts, ctx, entity, netVar, new ZeroEnqueueEmitter (netVar, meas));
		}
		/// <summary>
		/// Provides the ZeroEntryEnqueueCount value source.
		/// </summary>
		public class ZeroEnqueueEmitter : DelayStateCodeGen.DelayValueSource
		{
			private DataUnit netVarValue;
			private Expression measValue;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public ZeroEnqueueEmitter (DataUnit netVar, Expression meas)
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
				// The chosen operator is wrapped into the ZeroEntryEnqueueCount invocation.
				return ZeroEnqueueInvokeBuilder.BuildZeroEnqueueInvoke (ctx, op);
			}
		}
	}
}
