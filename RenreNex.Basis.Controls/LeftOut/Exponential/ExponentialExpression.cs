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
using Blocks;
using BlockComputations;
using StreamAndUnlinkExpressions;

namespace Exponential
{
	/// <summary>
	/// Represents the "exponential" computation that produces values by the exponential distribution.
	/// </summary>
	public class ExponentialExpression: DoubleSpaceExpression
	{
		/// <summary>
		/// Argument of the distribution. Its script result is bound to the name mu in ToSource. The
		/// optional second argument, timeExpr, is held by the base class.
		/// </summary>
		private Operand value;

		/// <summary>
		/// Creates a new instance of the class by the specified context, value and the second argument.
		/// </summary>
		/// <param name="from">The evaluation context.</param>
		/// <param name="value">The value expression.</param>
		/// <param name="timeExpr">The second argument.</param>
		protected ExponentialExpression(EvalContext from, Operand value, Operand timeExpr) : base(from, timeExpr)
		{
			this.value = value;
		}
	
		/// <summary>
		/// Creates a new instance of the expression by the specified value.
		/// </summary>
		public ExponentialExpression (Operand value)
		{
			this.value = value;
		}
	
		/// <summary>
		/// Creates a new instance of the expression by the specified value and the second argument.
		/// </summary>
		public ExponentialExpression (Operand value, Operand timeExpr) : base(timeExpr)
		{
			this.value = value;
		}

		/// <summary>
		/// Translates the arguments in the specified context.
		/// </summary>
		public override ExpressionNode Reduce(EvalContext from)
		{
			// Reduce translates the value with Translate and the second argument with
			// TranslateDirect. Rebuild uses TranslateDirect for both, so the two methods are not
			// interchangeable.
			var valueExpr = value.Translate(from);
			// A missing second argument stays null in the new node. ToString relies on that null
			// to print the one-argument form.
			if (timeExpr == null)
			{
				return new ExponentialExpression(from, valueExpr, null);
			}
			else
			{
				var timeExpr2 = timeExpr.TranslateDirect(from);
				return new ExponentialExpression(from, valueExpr, timeExpr2);
			}
		}

		/// <summary>
		/// Rebuilds the expression in the specified context.
		/// </summary>
		public override ExpressionNode Rebuild(EvalContext t)
		{
			var valueExpr = value.TranslateDirect(t);
			if (timeExpr == null)
			{
				return new ExponentialExpression(t, valueExpr, null);
			}
			else
			{
				var timeExpr2 = timeExpr.TranslateDirect(t);
				return new ExponentialExpression(t, valueExpr, timeExpr2);
			}
		}

		/// <summary>
		/// Infer the type of expression.
		/// </summary>
		public override TypeRef AsValue()
		{
			// The lenient check yields Any for a non-scalar argument instead of failing. Only
			// AsStrictValue reports the error.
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
			// Braces are doubled because String.Format would otherwise read them as placeholders.
			// The callback parameter must be named mu, because GenerateExpression refers to it by
			// that name.
			return String.Format("simulation.Bind({0}, function(mu) {{ return {1}; }})", 
									value.ToScript(varName),
									GenerateExpression());
		}

