using System;
using System.Linq;
using System.CodeDom;
using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using c;
using d;
using ExpressionCompilation;
using Translation;
using BlockComputations;
using StreamAndUnlinkExpressions;

namespace Exponential
{
	/// <summary>
	/// Represents the "exponentialParam" computation that produces the parameter values by the exponential distribution.
	/// </summary>
	public class ExponentialParamExpression: SpaceScopedExpression
	{
		private Operand value;
		/// <summary>
		/// Both constructors set this to null. It exists only to fill the shared code-generator
		/// signatures.
		/// </summary>
		private Operand timeExpr;

		/// <summary>
		/// Create a new instance of the class by the specified context and value.
		/// </summary>
		protected ExponentialParamExpression(EvalContext from, Operand value) : base(from)
		{
			this.value = value;
			this.timeExpr = null;
		}

		/// <summary>
		/// Create a new instance of the class by the specified value.
		/// </summary>
		public ExponentialParamExpression(Operand value)
		{
			this.value = value;
			this.timeExpr = null;
		}

		/// <summary>
		/// Translates the arguments in the specified context.
		/// </summary>
		public override ExpressionNode Reduce(EvalContext from)
		{
			// Reduce uses Translate, while Rebuild uses TranslateDirect. Only the value is
			// translated, since the second argument is always null.
			var value2 = value.Translate(from);		
			return new ExponentialParamExpression(from, value2);
		}

		/// <summary>
		/// Rebuilds the expression in the specified context.
		/// </summary>
		public override ExpressionNode Rebuild(EvalContext t)
		{
			var value2 = value.TranslateDirect(t);		
			return new ExponentialParamExpression(t, value2);
		}

		/// <summary>
		/// Infer the type of expression.
		/// </summary>
		public override TypeRef AsValue()
		{
			// A non-scalar argument gives Any here. AsStrictValue throws for the same case.
			if (!value.ResultKind().IsScalar())
				return TypeRef.Any;
			else
				return base.AsValue();
		}

		/// <summary>
		/// Infer the type of expression.
		/// </summary>
		public override TypeRef AsStrictValue()
		{
			if (!value.RequireKind().IsScalar())
				throw new CompilationError(value, "The argument must be a scalar expression");
			else
				return base.AsStrictValue();
		}

		/// <summary>Generate a source code.</summary>
		public override string ToSource(string varName)
		{
			// Braces are doubled for String.Format. The name mu must match the one used in
			// GenerateExpression.
			return String.Format("simulation.Bind({0}, function(mu) {{ return {1}; }})", 
									value.ToScript(varName),
									GenerateExpression());
		}

		private string GenerateExpression()
		{
			return "simulation.Return(TranslationOptionModule.ExponentialParam(mu))";
		}
	
		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateCodeExpression()
		{
			return new ExponentialParamCodeProvider(this);
		}

		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateCodeExpression(CodeExpression[] refs)
		{
			return new ExponentialParamCodeProvider(this, refs);
		}
			
		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitMembers(CodeTypeMemberCollection context, GenOptions state)
		{
			TranslationFunctionModule.GenerateTypeMemberStatements(context, state, computeParams, value, timeExpr);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitStatements(CodeStatementCollection context, GenOptions state)
		{
			// Only members, constructor statements and the property getter are emitted.
			// EmitStatementsAt and EmitInit add nothing for this node.
			TranslationFunctionModule.GenerateConstructorStatements(context, state, computeParams, value, timeExpr);
		}
	
		/// <summary>Generate statements by the specified descriptor and the entity index.</summary>
		public override void EmitStatementsAt(CodeStatementCollection context, GenOptions state, int index)
		{}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitInit(CodeStatementCollection context, GenOptions state)
		{}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitFinal(CodeStatementCollection context, GenOptions state)
		{
			TranslationFunctionModule.GeneratePropertyGetStatements(context, state, computeParams, value, timeExpr);
		}
		
		/// <summary>Returns the expression that replaces this one.</summary>
		public override Operand GetReplacement()
		{
			// Unlike the exponential expression, the replacement is the same whatever the context.
			// The second argument is not passed on.
			return new ExponentialParamDistribution(value);
		}

		/// <summary>Returns a textual representation of the expression.</summary>
		public override string ToString()
		{
			// Prints only the value, because the second argument is never set.
			return "exponentialParam(" + value + ")";
		}

		/// <summary>Represents a target descriptor.</summary>
		protected class ExponentialParamCodeProvider: CallFrameBase, ArgumentExpression, ValueExpression
		{
			private ExponentialParamExpression Target;
			private CodeExpression[] localRefs;

			/// <summary>Create a target descriptor.</summary>
			public ExponentialParamCodeProvider(ExponentialParamExpression target) : this(target, null)
			{ 
			}

			/// <summary>Create a target descriptor.</summary>
			public ExponentialParamCodeProvider(ExponentialParamExpression target, CodeExpression[] refs)
			{
				Target = target;
				localRefs = refs;
			}

			private bool HasLocalRefs()
			{
				// Refs take effect only when they were supplied and the parameter has variants.
				// Otherwise the overloads without refs are used.
				return (localRefs != null && Target.computeParams.GetValue().ParameterVariants() != null);
			}
									
			/// <summary>Generate the initial value expression.</summary>
			public virtual CodeExpression GetInitialValueExpression()
			{
				if (!HasLocalRefs())
				{
					return TranslationFunctionModule.ReifyAsObj(Target.computeParams);
				}
				else
				{
					return TranslationFunctionModule.ReifyAsObj(localRefs, Target.computeParams);
				}
			}

			/// <summary>Generate the start expression.</summary>
			public virtual CodeExpression GetStartExpression()
			{
				if (!HasLocalRefs())
				{
					return TranslationFunctionModule.ReifyAsProp(Target.computeParams);
				}
				else
				{
					return TranslationFunctionModule.ReifyAsProp(localRefs, Target.computeParams);
				}
			}

			/// <summary>Generate the step expression.</summary>
			public virtual CodeExpression GetStepExpression()
			{
				if (!HasLocalRefs())
				{
					return TranslationFunctionModule.ReifyAsRef(Target.computeParams);
				}
				else
				{
					return TranslationFunctionModule.ReifyAsRef(localRefs, Target.computeParams);
				}
			}

			/// <summary>Generate the end expression.</summary>
			public virtual CodeExpression GetEndExpression()
			{
				if (!HasLocalRefs())
				{
					return TranslationFunctionModule.ReifyAsActivityRef(Target.computeParams);
				}
				else
				{
					return TranslationFunctionModule.ReifyAsActivityRef(localRefs, Target.computeParams);
				}
			}
		}
	}
}
