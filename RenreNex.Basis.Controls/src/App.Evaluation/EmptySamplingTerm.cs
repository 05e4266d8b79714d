using System.CodeDom;

using App.Expressions;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// Defines the empty sampling statistics.
	/// </summary>
	public class EmptySamplingTerm : SamplingTermBase
	{
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public EmptySamplingTerm()
		{
		}

		/// <summary>
		/// Provides 'at time' translation.
		/// </summary>
		public override Expression Derivative(DataUnit unit)
		{
			// Empty statistics need no translation and are returned as they are in both modes.
			return this;
		}

		/// <summary>
		/// Provides 'start' translation.
		/// </summary>
		public override Expression Gradient(DataUnit unit)
		{
			return this;
		}

		/// <summary>
		/// Returns Qualeto expression.
		/// </summary>
		public override string Describe(string indent)
		{
			// The statistics are the empty int sampling statistics, not double ones; this must
			// match the Render3 output and the ToString text.
			return "simulation.Return(TranslationOptionModule.FromIntSamplingStats(SamplingStatsModule.EmptyInt32s))";
		}

		/// <summary>
		/// Returns an 'at time' dependency.
		/// </summary>
		public override Marker Simplify()
		{
			// Both dependency kinds report the same WeakNested marker.
			return new Marker(TypeMask.WeakNested);
		}

		/// <summary>
		/// Returns a 'start' dependency.
		/// </summary>
		public override Marker Normalize()
		{
			return new Marker(TypeMask.WeakNested);
		}

		/// <summary>
		/// Returns the code that contains the expression value.
		/// </summary>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			return new EmptySamplingTerm.EmptySamplingCodeGenerator(this);
		}

		/// <summary>
		/// Returns the code that contains the expression value.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] arguments)
		{
			// The arguments are ignored because the value takes no inputs.
			return new EmptySamplingTerm.EmptySamplingCodeGenerator(this);
		}
    
		/// <summary>
		/// Prints the representation of the value.
		/// </summary>
		public override string ToString()
		{
			return "IntSamplingStats.empty";
		}
		
		/// <summary>
		/// Represents the code that contains the constant value.
		/// </summary>
		protected class EmptySamplingCodeGenerator : ISqrtOperator, ICodeGenerator
		{
			/// <summary>
			/// Initializes a new instance for the specified constant.
			/// </summary>
			public EmptySamplingCodeGenerator(EmptySamplingTerm owner)
			{
			}
			
			/// <summary>
			/// Gets the code that contains the empty statistics.
			/// </summary>
			public virtual CodeExpression Render3(SimulationCodeTypes types)
			{
				// This references the same EmptyInt32s member that ToSourceCode names in its text.
				return new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(global::Simulation.Qualeto.SamplingStatsModule)), "EmptyInt32s");
			}
		}
	}
}
