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
	/// Builds the invocation of the Content queue property.
	/// </summary>
	public class ContentInvokeBuilder : CodeGenBase
	{
		/// <summary>
		/// Returns a view for the specified queue network variable.
		/// </summary>
		public static global::System.CodeDom.CodeExpression BuildContentInvoke (SimulationCodeTypes ctx, ICeilOperator netVar)
		{
			// The generated call has the shape Queue.Content(netVar.Value).Invoke.Invoke(point),
			// so the queue is read at the current time point.
			global::System.CodeDom.CodeTypeReferenceExpression thisTypeRef = ctx.QueueModuleExpression ();
			// The rendered operand is expected to expose a Value property that holds the queue
			// itself.
			global::System.CodeDom.CodeExpression idExpr = new global::System.CodeDom.CodePropertyReferenceExpression (netVar.Render (ctx), "Value");
			// This names a parameter called "point", so the emitted code only compiles inside a
			// method that has such a parameter.
			global::System.CodeDom.CodeExpression point = new global::System.CodeDom.CodeArgumentReferenceExpression ("point");
			return
				new global::System.CodeDom.CodeMethodInvokeExpression (
					new global::System.CodeDom.CodePropertyReferenceExpression (
						new global::System.CodeDom.CodeMethodInvokeExpression (
							thisTypeRef,
							"Content",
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
	/// Generates the delayed state of the Content queue property.
	/// </summary>
	public class ContentCodeGen : DelayStateCodeGen
	{
		/// <summary>
		/// Returns the delayed value converted to a double.
		/// </summary>
		public static new global::System.CodeDom.CodeExpression GenerateDelayValue (SimulationCodeTypes ctx, DataUnit netVar)
		{
			// The stored value is an Int32, so it is widened to a double for numeric use.
			return ConvertHelper.ToDouble (RawContentExpression (ctx, netVar));
		}
		/// <summary>
		/// Returns the delayed value as it is.
		/// </summary>
		public static global::System.CodeDom.CodeExpression RawContentExpression (SimulationCodeTypes ctx, DataUnit netVar)
		{
			// The emitter type is not passed here, so the field lookup depends only on netVar.
			return DelayStateCodeGen.GenerateDelayValue (ctx, netVar);
		}
		/// <summary>
		/// Returns the delayed value converted to a boolean.
		/// </summary>
		public static global::System.CodeDom.CodeExpression WrappedContentExpression (SimulationCodeTypes ctx, DataUnit netVar)
		{
			// This is the same stored Int32 seen as a boolean, for conditions.
			return ConvertHelper.ToBoolean (RawContentExpression (ctx, netVar));
		}
		/// <summary>
		/// Adds the members that keep the delayed value.
		/// </summary>
		public static void AddContentMember (global::System.CodeDom.CodeTypeMemberCollection members,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// A new emitter is created on every call, and each one carries the Int32 type and
			// initial zero shown below.
			DelayStateCodeGen.AddDelayField (members, ctx, entity, netVar, new ContentEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that keep the delayed value.
		/// </summary>
		public static void AddContentStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// The field, statement, indexed, checked and update variants all delegate with the
			// same emitter, so the stored value is the same no matter which step emits it.
			DelayStateCodeGen.AddDelayStatement (methodBodyStmts, ctx, entity, netVar, new ContentEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that keep the delayed value at the specified index.
		/// </summary>
		public static void AddContentIndexedStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity,
			int netVarIndex, DataUnit netVar,
			Expression meas)
		{
			// netVarIndex is handed to the base generator unchanged, and no range check is made
			// here.
			DelayStateCodeGen.AddDelayStatementAt (methodBodyStmts, ctx, entity, netVarIndex, netVar, new ContentEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements of the delayed value through the base generator's unsupported variant.
		/// </summary>
		public static void AddContentCheckedStatement (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// The base generator decides what the unsupported variant emits.
			DelayStateCodeGen.AddDelayUnsupported (methodBodyStmts, ctx, entity, netVar, new ContentEmitter (netVar, meas));
		}
		/// <summary>
		/// Adds the statements that update the delayed value.
		/// </summary>
		public static void AddContentAssignment (global::System.CodeDom.CodeStatementCollection methodBodyStmts,
			SimulationCodeTypes ctx, CodeGenOptions entity, DataUnit netVar,
			Expression meas)
		{
			// The same emitter is used, so the update reads the current Content into the stored
			// field.
			DelayStateCodeGen.AddDelayUpdate (methodBodyStmts, ctx, entity, netVar, new ContentEmitter (netVar, meas));
		}
		/// <summary>
		/// Provides the Content value source.
		/// </summary>
		public class ContentEmitter : DelayStateCodeGen.DelayValueSource
		{
			private DataUnit netVarValue;
			private Expression measValue;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public ContentEmitter (DataUnit netVar, Expression meas)
			{
				this.netVarValue = netVar;
				this.measValue = meas;
			}

			/// <summary>
			/// Returns the type of the value.
			/// </summary>
			public override global::System.CodeDom.CodeTypeReference CreateTypeReference (SimulationCodeTypes ctx)
			{
				// Content is stored as an Int32, and that must match the converters above.
				return ctx.Int32Type ();
			}

			/// <summary>
			/// Returns the initial value.
			/// </summary>
			public override global::System.CodeDom.CodeExpression CreateInitialValue (SimulationCodeTypes ctx)
			{
				// The stored value starts at 0 before the first update.
				return new global::System.CodeDom.CodePrimitiveExpression (0);
			}

			/// <summary>
			/// Returns the updated value read from the queue.
			/// </summary>
			public override global::System.CodeDom.CodeExpression CreateUpdateValue (SimulationCodeTypes ctx)
			{
				// A non-null node means netVar has an indexed context, so the measure is built
				// with the node's parameters as indices.
				IExpressionNode node = this.netVarValue.GetContext ().GetLayer ();
				// When there is no node, args stays null and is never used.
				global::System.CodeDom.CodeExpression [] args = node != null ? node.Parameters () : null;
				ICeilOperator op = node != null
					? (ICeilOperator)this.measValue.CreateIndexedExpression (ctx, args)
					: (ICeilOperator)this.measValue.CreateExpression (ctx);
				// The chosen operator is wrapped into the Content invocation at "point".
				return ContentInvokeBuilder.BuildContentInvoke (ctx, op);
			}
		}
	}
}
