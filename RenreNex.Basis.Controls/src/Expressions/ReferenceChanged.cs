using System;
using System.Diagnostics;
using System.CodeDom;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CacheMetricExpressions;
using CacheHoldingMetrics;
using Model;
using Random;

namespace Expressions
{
	/// <summary>
	/// Represents a boolean expression that checks whether the reference has just been changed in the referenced
	/// computations, either within the block or discrete event computations.
	/// </summary>
	public partial class ReferenceChanged : App.Expressions.SamplingTermBase
	{
		private global::CodeDomAdapters.Expression reference;
		/// <summary>
		/// Creates a new expression of the type <see cref="ReferenceChanged"/>.
		/// </summary>
		/// <param name="reference">The reference expression.</param>
		public ReferenceChanged(Expression reference)
		{
			// The argument is checked to be a reference only during type inference, not at
			// construction.
			this.reference = reference;
		}

		/// <summary>
		/// Reinterprets all expressions in the specified evaluation context by the given rule.
		/// </summary>
		/// <param name="unit">The evaluation context of the transact space.</param>
		/// <returns>A new expression of the type <see cref="Expression"/>.</returns>
		public override Expression Derivative(DataUnit unit)
		{
			// Only valid in transact space; ReferenceChangedFunction routes the other spaces to
			// other nodes before this is reached.
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
			// Derivative drops the reference entirely and yields a default expression, unlike
			// Gradient, which keeps it.
			return new App.Evaluation.EmptyBlockTerm().Derivative(unit);
		}

		/// <summary>
		/// Transforms the evaluation context during processing of parent expressions before the child expression processing.
		/// </summary>
		/// <param name="unit">The evaluation context of the transact space.</param>
		/// <returns>A new expression of the type <see cref="Expression"/>.</returns>
		public override Expression Gradient(DataUnit unit)
		{
			Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
			return new ReferenceChanged(reference.Gradient(unit));
		}

		/// <summary>
		/// Gets the type marker of the expression, falling back to a default marker when the argument is not a reference.
		/// </summary>
		/// <returns>The data type specification.</returns>
		public override Marker Simplify()
		{
			// Only a reference-typed argument gives the ranged optional type; anything else falls
			// back to Marker.Tertiary so lenient inference can go on.
			if (TypeMask.IsAsync(reference.Simplify().Options()))
			{
				return new Marker(TypeMask.RangedOptional);
			}
			else
			{
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// Gets the type marker of the expression, throwing when the argument is not a reference.
		/// </summary>
		/// <returns>The data type specification.</returns>
		public override Marker Normalize()
		{
			// Strict counterpart of Simplify: a non-reference argument is an error attributed to
			// the argument term.
			if (TypeMask.IsAsync(reference.Normalize().Options()))
			{
				return new Marker(TypeMask.RangedOptional);
			}
			else
			{
				throw new InvalidTermException(reference, "Expected the reference entity");
			}
		}

		/// <summary>
		/// Returns the script text of the expression.
		/// </summary>
		/// <param name="modelName">The name passed to the nested expression.</param>
		/// <returns>The script text.</returns>
		public override string Describe(string modelName)
		{
			// The script binds the reference as r and returns whether its computation just
			// changed.
			return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.ReferenceComputationChangedBlockExpression (r));\n}})", reference.Describe(modelName));
		}

		/// <summary>
		/// Compiles the expression so that the evaluation model can run it when needed.
		/// </summary>
		/// <param name="codeTypes">The code types of the evaluation model.</param>
		/// <returns>The compiled expression.</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes codeTypes)
		{
			return new ReferenceChangedExpression(this, codeTypes);
		}

		/// <summary>
		/// Compiles the expression so that the evaluation model can run it when needed.
		/// </summary>
		/// <param name="codeTypes">The code types of the evaluation model.</param>
		/// <param name="arguments">An array of code expressions.</param>
		/// <returns>The compiled expression.</returns>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes codeTypes, CodeExpression[] arguments)
		{
			return new ReferenceChangedExpression(this, codeTypes, arguments);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			return "Ref.changed(" + reference + ")";
		}

		/// <summary>
		/// Generates the code that checks whether the reference has just been changed.
		/// </summary>
		protected class ReferenceChangedExpression : ExpressionBase, ICodeGenerator
		{
			private global::CacheMetricExpressions.IFloorOperator Operand;
			/// <summary>
			/// Creates an instance of the class for the specified owner.
			/// </summary>
			/// <param name="owner">The owning expression.</param>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			public ReferenceChangedExpression(ReferenceChanged owner, SimulationCodeTypes codeTypes)
			{
				// The cast assumes a reference compiles to an IFloorOperator; any other generator
				// fails here with InvalidCastException.
				this.Operand = ((IFloorOperator) owner.reference.CreateExpression(codeTypes));
			}

			/// <summary>
			/// Creates an instance of the class for the specified owner and arguments.
			/// </summary>
			/// <param name="owner">The owning expression.</param>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			/// <param name="arguments">An array of code expressions.</param>
			public ReferenceChangedExpression(ReferenceChanged owner, SimulationCodeTypes codeTypes, CodeExpression[] arguments)
			{
				this.Operand = ((IFloorOperator) owner.reference.CreateIndexedExpression(codeTypes, arguments));
			}

			/// <summary>
			/// Gets the code expression that checks the reference change.
			/// </summary>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			/// <returns>The code expression.</returns>
			public virtual CodeExpression GetPlainExpression(SimulationCodeTypes codeTypes)
			{
				return CacheHoldingMetrics.ChangedMapLazyCode.BuildChangedMapLazyExpression(codeTypes, Operand);
			}
		}
	}
}