		/// <summary>
		/// The returned text must use the same parameter name, mu, as the callback built in
		/// ToSource.
		/// </summary>
		private string GenerateExpression()
		{
			return "simulation.Return(TranslationOptionModule.Exponential(mu))";
		}
	
		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateCodeExpression()
		{
			return new ExponentialCodeProvider(this);
		}

		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateCodeExpression(CodeExpression[] refs)
		{
			return new ExponentialCodeProvider(this, refs);
		}
			
		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitMembers(CodeTypeMemberCollection context, GenOptions state)
		{
			TranslationFunctionModule.GenerateTypeMemberStatements(context, state, initParams, value, timeExpr);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitStatements(CodeStatementCollection context, GenOptions state)
		{
			TranslationFunctionModule.GenerateConstructorStatements(context, state, initParams, value, timeExpr);
		}
	
		/// <summary>Generate statements by the specified descriptor and the entity index.</summary>
		public override void EmitStatementsAt(CodeStatementCollection context, GenOptions state, int index)
		{
			TranslationFunctionModule.GenerateFunctionStatements(context, state, index, initParams, value, timeExpr);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitInit(CodeStatementCollection context, GenOptions state)
		{
			TranslationFunctionModule.GenerateFunctionStatements(context, state, initParams, value, timeExpr);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitFinal(CodeStatementCollection context, GenOptions state)
		{
			TranslationFunctionModule.GeneratePropertyGetStatements(context, state, initParams, value, timeExpr);
		}
		
		/// <summary>Returns the expression that replaces this one.</summary>
		public override Operand GetReplacement()
		{
			// In an init context the distribution is wrapped in ComputationLift. Otherwise the
			// bare distribution node replaces this expression.
			if (initParams.IsInit())
			{
				return new ComputationLift(new ExponentialDistribution(value, timeExpr));
			}
			else
			{
				return new ExponentialDistribution(value, timeExpr);
			}
		}

		/// <summary>Returns a textual representation of the expression.</summary>
		public override string ToString()
		{
			// The branches are checked in order. A null initParams gives the plain form and must
			// be tested first, because the later branches call methods on initParams. The IsInit
			// check comes before HasOuter, so an init node prints its own name even when it has an
			// outer one.
			string args = timeExpr != null ? "(" + value + ", " + timeExpr + ")" : "(" + value + ")";
			if (initParams == null)
			{
				return "exponential " + args;
			}
			if (initParams.IsInit())
			{
				return "init (exponential:" + initParams.GetName().ToString() + " " + args + ")";
			}
			if (initParams.HasOuter())
			{
				return "exponential:" + initParams.GetOuter().GetName().ToString() + " " + args;
			}
			return "exponential:" + initParams.GetName().ToString() + " " + args;
		}

		/// <summary>Represents a target descriptor.</summary>
		protected class ExponentialCodeProvider: CallFrameBase, ArgumentExpression, ValueExpression
		{
			private ExponentialExpression Target;
			private CodeExpression[] localRefs;

			/// <summary>Create a target descriptor.</summary>
			public ExponentialCodeProvider(ExponentialExpression target) : this(target, null)
			{ 
			}

			/// <summary>Create a target descriptor.</summary>
			public ExponentialCodeProvider(ExponentialExpression target, CodeExpression[] refs)
			{
				Target = target;
				localRefs = refs;
			}

			/// <summary>
			/// Local references are used only when refs were passed and the parameter has variants.
			/// Otherwise the refs are ignored and the plain Reify overloads are used.
			/// </summary>
			private bool HasLocalRefs()
			{
				return (localRefs != null && Target.initParams.GetValue().ParameterVariants() != null);
			}
									
			/// <summary>Generate the initial value expression.</summary>
			public virtual CodeExpression GetInitialValueExpression()
			{
				if (!HasLocalRefs())
				{
					return TranslationFunctionModule.ReifyAsObj(Target.initParams);
				}
				else
				{
					return TranslationFunctionModule.ReifyAsObj(localRefs, Target.initParams);
				}
			}

			/// <summary>Generate the start expression.</summary>
			public virtual CodeExpression GetStartExpression()
			{
				if (!HasLocalRefs())
				{
					return TranslationFunctionModule.ReifyAsProp(Target.initParams);
				}
				else
				{
					return TranslationFunctionModule.ReifyAsProp(localRefs, Target.initParams);
				}
			}

			/// <summary>Generate the step expression.</summary>
			public virtual CodeExpression GetStepExpression()
			{
				if (!HasLocalRefs())
				{
					return TranslationFunctionModule.ReifyAsRef(Target.initParams);
				}
				else
				{
					return TranslationFunctionModule.ReifyAsRef(localRefs, Target.initParams);
				}
			}

			/// <summary>Generate the end expression.</summary>
			public virtual CodeExpression GetEndExpression()
			{
				if (!HasLocalRefs())
				{
					return TranslationFunctionModule.ReifyAsActivityRef(Target.initParams);
				}
				else
				{
					return TranslationFunctionModule.ReifyAsActivityRef(localRefs, Target.initParams);
				}
			}
		}
	}
}
