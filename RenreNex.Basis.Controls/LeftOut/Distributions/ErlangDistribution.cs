using System.CodeDom;

using Analysis;
using App.Expressions;
using CodeGeneration;
using CodeModel;
using CodeProviders;
using Core;
using Units;

namespace Distributions
{
	/// <summary>
	/// Represents the expression for the specified distribution.
	/// </summary>
	public class ErlangDistribution : ContinuousBlock
	{
		private CompiledResult arg1;
		private CompiledResult arg2;
		
		/// <summary>
		/// Initializes a new instance of the ErlangDistribution type.
		/// </summary>
		protected ErlangDistribution(EvaluationContext state, CompiledResult arg1, CompiledResult arg2, CompiledResult arg3) : base(state, arg3)
		{
			this.arg1 = arg1;
			this.arg2 = arg2;
		}
		
		/// <summary>
		/// Initializes a new instance of the ErlangDistribution type.
		/// </summary>
		public ErlangDistribution(CompiledResult arg1, CompiledResult arg2)
		{
			this.arg1 = arg1;
			this.arg2 = arg2;
		}
		
		/// <summary>
		/// Initializes a new instance of the ErlangDistribution type.
		/// </summary>
		public ErlangDistribution(CompiledResult arg1, CompiledResult arg2, CompiledResult arg3) : base(arg3)
		{
			this.arg1 = arg1;
			this.arg2 = arg2;
		}
		
		/// <summary>
		/// Resolve the expression in the specified context.
		/// </summary>
		public override ExpressionValue ResolveIn(EvaluationContext state)
		{
			// Resolving the init argument substitutes it rather than resolving it, unlike the two
			// main arguments.
			CompiledResult arg1 = this.arg1.Resolve(state);
			CompiledResult arg2 = this.arg2.Resolve(state);
			CompiledResult arg3 = null;
			if (initArg != null) {
				arg3 = initArg.Substitute(state);
			}
			return new ErlangDistribution(state, arg1, arg2, arg3);
		}
		
		/// <summary>
		/// Substitute the expression in the specified context.
		/// </summary>
		public override ExpressionValue SubstituteIn(EvaluationContext state)
		{
			CompiledResult arg1 = this.arg1.Substitute(state);
			CompiledResult arg2 = this.arg2.Substitute(state);
			CompiledResult arg3 = null;
			if (initArg != null) {
				arg3 = initArg.Substitute(state);
			}
			return new ErlangDistribution(state, arg1, arg2, arg3);
		}
		
		/// <summary>
		/// Try to infer the expression type.
		/// </summary>
		public override ValueKind ComputeResult()
		{
			// Both arguments must be scalar before the base checks the rest.
			if (!arg1.GetResult().IsScalar()) {
				return ValueKind.Failure;
			}
			if (!arg2.GetResult().IsScalar()) {
				return ValueKind.Failure;
			}
			return base.ComputeResult();
		}
		
		/// <summary>
		/// Infer the expression type or fail with an error.
		/// </summary>
		public override ValueKind ComputeCheckedResult()
		{
			if (!arg1.GetCheckedResult().IsScalar()) {
				throw new TypeException(arg1, "The argument must be a scalar expression");
			}
			if (!arg2.GetCheckedResult().IsScalar()) {
				throw new TypeException(arg2, "The argument must be a scalar expression");
			}
			return base.ComputeCheckedResult();
		}
		
		/// <summary>
		/// Return the simulation code for the expression.
		/// </summary>
		public override string ToSimulationCode(string name)
		{
			// The names m1 and m2 in this template must match those used in CreateReturnCode.
			return string.Format("simulation.Bind({0}, function(m1) {{ return simulation.Bind({1}, function(m2) {{ return {2}; }}); }})",
			                     arg1.GetSimulationCode(name),
			                     arg2.GetSimulationCode(name),
			                     CreateReturnCode());
		}
		
		private string CreateReturnCode()
		{
			return "simulation.Return(TranslationOptionModule.Erlang(m1, m2))";
		}
		
		/// <summary>
		/// Return a C# code for the expression.
		/// </summary>
		public override ICodeProvider CreateExpression()
		{
			return new ErlangDistributionExpression(this);
		}
		
		/// <summary>
		/// Return a C# code for the expression.
		/// </summary>
		/// <param name="args">The code expressions that represent arguments of the parameterized expression.</param>
		public override ICodeProvider CreateExpression(CodeExpression[] args)
		{
			return new ErlangDistributionExpression(this, args);
		}
		
