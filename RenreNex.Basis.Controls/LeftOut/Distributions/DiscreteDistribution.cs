using System.CodeDom;

using Analysis;
using CodeGeneration;
using CodeModel;
using CodeProviders;
using DiscreteValues;
using DistributionCore;
using Units;

namespace Distributions
{
	/// <summary>
	/// Represents the expression for the specified distribution.
	/// </summary>
	public class DiscreteDistribution : DistributionBase
	{
		/// <summary>
		/// Initializes a new instance of the DiscreteDistribution type.
		/// </summary>
		public DiscreteDistribution(EvaluationContext state, CompiledResult a) : base(state, a)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the DiscreteDistribution type.
		/// </summary>
		public DiscreteDistribution(CompiledResult a) : base(a)
		{
		}
		
		/// <summary>
		/// Resolve the expression in the specified context.
		/// </summary>
		public override ExpressionValue ResolveIn(EvaluationContext state)
		{
			// Resolving always turns the distribution into a value, whatever the kind of context.
			return new DiscreteValue(state, arg.Resolve(state));
		}
		
		/// <summary>
		/// Substitute the expression in the specified context.
		/// </summary>
		public override ExpressionValue SubstituteIn(EvaluationContext state)
		{
			// Only the default context turns the distribution into a value; any other kind keeps
			// it as a distribution over the substituted argument.
			if (state.GetKind() != ContextKind.Default)
			{
				return new DiscreteDistribution(state, arg.Substitute(state));
			}
			return new DiscreteValue(state, arg.Substitute(state));
		}
		
		/// <summary>
		/// Arrays are rejected; any other type is mapped to its discrete form.
		/// </summary>
		private ModelType InferType(ModelType t)
		{
			if (t.IsArray())
			{
				return TypeCheck.Failure;
			}
			return t.ToDiscrete();
		}
		
		private ModelType CheckType(ModelType t)
		{
			if (t.IsArray())
			{
				throw new TypeException(arg, "Cannot create a discrete array");
			}
			return t.ToDiscrete();
		}
		
		/// <summary>
		/// Try to infer the expression type.
		/// </summary>
		public override ValueKind ComputeResult()
		{
			ValueKind result = base.ComputeResult();
			// Keeps the shape computed by the base and replaces only the model type.
			return new ValueKind(InferType(result.GetModelType()), result.GetShape());
		}
		
		/// <summary>
		/// Infer the expression type or fail with an error.
		/// </summary>
		public override ValueKind ComputeCheckedResult()
		{
			ValueKind result = base.ComputeCheckedResult();
			return new ValueKind(CheckType(result.GetModelType()), result.GetShape());
		}
		
		/// <summary>
		/// Return the simulation code for the expression.
		/// </summary>
		public override string ToSimulationCode(string name)
		{
			return string.Format("simulation.Bind({0}, function(a) {{ return simulation.Return(TranslationOptionModule.Discrete(a)); }})",
			                     base.ToSimulationCode(name));
		}
		
		/// <summary>
		/// Return a C# code for the expression.
		/// </summary>
		public override ICodeProvider CreateExpression()
		{
			return new DiscreteExpression(this);
		}
		
		/// <summary>
		/// Return a C# code for the expression.
		/// </summary>
		/// <param name="args">The code expressions that represent arguments of the parameterized expression.</param>
		public override ICodeProvider CreateExpression(CodeExpression[] args)
		{
			return new DiscreteExpression(this, args);
		}
		
		/// <summary>
		/// Add the statements needed to compute the value at the specified stage.
		/// </summary>
		public override void EmitStatementsAt(CodeStatementCollection col, GenerationContext gen, int index)
		{
			// Only stage 0 emits statements; later stages add nothing for this expression.
			if (index == 0)
			{
				base.EmitStatementsAt(col, gen, index);
			}
		}
		
		/// <summary>
		/// Return a string that represents the expression.
		/// </summary>
		public override string ToString()
		{
			return string.Concat("discrete (", arg?.ToString(), ")");
		}
		
		/// <summary>
		/// Return the translation unit for the expression.
		/// </summary>
		public override CompiledResult GetSuccessor()
		{
			return new ModelTranslation.Discrete(arg);
		}
		
		/// <summary>
		/// Generates the code for the distribution.
		/// </summary>
		protected class DiscreteExpression : DistributionBase.DistributionCode
		{
			/// <summary>
			/// Initializes a new instance of the DiscreteExpression type.
			/// </summary>
			public DiscreteExpression(DiscreteDistribution distribution) : base(distribution)
			{
			}
			
			/// <summary>
			/// Initializes a new instance of the DiscreteExpression type.
			/// </summary>
			public DiscreteExpression(DiscreteDistribution distribution, CodeExpression[] args) : base(distribution, args)
			{
			}
			
			/// <summary>
			/// Build the first code expression.
			/// </summary>
			public override CodeExpression BuildFirstExpression()
			{
				// The true flag is passed to all three builders alike; changing one alone makes
				// them disagree.
				return CreateFirstExpression(true);
			}
			
			/// <summary>
			/// Build the second code expression.
			/// </summary>
			public override CodeExpression BuildSecondExpression()
			{
				return CreateSecondExpression(true);
			}
			
			/// <summary>
			/// Build the third code expression.
			/// </summary>
			public override CodeExpression BuildThirdExpression()
			{
				return CreateThirdExpression(true);
			}
		}
	}
}
