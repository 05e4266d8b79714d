using System.CodeDom;

using Core;
using Values;
using Nodes;
using Building;
using CodeGen;
using Functions;
using BlockComputations;

namespace Translation.Expressions
{
	/// <summary>
	/// Represents a normal distribution: normalParam (mu, nu).
	/// </summary>
	public class NormalParamTranslation : SpaceScopedExpression
	{
		private Operand mu;
		private Operand nu;
		/// <summary>
		/// Always null; it is passed to the emitters only to match the shared signatures.
		/// </summary>
		private Operand extra;

		/// <summary>
		/// Models a normal distribution.
		/// </summary>
		/// <param name="parent">The parent context.</param>
		/// <param name="mu">The mu parameter.</param>
		/// <param name="nu">The nu parameter.</param>
		protected NormalParamTranslation(
			EvalContext parent,
			Operand mu,
			Operand nu)
			: base(parent)
		{
			this.mu = mu;
			this.nu = nu;
			this.extra = null;
		}

		/// <summary>
		/// Models a normal distribution.
		/// </summary>
		/// <param name="mu">The mu parameter.</param>
		/// <param name="nu">The nu parameter.</param>
		public NormalParamTranslation(
			Operand mu,
			Operand nu)
			: base()
		{
			this.mu = mu;
			this.nu = nu;
			this.extra = null;
		}
		
		/// <summary>
		/// Specializes a copy of the expression within the specified context.
		/// </summary>
		/// <param name="parent">Specifies the parent context.</param>
		/// <returns>The specialized expression.</returns>
		public override ExpressionNode SpecializeCopy(EvalContext parent)
		{
			// A copy binds with Bind, whereas Specialize uses BindDeferred.
			Operand theExpr0 = this.mu.Bind(parent);
			Operand theExpr1 = this.nu.Bind(parent);
			return new NormalParamTranslation(parent, theExpr0, theExpr1);
		}

		/// <summary>
		/// Specializes the expression within the specified context.
		/// </summary>
		/// <param name="parent">Specifies the parent context.</param>
		/// <returns>The specialized expression.</returns>
		public override ExpressionNode Specialize(EvalContext parent)
		{
			Operand theExpr0 = this.mu.BindDeferred(parent);
			Operand theExpr1 = this.nu.BindDeferred(parent);
			return new NormalParamTranslation(parent, theExpr0, theExpr1);
		}
		
		/// <summary>
		/// Resolves the result type, or returns an undefined type.
		/// </summary>
		public override TypeRef ResolveResult()
		{
			// mu is checked before nu, and both must be scalar before the base type check runs.
			if (!this.mu.TryResolveType().IsScalar())
			{
				return TypeRef.Undefined;
			}

			if (!this.nu.TryResolveType().IsScalar())
			{
				return TypeRef.Undefined;
			}

			return base.ResolveResult();
		}
		
		/// <summary>
		/// Resolves the result type, or throws an exception.
		/// </summary>
		public override TypeRef ResolveResultOrThrow()
		{
			if (!this.mu.ResolveType().IsScalar())
			{
				throw new CompilationError(this.mu, "The argument must be a scalar expression");
			}

			if (!this.nu.ResolveType().IsScalar())
			{
				throw new CompilationError(this.nu, "The argument must be a scalar expression");
			}

			return base.ResolveResultOrThrow();
		}
		
		/// <summary>
		/// Returns the simulation code of the expression.
		/// </summary>
		public override string FormatSimulationCode(string simulation)
		{
			// Same nesting as normal: mu binds in the outer lambda and nu in the inner one, and
			// doubled braces emit literal braces.
			return string.Format("simulation.Bind({0}, function(mu) {{ return simulation.Bind({1}, function(nu) {{ return {2}; }}); }})", this.mu.ToSimulationCode(simulation), this.nu.ToSimulationCode(simulation), this.ReturnBlockText());
		}

		private string ReturnBlockText()
		{
			// The names mu and nu must match the lambda parameter names produced by
			// FormatSimulationCode.
			return "simulation.Return(TranslationOptionModule.NormalParam(mu, nu))";
		}

		/// <summary>
		/// Creates the code generator for the expression.
		/// </summary>
		public override ValueExpression CreateInstanceGenerator()
		{
			return new NormalParamTranslationValue(this);
		}