		/// <summary>
		/// Add the members needed by the expression.
		/// </summary>
		public override void EmitMembers(CodeTypeMemberCollection col, GenerationContext gen)
		{
			ErlangCode.EmitMembers(col, gen, context, arg1, arg2, initArg);
		}
		
		/// <summary>
		/// Add the statements needed to compute the value.
		/// </summary>
		public override void EmitStatements(CodeStatementCollection col, GenerationContext gen)
		{
			ErlangCode.EmitStatements(col, gen, context, arg1, arg2, initArg);
		}
		
		/// <summary>
		/// Add the statements needed to compute the value at the specified stage.
		/// </summary>
		public override void EmitStatementsAt(CodeStatementCollection col, GenerationContext gen, int index)
		{
			ErlangCode.EmitStatementsAt(col, gen, index, context, arg1, arg2, initArg);
		}
		
		/// <summary>
		/// Add the initialization statements.
		/// </summary>
		public override void EmitInitStatements(CodeStatementCollection col, GenerationContext gen)
		{
			ErlangCode.EmitInitStatements(col, gen, context, arg1, arg2, initArg);
		}
		
		/// <summary>
		/// Add the final statements.
		/// </summary>
		public override void EmitFinalStatements(CodeStatementCollection col, GenerationContext gen)
		{
			ErlangCode.EmitFinalStatements(col, gen, context, arg1, arg2, initArg);
		}
		
		/// <summary>
		/// Return a string that represents the expression.
		/// </summary>
		public override string ToString()
		{
			string args;
			// The init argument is shown only when one was given.
			if (initArg != null) {
				args = string.Concat("(", arg1?.ToString(), ", ", arg2?.ToString(), ", ", initArg?.ToString(), ")");
			} else {
				args = string.Concat("(", arg1?.ToString(), ", ", arg2?.ToString(), ")");
			}
			// The prefix tells the contexts apart: none, initial, nested and plain; a nested
			// context shows the outer context's id.
			if (context == null) {
				return string.Concat("erlang ", args);
			}
			if (context.IsInitial()) {
				return string.Concat("init (erlang:", context.GetId().ToString(), " ", args, ")");
			}
			if (context.IsNested()) {
				return string.Concat("erlang:", context.GetOuter().GetId().ToString(), " ", args);
			}
			return string.Concat("erlang:", context.GetId().ToString(), " ", args);
		}
		
		/// <summary>
		/// Generates the code for the distribution.
		/// </summary>
		protected class ErlangDistributionExpression : CodeExpressionBase, INumericCode, ICodeProvider
		{
			private ErlangDistribution owner;
			private CodeExpression[] args;
			
			/// <summary>
			/// Initializes a new instance of the ErlangDistributionExpression type.
			/// </summary>
			public ErlangDistributionExpression(ErlangDistribution owner) : this(owner, null)
			{
			}
			
			/// <summary>
			/// Initializes a new instance of the ErlangDistributionExpression type.
			/// </summary>
			public ErlangDistributionExpression(ErlangDistribution owner, CodeExpression[] args)
			{
				this.owner = owner;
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
				if (!IsIndexed()) {
					return ErlangCode.BuildPrimaryExpression(owner.context);
				}
				return ErlangCode.BuildPrimaryExpression(args, owner.context);
			}
			
			/// <summary>
			/// Build the secondary code expression.
			/// </summary>
			public virtual CodeExpression BuildSecondaryExpression()
			{
				if (!IsIndexed()) {
					return ErlangCode.BuildSecondaryExpression(owner.context);
				}
				return ErlangCode.BuildSecondaryExpression(args, owner.context);
			}
			
			/// <summary>
			/// Build the tertiary code expression.
			/// </summary>
			public virtual CodeExpression BuildTertiaryExpression()
			{
				if (!IsIndexed()) {
					return ErlangCode.BuildTertiaryExpression(owner.context);
				}
				return ErlangCode.BuildTertiaryExpression(args, owner.context);
			}
			
			/// <summary>
			/// Build the code expression that takes the initial value.
			/// </summary>
			public virtual CodeExpression BuildWithInitExpression()
			{
				if (!IsIndexed()) {
					return ErlangCode.BuildWithInitExpression(owner.context);
				}
				return ErlangCode.BuildWithInitExpression(args, owner.context);
			}
		}
	}
}
