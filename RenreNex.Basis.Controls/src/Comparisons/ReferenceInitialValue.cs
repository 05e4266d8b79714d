using System.CodeDom;
using System.Diagnostics;
using App.Evaluation;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CacheMetricExpressions;
using CacheHoldingMetrics;
using Model;
using Random;

namespace Comparisons
{
	/// <summary>
	/// A reference initial value builder.
	/// </summary>
	public partial class ReferenceInitialValue : Expressions.UnaryComputationBase
	{
		/// <summary>
		/// Creates a new expression.
		/// </summary>
		public ReferenceInitialValue(Expression reference)
			: base(reference)
		{
		}

		/// <summary>
		/// Reinterprets all expressions in the specified evaluation context by the given rule.
		/// </summary>
		/// <param name="unit">The evaluation context of the transact space.</param>
		/// <returns>A new expression of the type Expression.</returns>
		public override Expression Derivative(DataUnit unit)
		{
			// Only transact space is expected here; the assertion reports a violation but does not
			// stop the rewrite.
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
			return new ReferenceInitialValue(source.Derivative(unit));
		}

		/// <summary>
		/// Transforms the evaluation context during processing of parent expressions before the child expression processing.
		/// </summary>
		/// <param name="unit">The evaluation context of the transact space.</param>
		/// <returns>A new expression of the type Expression.</returns>
		public override Expression Gradient(DataUnit unit)
		{
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
			return new ReferenceInitialValue(source.Gradient(unit));
		}

		/// <summary>
		/// Returns the script text of the expression.
		/// </summary>
		/// <param name="modelName">The name passed to the nested expression.</param>
		/// <returns>The script text.</returns>
		public override string Describe(string modelName)
		{
			// The script binds the reference as r and reads its initial value through
			// TranslationOptionModule.
			return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.ReferenceComputationInitialValue (r));\n}})", source.Describe(modelName));
		}

		/// <summary>
		/// Compiles the expression so that the evaluation model can run it when needed.
		/// </summary>
		/// <param name="codeTypes">The code types of the evaluation model.</param>
		/// <returns>The compiled expression.</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes codeTypes)
		{
			// The operand is passed unchanged; the generator compiles it itself, indexed when
			// arguments are given.
			return new ReferenceInitialValueExpression(source, codeTypes);
		}

		/// <summary>
		/// Compiles the expression so that the evaluation model can run it when needed.
		/// </summary>
		/// <param name="codeTypes">The code types of the evaluation model.</param>
		/// <param name="arguments">An array of code expressions.</param>
		/// <returns>The compiled expression.</returns>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes codeTypes, CodeExpression[] arguments)
		{
			return new ReferenceInitialValueExpression(source, codeTypes, arguments);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			return "init(ref(" + source + "))";
		}

		/// <summary>
		/// Generates the code of the initial value of a reference.
		/// </summary>
		protected partial class ReferenceInitialValueExpression : IRoundOperator, ICodeGenerator, ISqrtOperator, IMultiplyOperator, IRangeNode, IAbsOperator
		{
			private global::CacheMetricExpressions.IFloorOperator operand;
			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			/// <param name="reference">The reference expression.</param>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			public ReferenceInitialValueExpression(Expression reference, SimulationCodeTypes codeTypes)
			{
				// The cast requires the reference to compile to an IFloorOperator; any other
				// generator throws here.
				this.operand = ((IFloorOperator) reference.CreateExpression(codeTypes));
			}

			/// <summary>
			/// Creates a new instance of the class with the specified parameters.
			/// </summary>
			/// <param name="reference">The reference expression.</param>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			/// <param name="arguments">An array of code expressions.</param>
			public ReferenceInitialValueExpression(Expression reference, SimulationCodeTypes codeTypes, CodeExpression[] arguments)
			{
				this.operand = ((IFloorOperator) reference.CreateIndexedExpression(codeTypes, arguments));
			}

			/// <summary>
			/// Gets the initial value converted to a double value.
			/// </summary>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			/// <returns>The code expression.</returns>
			public virtual CodeExpression Render5(SimulationCodeTypes codeTypes)
			{
				// Every render method builds the same initial-value expression and differs only in
				// the conversion wrapped around it.
				return ConvertHelper.ToDouble(InitialValueCodeWriter.CreateInitialValue(codeTypes, operand));
			}

			/// <summary>
			/// Gets the initial value converted to an integer value.
			/// </summary>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			/// <returns>The code expression.</returns>
			public virtual CodeExpression RenderNegated(SimulationCodeTypes codeTypes)
			{
				// Integer rendering uses ConvertHelper.ToInt32 on the raw initial value; how
				// fractions are handled depends on that helper.
				return ConvertHelper.ToInt32(InitialValueCodeWriter.CreateInitialValue(codeTypes, operand));
			}

			/// <summary>
			/// Gets the initial value converted to a boolean value.
			/// </summary>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			/// <returns>The code expression.</returns>
			public virtual CodeExpression RenderAlt(SimulationCodeTypes codeTypes)
			{
				return ConvertHelper.ToBoolean(InitialValueCodeWriter.CreateInitialValue(codeTypes, operand));
			}

			/// <summary>
			/// Gets the initial value of the reference.
			/// </summary>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			/// <returns>The code expression.</returns>
			public virtual CodeExpression Render3(SimulationCodeTypes codeTypes)
			{
				// Render3, Render4, BuildDefaultCode and Render return the initial value
				// unconverted, so its type is whatever the reference holds.
				return InitialValueCodeWriter.CreateInitialValue(codeTypes, operand);
			}

			/// <summary>
			/// Gets the initial value of the reference.
			/// </summary>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			/// <returns>The code expression.</returns>
			public virtual CodeExpression Render4(SimulationCodeTypes codeTypes)
			{
				return InitialValueCodeWriter.CreateInitialValue(codeTypes, operand);
			}

			/// <summary>
			/// Gets the initial value of the reference.
			/// </summary>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			/// <returns>The code expression.</returns>
			public virtual CodeExpression GetPointerExpression(SimulationCodeTypes codeTypes)
			{
				return InitialValueCodeWriter.CreateInitialValue(codeTypes, operand);
			}

			/// <summary>
			/// Gets the initial value of the reference.
			/// </summary>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			/// <returns>The code expression.</returns>
			public virtual CodeExpression Render(SimulationCodeTypes codeTypes)
			{
				return InitialValueCodeWriter.CreateInitialValue(codeTypes, operand);
			}
		}
	}
}
