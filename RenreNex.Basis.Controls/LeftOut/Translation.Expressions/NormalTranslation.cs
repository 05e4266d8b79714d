using System.CodeDom;

using Core;
using Values;
using Nodes;
using Building;
using CodeGen;
using Functions;
using Blocks;
using BlockComputations;

namespace Translation.Expressions
{	
	/// <summary>
	/// Represents a normal distribution: normal (mu, nu).
	/// </summary>
	public class NormalTranslation : DoubleSpaceExpression
	{
		private Operand mu;
		private Operand nu;

		/// <summary>
		/// Models a normal distribution.
		/// </summary>
		/// <param name="parent">The parent context.</param>
		/// <param name="mu">The mu parameter.</param>
		/// <param name="nu">The nu parameter.</param>
		/// <param name="extra">The extra argument.</param>
		protected NormalTranslation(
			EvalContext parent,
			Operand mu,
			Operand nu,
			Operand extra)
			: base(parent, extra)
		{
			this.mu = mu;
			this.nu = nu;
		}

		/// <summary>
		/// Models a normal distribution.
		/// </summary>
		/// <param name="mu">The mu parameter.</param>
		/// <param name="nu">The nu parameter.</param>
		public NormalTranslation(
			Operand mu,
			Operand nu)
			: base()
		{
			this.mu = mu;
			this.nu = nu;
		}

		/// <summary>
		/// Models a normal distribution.
		/// </summary>
		/// <param name="mu">The mu parameter.</param>
		/// <param name="nu">The nu parameter.</param>
		/// <param name="extra">The extra argument.</param>
		public NormalTranslation(
			Operand mu,
			Operand nu,
			Operand extra)
			: base(extra)
		{
			this.mu = mu;
			this.nu = nu;
		}
		
		/// <summary>
		/// Specializes a copy of the expression within the specified context.
		/// </summary>
		/// <param name="parent">Specifies the parent context.</param>
		/// <returns>The specialized expression.</returns>
		public override ExpressionNode SpecializeCopy(EvalContext parent)
		{
			// A copy binds mu and nu with Bind, whereas Specialize uses BindDeferred. The extra
			// argument is bound deferred in both cases.
			Operand theExpr0 = this.mu.Bind(parent);
			Operand theExpr1 = this.nu.Bind(parent);

			// An absent extra argument stays null in the specialized expression.
			if (this.extraArgument == null)
			{
				return new NormalTranslation(parent, theExpr0, theExpr1, null);
			}
			else
			{
				return new NormalTranslation(parent, theExpr0, theExpr1, this.extraArgument.BindDeferred(parent));
			}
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

			if (this.extraArgument == null)
			{
				return new NormalTranslation(parent, theExpr0, theExpr1, null);
			}
			else
			{
				return new NormalTranslation(parent, theExpr0, theExpr1, this.extraArgument.BindDeferred(parent));
			}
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
			// mu is checked first, so when both arguments are wrong the error points at mu.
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
			// Doubled braces emit literal braces. mu is bound in the outer lambda, so its
			// computation runs before nu's, e.g. simulation.Bind(A, function(mu) { return
			// simulation.Bind(B, function(nu) { return …; }); }).
			return string.Format("simulation.Bind({0}, function(mu) {{ return simulation.Bind({1}, function(nu) {{ return {2}; }}); }})", this.mu.ToSimulationCode(simulation), this.nu.ToSimulationCode(simulation), this.ReturnBlockText());
		}

		private string ReturnBlockText()
		{
			// The names mu and nu must match the lambda parameter names produced by
			// FormatSimulationCode.
			return "simulation.Return(TranslationOptionModule.Normal(mu, nu))";
		}

		/// <summary>
		/// Creates the code generator for the expression.
		/// </summary>
		public override ValueExpression CreateInstanceGenerator()
		{
			return new NormalTranslationValue(this);
		}

