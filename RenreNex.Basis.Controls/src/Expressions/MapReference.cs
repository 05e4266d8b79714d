using System;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CacheMetricExpressions;
using CacheHoldingMetrics;

namespace Expressions
{
	/// <summary>
	/// Represents a state reference.
	/// </summary>
	public partial class MapReference : App.Expressions.SamplingTermBase
	{
		private global::CodeDomAdapters.Expression cachedExpression;
		private global::ModelGraph.DataUnit target;
		/// <summary>
		/// Creates a new state reference.
		/// </summary>
		public MapReference(DataUnit target)
		{
			// The cache is filled lazily on the first reference from another unit; see Derivative
			// and Gradient.
			this.target = target;
			cachedExpression = null;
		}

		/// <summary>
		/// Gets the type marker of the referenced unit.
		/// </summary>
		/// <returns>Data type specification object</returns>
		public override Marker Simplify()
		{
			return target.GetStyle();
		}

		/// <summary>
		/// Gets the type marker of the referenced unit.
		/// </summary>
		/// <returns>Data type specification object</returns>
		public override Marker Normalize()
		{
			return target.GetStyle();
		}

		/// <summary>
		/// Transforms all expressions in the specified evaluation context using the given rule.
		/// </summary>
		/// <param name="unit">The evaluation context.</param>
		/// <returns>A new expression of type Expression.</returns>
		public override Expression Derivative(DataUnit unit)
		{
			// References may not cross systems of equations; units are compared by scope identity.
			if (unit.GetScope() != target.GetScope())
			{
				throw new System.ArgumentException("The system of equations must be the same");
			}
			if (unit.GetUnitKey() == target.GetUnitKey())
			{
				// A null index on the target places no restriction; otherwise the target's index
				// must include the caller's index.
				if (target.GetContext().GetLayer() != null && !target.GetContext().GetLayer().Matches(unit.GetContext().GetLayer()))
				{
					throw new System.ArgumentException("The reference index is invalid");
				}
				// A self-reference reads the init unit. It is registered as an input so dependency
				// ordering sees it, and the node is redirected when it differs from the target.
				DataUnit initUnit = target.GetInitUnit();
				unit.GetInputs().Add(initUnit);
				if (initUnit != target)
				{
					return new MapReference(initUnit);
				}
				return this;
			}
			else
			{
				// The target's statements are fetched once and reused, so later changes to the
				// target's value are not seen by this node.
				if (cachedExpression == null)
				{
					cachedExpression = target.GetValue().GetStatements();
				}
				return cachedExpression.Derivative(unit);
			}
		}

		/// <summary>
		/// Transforms the specified evaluation context one time during processing a parent expression before the child expression processing.
		/// </summary>
		/// <returns>Transformation of the evaluation context</returns>
		public override Expression Gradient(DataUnit unit)
		{
			if (unit.GetScope() != target.GetScope())
			{
				throw new System.ArgumentException("The system of equations must be the same");
			}
			if (unit.GetUnitKey() == target.GetUnitKey())
			{
				if (target.GetContext().GetLayer() != null && !target.GetContext().GetLayer().Matches(unit.GetContext().GetLayer()))
				{
					throw new System.ArgumentException("The reference index is invalid");
				}
				// Unlike Derivative, Gradient registers the target itself, not its init unit, and
				// keeps this node.
				unit.GetInputs().Add(target);
				return this;
			}
			else
			{
				if (cachedExpression == null)
				{
					cachedExpression = target.GetValue().GetStatements();
				}
				return cachedExpression.Gradient(unit);
			}
		}

		/// <summary>
		/// Returns the script text that reads the referenced state from the map.
		/// </summary>
		/// <param name="modelName">The name of the model that holds the map.</param>
		/// <returns>The script text.</returns>
		public override string Describe(string modelName)
		{
			// The script reads the state from the model's map by the target's id.
			return string.Format("{0}.get_Map().eval().get_Item({1})", modelName, target.GetId());
		}

		/// <summary>
		/// Compiles the expression so that the evaluation model can run it when needed.
		/// </summary>
		/// <param name="codeTypes">The code types of the evaluation model.</param>
		/// <returns>The compiled expression that can be run when needed by the evaluation model.</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes codeTypes)
		{
			// Compilation bypasses the reference and inlines the target's own computation.
			return target.GetValue().CreateExpression(codeTypes);
		}

		/// <summary>
		/// Compiles the expression so that the evaluation model can run it when needed.
		/// </summary>
		/// <param name="codeTypes">The code types of the evaluation model.</param>
		/// <param name="arguments">An array of code expressions.</param>
		/// <returns>The compiled expression.</returns>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes codeTypes, System.CodeDom.CodeExpression[] arguments)
		{
			return target.GetValue().CreateIndexedExpression(codeTypes, arguments);
		}

		/// <summary>
		/// Returns the optional double value of the referenced computation.
		/// </summary>
		/// <returns>A nullable double.</returns>
		public override double? AsNullableDouble()
		{
			// Constant folding defers to the target's value; null means no constant is known.
			return target.GetValue().GetWeightOrNull();
		}

		/// <summary>
		/// Returns the optional integer value of the referenced computation.
		/// </summary>
		/// <returns>A nullable integer.</returns>
		public override int? AsNullableInt32()
		{
			return target.GetValue().GetDepthOrNull();
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			return target.Describe();
		}
	}
}
