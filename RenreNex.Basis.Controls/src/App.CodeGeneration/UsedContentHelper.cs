using System.CodeDom;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;
using Model;

namespace App.CodeGeneration
{
	/// <summary>
	/// Represents a translator of the methods for computation expression 'queue'.
	/// </summary>
	public class UsedContentHelper : DelayStateCodeGen
	{
		/// <summary>
		/// Get the delayed value converted to a double.
		/// </summary>
		public static new CodeExpression GenerateDelayValue(
			SimulationCodeTypes context,
			DataUnit parameter)
		{
			// The stored integer is widened to double for numeric use; for example a stored
			// content of 5 reads as 5.0.
			return ConvertHelper.ToDouble(CreateReference(context, parameter));
		}

		/// <summary>
		/// Get the raw expression of the delayed value.
		/// </summary>
		public static CodeExpression CreateReference(
			SimulationCodeTypes context,
			DataUnit parameter)
		{
			// Raw access returns the integer field itself, with no conversion, for callers that
			// need the exact type.
			return DelayStateCodeGen.GenerateDelayValue(context, parameter);
		}

		/// <summary>
		/// Get the delayed value converted to a boolean.
		/// </summary>
		public static CodeExpression CreateTracked(
			SimulationCodeTypes context,
			DataUnit parameter)
		{
			// Boolean view of the same stored integer; which integers map to true is decided by
			// ConvertHelper.
			return ConvertHelper.ToBoolean(CreateReference(context, parameter));
		}

		/// <summary>
		/// Translate the corresponding qualeto method.
		/// </summary>
		public static void AddMembers(
			CodeTypeMemberCollection containerMembers,
			SimulationCodeTypes context,
			CodeGenOptions options,
			DataUnit parameter,
			Expression expression)
		{
			// Each call builds a fresh handler, so the field, the statements and the update for
			// the same parameter must all agree on the type and initial value the handler reports.
			DelayStateCodeGen.AddDelayField(
				containerMembers,
				context,
				options,
				parameter,
				new UsedContentHandler(parameter, expression));
		}

		/// <summary>
		/// Translate the corresponding qualeto method.
		/// </summary>
		public static void AddStatements(
			CodeStatementCollection statements,
			SimulationCodeTypes context,
			CodeGenOptions options,
			DataUnit parameter,
			Expression expression)
		{
			// The same handler type is used in every Add method so the declared field and the
			// statement writing it share one type.
			DelayStateCodeGen.AddDelayStatement(
				statements,
				context,
				options,
				parameter,
				new UsedContentHandler(parameter, expression));
		}

		/// <summary>
		/// Translate the corresponding qualeto method.
		/// </summary>
		public static void AddIndexedStatements(
			CodeStatementCollection statements,
			SimulationCodeTypes context,
			CodeGenOptions options,
			int arity,
			DataUnit parameter,
			Expression expression)
		{
			// The arity is passed through to the base generator, which places the statement for an
			// indexed parameter.
			DelayStateCodeGen.AddDelayStatementAt(
				statements,
				context,
				options,
				arity,
				parameter,
				new UsedContentHandler(parameter, expression));
		}

		/// <summary>
		/// Translate the corresponding qualeto method.
		/// </summary>
		public static void AddGuardedStatements(
			CodeStatementCollection statements,
			SimulationCodeTypes context,
			CodeGenOptions options,
			DataUnit parameter,
			Expression expression)
		{
			// Delegates to the base generator for the guarded case; this helper adds nothing of
			// its own there.
			DelayStateCodeGen.AddDelayUnsupported(
				statements,
				context,
				options,
				parameter,
				new UsedContentHandler(parameter, expression));
		}

		/// <summary>
		/// Translate the corresponding qualeto method.
		/// </summary>
		public static void AddTrackedStatements(
			CodeStatementCollection statements,
			SimulationCodeTypes context,
			CodeGenOptions options,
			DataUnit parameter,
			Expression expression)
		{
			// Tracked statements update the delayed field with the value from CreateUpdateValue.
			DelayStateCodeGen.AddDelayUpdate(
				statements,
				context,
				options,
				parameter,
				new UsedContentHandler(parameter, expression));
		}

		/// <summary>
		/// Represents a function translation.
		/// </summary>
		public class UsedContentHandler : DelayStateCodeGen.DelayValueSource
		{
			/// <summary>
			/// The data unit whose context decides whether the update expression is indexed.
			/// </summary>
			DataUnit parameter;

			/// <summary>
			/// The source expression that must render to a ValueWrapper; the casts in
			/// CreateUpdateValue depend on it.
			/// </summary>
			Expression expression;

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			public UsedContentHandler(
				DataUnit parameter,
				Expression expression)
			{
				this.parameter = parameter;
				this.expression = expression;
			}

			/// <summary>
			/// Get the return type.
			/// </summary>
			public override System.CodeDom.CodeTypeReference CreateTypeReference(SimulationCodeTypes context)
			{
				// The field is declared as Int32, so the initial value and the update must both be
				// integers.
				return context.Int32Type();
			}

			/// <summary>
			/// Get the initial value.
			/// </summary>
			public override System.CodeDom.CodeExpression CreateInitialValue(SimulationCodeTypes context)
			{
				// Reads taken before the first update return 0.
				return new CodePrimitiveExpression(0);
			}

			/// <summary>
			/// Return the code expression for the updated value.
			/// </summary>
			public override CodeExpression CreateUpdateValue(SimulationCodeTypes context)
			{
				// A non-null parameter means the value is indexed and needs its external
				// arguments.
				IExpressionNode param = parameter.GetContext().GetLayer();
				// extArgs stays null when there is no parameter; it is only used on the indexed
				// branch.
				CodeExpression[] extArgs = param != null ? param.Parameters() : null;
				CodeTypeReferenceExpression contextRef = context.StorageModuleExpression();
				// Both branches cast through object to ValueWrapper, so an expression that renders
				// anything else fails at generation time with an invalid cast.
				CodeExpression queueTimeSignal = new CodePropertyReferenceExpression(
					param != null ? 
						((ValueWrapper)(object)this.expression.CreateIndexedExpression(context, extArgs)).Ref(context) :
						((ValueWrapper)(object)this.expression.CreateExpression(context)).Ref(context), "Value");
				// The update expression also needs an argument named point in the generated
				// method.
				CodeExpression point = new CodeArgumentReferenceExpression("point");
				return
					new CodeMethodInvokeExpression(
						new CodePropertyReferenceExpression(
							new CodeMethodInvokeExpression(
								contextRef,
								"UsedContent",
								queueTimeSignal),
							"Invoke"),
						"Invoke",
						point);
			}
		}
	}
}