		/// <summary>
		/// Creates the code generator for the expression with the specified indices.
		/// </summary>
		public override ValueExpression CreateIndexedGenerator(CodeExpression[] indices)
		{
			return new NormalTranslationValue(this, indices);
		}

		/// <summary>
		/// Emits the type members of the distribution.
		/// </summary>
		public override void EmitMembers(CodeTypeMemberCollection members, GenOptions options)
		{
			DistributionCodeEmitter.EmitMembers(members, options, this.context, this.mu, this.nu, this.extraArgument);
		}

		/// <summary>
		/// Emits the statements of the distribution.
		/// </summary>
		public override void EmitStatements(CodeStatementCollection statements, GenOptions options)
		{
			DistributionCodeEmitter.EmitStatements(statements, options, this.context, this.mu, this.nu, this.extraArgument);
		}

		/// <summary>
		/// Emits the statements of the distribution at the specified position.
		/// </summary>
		public override void EmitStatementAt(CodeStatementCollection statements, GenOptions options, int index)
		{
			DistributionCodeEmitter.EmitStatementAt(statements, options, index, this.context, this.mu, this.nu, this.extraArgument);
		}

		/// <summary>
		/// Emits the initialization statements of the distribution.
		/// </summary>
		public override void EmitInitStatements(CodeStatementCollection statements, GenOptions options)
		{
			DistributionCodeEmitter.EmitInitStatements(statements, options, this.context, this.mu, this.nu, this.extraArgument);
		}

		/// <summary>
		/// Emits the update statements of the distribution.
		/// </summary>
		public override void EmitUpdateStatements(CodeStatementCollection statements, GenOptions options)
		{
			DistributionCodeEmitter.EmitUpdateStatements(statements, options, this.context, this.mu, this.nu, this.extraArgument);
		}

		/// <summary>
		/// Converts the expression to the simulation expression.
		/// </summary>
		public override Operand ToSimulationExpression()
		{
			// In an initial context the distribution is wrapped in ComputationLift.
			if (this.context.IsInitial())
			{
				return new ComputationLift(new NormalWithExtraArgument(this.mu, this.nu, this.extraArgument));
			}
			else
			{
				return new NormalWithExtraArgument(this.mu, this.nu, this.extraArgument);
			}
		}
		
		/// <summary>
		/// Returns the expression as a string.
		/// </summary>
		public override string ToString()
		{
			// The extra argument is printed only when present; a null mu or nu prints as an empty
			// string.
			string aux = this.extraArgument != null ? "(" + mu?.ToString() + ", " + nu?.ToString() + ", " + extraArgument?.ToString() + ")" : "(" + mu?.ToString() + ", " + nu?.ToString() + ")";

			if (this.context == null)
			{
				return "normal " + aux;
			}
			else if (this.context.IsInitial())
			{
				return "init (normal:" + this.context.GetId().ToString() + " " + aux + ")";
			}
			else if (this.context.IsClonedExpression())
			{
				// A cloned expression shows the id of the context returned by CloneExpression, not
				// its own id.
				return "normal:" + this.context.CloneExpression().GetId().ToString() + " " + aux;
			}
			else
			{
				return "normal:" + this.context.GetId().ToString() + " " + aux;
			}
		}

		/// <summary>
		/// Generates the code for a normal distribution.
		/// </summary>
		protected class NormalTranslationValue : CallFrameBase, ArgumentExpression, ValueExpression
		{
			private NormalTranslation owner;
			private CodeExpression[] indices;

			/// <summary>
			/// Generates the code for a normal distribution.
			/// </summary>
			public NormalTranslationValue(NormalTranslation owner)
				: this(owner, null)
			{
			}

			/// <summary>
			/// Generates the code for a normal distribution with the specified indices.
			/// </summary>
			public NormalTranslationValue(NormalTranslation owner, CodeExpression[] indices)
			{
				this.owner = owner;
				this.indices = indices;
			}

			/// <summary>
			/// Indices are used only when they were given and the model also has array indexing.
			/// Otherwise the unindexed form is generated.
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
