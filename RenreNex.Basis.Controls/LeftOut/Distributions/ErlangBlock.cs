using System.CodeDom;
using System.Diagnostics;

using Analysis;
using App.Expressions;
using CodeGeneration;
using CodeModel;
using CodeProviders;
using Core;
using DistributionCore;
using Units;

namespace Distributions
{
	/// <summary>
	/// Represents the expression for the specified block.
	/// </summary>
	public class ErlangBlock : TaskUnit
	{
		private CompiledResult lambdaArg;
		private CompiledResult kArg;
		
		/// <summary>
		/// Initializes a new instance of the ErlangBlock type.
		/// </summary>
		protected ErlangBlock(EvaluationContext state, CompiledResult lambdaArg, CompiledResult kArg) : base(state)
		{
			this.lambdaArg = lambdaArg;
			this.kArg = kArg;
		}
		
		/// <summary>
		/// Initializes a new instance of the ErlangBlock type.
		/// </summary>
		public ErlangBlock(CompiledResult lambdaArg, CompiledResult kArg)
		{
			this.lambdaArg = lambdaArg;
			this.kArg = kArg;
		}
		
		/// <summary>
		/// Resolve the expression in the specified context.
		/// </summary>
		public override ExpressionValue ResolveIn(EvaluationContext state)
		{
			// This block is only valid in a transact space; the assertion reports the breach but
			// does not stop it.
			Trace.Assert(state.GetSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");
			return new ErlangBlock(state, lambdaArg.Resolve(state), kArg.Resolve(state));
		}
		
		/// <summary>
		/// Substitute the expression in the specified context.
		/// </summary>
		public override ExpressionValue SubstituteIn(EvaluationContext state)
		{
			Trace.Assert(state.GetSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");
			return new ErlangBlock(state, lambdaArg.Substitute(state), kArg.Substitute(state));
		}
		
		/// <summary>
		/// Try to infer the expression type.
		/// </summary>
		public override ValueKind ComputeResult()
		{
			// Each argument must be scalar; the first one found not scalar decides the failure.
			if (!lambdaArg.GetResult().IsScalar())
			{
				return ValueKind.Failure;
			}
			if (!kArg.GetResult().IsScalar())
			{
				return ValueKind.Failure;
			}
			return new ValueKind(ModelType.RandomBlock);
		}
		
		/// <summary>
		/// Infer the expression type or fail with an error.
		/// </summary>
		public override ValueKind ComputeCheckedResult()
		{
			if (!lambdaArg.GetCheckedResult().IsScalar())
			{
				throw new TypeException(lambdaArg, "The argument must be a scalar expression");
			}
			if (!kArg.GetCheckedResult().IsScalar())
			{
				throw new TypeException(kArg, "The argument must be a scalar expression");
			}
			return new ValueKind(ModelType.RandomBlock);
		}
		
		/// <summary>
		/// Return the simulation code for the expression.
		/// </summary>
		public override string ToSimulationCode(string name)
		{
			// The names a and b in this template must match those used in CreateReturnCode.
			return string.Format("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})",
			                     lambdaArg.GetSimulationCode(name),
			                     kArg.GetSimulationCode(name),
			                     CreateReturnCode());
		}
		
		private string CreateReturnCode()
		{
			return "simulation.Return(TranslationOptionModule.ErlangBlockExpression(a, b))";
		}
		
		/// <summary>
		/// Return a C# code for the expression.
		/// </summary>
		public override ICodeProvider CreateExpression()
		{
			return new ErlangBlockExpression(this);
		}
		
		/// <summary>
		/// Return a C# code for the expression.
		/// </summary>
		/// <param name="args">The code expressions that represent arguments of the parameterized expression.</param>
		public override ICodeProvider CreateExpression(CodeExpression[] args)
		{
			return new ErlangBlockExpression(this, args);
		}
		
		/// <summary>
		/// Add the members needed by the expression.
		/// </summary>
		public override void EmitMembers(CodeTypeMemberCollection col, GenerationContext gen)
		{
			ErlangBlockCode.EmitMembers(col, gen, context, lambdaArg, kArg);
		}
		
		/// <summary>
		/// Add the statements needed to compute the value.
		/// </summary>
		public override void EmitStatements(CodeStatementCollection col, GenerationContext gen)
		{
			ErlangBlockCode.EmitStatements(col, gen, context, lambdaArg, kArg);
		}
		
		/// <summary>
		/// Add the statements needed to compute the value at the specified stage.
		/// </summary>
		public override void EmitStatementsAt(CodeStatementCollection col, GenerationContext gen, int index)
		{
			ErlangBlockCode.EmitStatementsAt(col, gen, index, context, lambdaArg, kArg);
		}
		
		/// <summary>
		/// Add the initialization statements.
		/// </summary>
		public override void EmitInitStatements(CodeStatementCollection col, GenerationContext gen)
		{
			ErlangBlockCode.EmitInitStatements(col, gen, context, lambdaArg, kArg);
		}
		
		/// <summary>
		/// Add the final statements.
		/// </summary>
		public override void EmitFinalStatements(CodeStatementCollection col, GenerationContext gen)
		{
			ErlangBlockCode.EmitFinalStatements(col, gen, context, lambdaArg, kArg);
		}
		
		/// <summary>
		/// Return the translation unit for the expression.
		/// </summary>
		public override CompiledResult GetSuccessor()
		{
			return new ErlangBlockUnit(lambdaArg, kArg);
		}
		
		/// <summary>
		/// Return a string that represents the expression.
		/// </summary>
		public override string ToString()
		{
			return string.Format("erlang({0}, {1})", lambdaArg, kArg);
		}
		
		/// <summary>
		/// Generates the code for the block.
		/// </summary>
		protected class ErlangBlockExpression : CodeExpressionBase, INumericCode, ICodeProvider
		{
			private ErlangBlock owner;
			private CompiledResult lambdaArg;
			private CompiledResult kArg;
			private CodeExpression[] args;
			
			/// <summary>
			/// Initializes a new instance of the ErlangBlockExpression type.
			/// </summary>
			public ErlangBlockExpression(ErlangBlock owner) : this(owner, null)
			{
			}
			
			/// <summary>
			/// Initializes a new instance of the ErlangBlockExpression type.
			/// </summary>
			public ErlangBlockExpression(ErlangBlock owner, CodeExpression[] args)
			{
				this.owner = owner;
				this.lambdaArg = owner.lambdaArg;
				this.kArg = owner.kArg;
				this.args = args;
			}
			
			/// <summary>
			/// Indexed only when arguments were passed and the space has an indexer; arguments
			/// without an indexer are ignored.
			/// </summary>
			private bool IsIndexed()
			{
				return args != null && owner.context.GetSpace().GetIndexer() != null;
			}
			
			/// <summary>
			/// Build the primary code expression.
			/// </summary>
			public virtual CodeExpression BuildPrimaryExpression()
			{
				return ErlangBlockCode.BuildPrimaryExpression(owner.context, lambdaArg, kArg);
			}
			
			/// <summary>
			/// Build the secondary code expression.
			/// </summary>
			public virtual CodeExpression BuildSecondaryExpression()
			{
				return ErlangBlockCode.BuildSecondaryExpression(owner.context, lambdaArg, kArg);
			}
			
			/// <summary>
			/// Build the tertiary code expression.
			/// </summary>
			public virtual CodeExpression BuildTertiaryExpression()
			{
				return ErlangBlockCode.BuildTertiaryExpression(owner.context, lambdaArg, kArg);
			}
			
			/// <summary>
			/// Build the code expression that takes the initial value.
			/// </summary>
			public virtual CodeExpression BuildWithInitExpression()
			{
				if (!IsIndexed())
				{
					return ErlangBlockCode.BuildWithInitExpression(owner.context);
				}
				return ErlangBlockCode.BuildWithInitExpression(args, owner.context);
			}
		}
	}
}