		/// <summary>
		/// Creates the code generator for the expression with the specified indices.
		/// </summary>
		public override ValueExpression CreateIndexedGenerator(CodeExpression[] indices)
		{
			return new NormalParamTranslationValue(this, indices);
		}

		/// <summary>
		/// Emits the type members of the distribution.
		/// </summary>
		public override void EmitMembers(CodeTypeMemberCollection members, GenOptions options)
		{
			// Only members, statements and updates are emitted; positional and initialization
			// emission produce nothing.
			DistributionCodeEmitter.EmitMembers(members, options, this.context, this.mu, this.nu, this.extra);
		}

		/// <summary>
		/// Emits the statements of the distribution.
		/// </summary>
		public override void EmitStatements(CodeStatementCollection statements, GenOptions options)
		{
			DistributionCodeEmitter.EmitStatements(statements, options, this.context, this.mu, this.nu, this.extra);
		}

		/// <summary>
		/// Emits nothing at the specified position.
		/// </summary>
		public override void EmitStatementAt(CodeStatementCollection statements, GenOptions options, int index)
		{
		}

		/// <summary>
		/// Emits no initialization statements.
		/// </summary>
		public override void EmitInitStatements(CodeStatementCollection statements, GenOptions options)
		{
		}

		/// <summary>
		/// Emits the update statements of the distribution.
		/// </summary>
		public override void EmitUpdateStatements(CodeStatementCollection statements, GenOptions options)
		{
			DistributionCodeEmitter.EmitUpdateStatements(statements, options, this.context, this.mu, this.nu, this.extra);
		}

		/// <summary>
		/// Converts the expression to the simulation expression.
		/// </summary>
		public override Operand ToSimulationExpression()
		{
			// Unlike NormalTranslation, this is never wrapped in ComputationLift, whatever the
			// context.
			return new NormalParamFunction(this.mu, this.nu);
		}

		/// <summary>
		/// Returns the expression as a string.
		/// </summary>
		public override string ToString()
		{
			// Prints no context id, and prints the same way whether or not the expression has been
			// specialized.
			return "normalParam(" + mu?.ToString() + ", " + nu?.ToString() + ")";
		}

		/// <summary>
		/// Generates the code for a normal distribution.
		/// </summary>
		protected class NormalParamTranslationValue : CallFrameBase, ArgumentExpression, ValueExpression
		{
			private NormalParamTranslation owner;
			private CodeExpression[] indices;

			/// <summary>
			/// Generates the code for a normal distribution.
			/// </summary>
			public NormalParamTranslationValue(NormalParamTranslation owner)
				: this(owner, null)
			{
			}
			
			/// <summary>
			/// Generates the code for a normal distribution with the specified indices.
			/// </summary>
			public NormalParamTranslationValue(NormalParamTranslation owner, CodeExpression[] indices)
			{
				this.owner = owner;
				this.indices = indices;
			}

			/// <summary>
			/// Indices are used only when they were given and the model also has array indexing.
			/// </summary>
			private bool HasIndices()
			{
				return this.indices != null && this.owner.context.GetModel().GetArrayIndexing() != null;
			}

			public virtual CodeExpression GetCallExpression()
			{
				if (!HasIndices())
				{
					return DistributionCodeEmitter.GetCallExpression(this.owner.context);
				}
				else
				{
					return DistributionCodeEmitter.GetCallExpression(this.indices, this.owner.context);
				}
			}

			public virtual CodeExpression GetRateExpression()
			{
				if (!HasIndices())
				{
					return DistributionCodeEmitter.GetRateExpression(this.owner.context);
				}
				else
				{
					return DistributionCodeEmitter.GetRateExpression(this.indices, this.owner.context);
				}
			}

			public virtual CodeExpression GetStateExpression()
			{
				if (!HasIndices())
				{
					return DistributionCodeEmitter.GetStateExpression(this.owner.context);
				}
				else
				{
					return DistributionCodeEmitter.GetStateExpression(this.indices, this.owner.context);
				}
			}

			public virtual CodeExpression GetResultExpression()
			{
				if (!HasIndices())
				{
					return DistributionCodeEmitter.GetResultExpression(this.owner.context);
				}
				else
				{
					return DistributionCodeEmitter.GetResultExpression(this.indices, this.owner.context);
				}
			}
		}
	}
}
