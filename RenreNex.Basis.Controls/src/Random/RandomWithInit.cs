using System.CodeDom;
using App.Blocks;
using App.CodeGeneration;
using App.Facility;
using App.Functions;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = CodeDomAdapters.CodeGenerator;
using ExpressionBase = App.Blocks.ExpressionBase;

namespace Random
{
	/// <summary>
	/// Represents the <code>random</code> computation.
	/// </summary>
	public class RandomWithInit: ExpressionBase
	{
		private Expression arg1;
		private Expression arg2;

		/// <summary>
		/// Initializes a new instance of the <see cref="RandomWithInit"/> class with
		/// the specified unit and arguments.
		/// </summary>
		protected RandomWithInit (DataUnit unit, Expression arg1, Expression arg2, Expression argument) : base (unit, argument)
		{
			this.arg1 = arg1;
			this.arg2 = arg2;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RandomWithInit"/> class with
		/// the specified arguments.
		/// </summary>
		public RandomWithInit (Expression arg1, Expression arg2)
		{
			this.arg1 = arg1;
			this.arg2 = arg2;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RandomWithInit"/> class with
		/// the specified arguments.
		/// </summary>
		public RandomWithInit (Expression arg1, Expression arg2, Expression argument) : base (argument)
		{
			this.arg1 = arg1;
			this.arg2 = arg2;
		}
		
		public override CodeGenerator Append (DataUnit unit)
		{
			Expression arg1 = this.arg1.Derivative (unit);
			Expression arg2 = this.arg2.Derivative (unit);
			// A missing third argument stays null in the derived node rather than being derived.
			// Otherwise the third argument takes the gradient even on this derivative path, while
			// arg1 and arg2 take the derivative.
			if (argument == null) {
				return new RandomWithInit (unit, arg1, arg2, null);
			} else {
				return new RandomWithInit (unit, arg1, arg2, argument.Gradient (unit));
			}
		}
		
		public override CodeGenerator Prepend (DataUnit unit)
		{
			Expression arg1 = this.arg1.Gradient (unit);
			Expression arg2 = this.arg2.Gradient (unit);
			// The null third argument is carried through unchanged, so ToString and the emit calls
			// must accept argument being null.
			if (argument == null) {
				return new RandomWithInit (unit, arg1, arg2, null);
			} else {
				return new RandomWithInit (unit, arg1, arg2, argument.Gradient (unit));
			}
		}

		public override Marker ToDescriptor ()
		{
			if (!arg1.Simplify ().IsOption2 ()) {
				return Marker.Tertiary;
			}
			if (!arg2.Simplify ().IsOption2 ()) {
				return Marker.Tertiary;
			}
			// After both arguments pass the scalar check, the third argument and unit handling are
			// left to the base class.
			return base.ToDescriptor ();
		}
		
		public override Marker ToReference ()
		{
			// Arg1 and arg2 are validated here before base.ToReference runs. Errors for the first
			// two arguments therefore take precedence over any error the base class reports.
			if (!arg1.Normalize ().IsOption2 ()) {
				throw new InvalidTermException (arg1, "The argument must be a scalar expression");
			}
			if (!arg2.Normalize ().IsOption2 ()) {
				throw new InvalidTermException (arg2, "The argument must be a scalar expression");
			}
			return base.ToReference ();
		}
		
		/// <summary>
		/// Return an expression for calculating the result.
		/// </summary>
		public override string Translate (string parameterName)
		{
			// The third argument is not part of the script text. Only arg1 and arg2 are bound, to
			// a and b.
			return string.Format ("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})", arg1.Describe (parameterName), arg2.Describe (parameterName), translateToLambdaBody ());
		}

		private string translateToLambdaBody()
		{
			return "simulation.Return(TranslationOptionModule.Random(a, b))";
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new RandomWithInitBinder (this, types);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] arguments)
		{
			return new RandomWithInitBinder (this, types, arguments);
		}

		public override void EmitMember (CodeTypeMemberCollection memberCollection, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExtendedRandomExpressionFactory.AddMemberDeclaration (memberCollection, types, options, source, arg1, arg2, argument);
		}

		public override void EmitStatements (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExtendedRandomExpressionFactory.AddStatementDeclaration (statements, types, options, source, arg1, arg2, argument);
		}
		
		public override void EmitStatementsAt (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int targetIndex)
		{
			ExtendedRandomExpressionFactory.AddIndexedStatement (statements, types, options, targetIndex, source, arg1, arg2, argument);
		}
		
		public override void EmitInitialization (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExtendedRandomExpressionFactory.AddStatementCall (statements, types, options, source, arg1, arg2, argument);
		}
		
		public override void EmitFinalization (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExtendedRandomExpressionFactory.AddStatementInvocation (statements, types, options, source, arg1, arg2, argument);
		}

		public override Expression GetStatements ()
		{
			// In an init unit, the computation is wrapped in InitWrapper. All other units,
			// including init-owned ones, get the bare computation.
			if (source.IsInitUnit ()) {
				return new InitWrapper (new RandomComputation (arg1, arg2, argument));
			}
			return new RandomComputation (arg1, arg2, argument);
		}
		
		/// <summary>
		/// Returns a string representation of the computation.
		/// </summary>
		public override string ToString ()
		{
			// With argument the text reads "(x, y, z)", and without it "(x, y)".
			string args = argument != null
				? string.Concat ("(", arg1?.ToString(), ", ", arg2?.ToString(), ", ", argument?.ToString(), ")")
				: string.Concat ("(", arg1?.ToString(), ", ", arg2?.ToString(), ")");
			// A null source comes from the public constructors, and the text is then "random
			// (x, y)".
			if (source == null) {
				return string.Concat ("random ", args);
			} else if (source.IsInitUnit ()) {
				// For an init unit the text takes the form "init (random:ID (x, y))", using the
				// unit's own id.
				return string.Concat ("init (random:", source.GetId ().ToString(), " ", args, ")");
			} else if (source.IsInitOwned ()) {
				// An init-owned unit prints the id of its init unit, not its own, so it shares the
				// label of that init unit.
				return string.Concat ("random:", source.GetInitUnit ().GetId ().ToString(), " ", args);
			} else {
				return string.Concat ("random:", source.GetId ().ToString(), " ", args);
			}
		}
		
		/// <summary>
		/// Represents a code generator bound to the computation.
		/// </summary>
		protected class RandomWithInitBinder:
			DistributionBindingBase, IRoundOperator, ICodeGenerator
		{
			private RandomWithInit outer;
			private CodeExpression[] argsType;

			public RandomWithInitBinder (RandomWithInit outer, SimulationCodeTypes types):
				this (outer, types, null)
			{}
			
			public RandomWithInitBinder (RandomWithInit outer, SimulationCodeTypes types, CodeExpression[] argsType)
			{
				this.outer = outer;
				this.argsType = argsType;
			}
			
			private bool argHasTemplate()
			{
				// The outer node's source is dereferenced here without a null check. The
				// argument variants require index arguments and a context with a transact type.
				return argsType != null && outer.source.GetContext ().GetLayer () != null;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes types)
			{
				// Every rendering here switches between the simple and the argument form, unlike
				// RandomBlockBinder, where only the space expression does.
				if (!argHasTemplate ()) {
					return ExtendedRandomExpressionFactory.CreateSimpleExpression (types, outer.source);
				}
				return ExtendedRandomExpressionFactory.CreateExpressionWithArguments (types, argsType, outer.source);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes types)
			{
				if (!argHasTemplate ()) {
					return ExtendedRandomExpressionFactory.CreateExpressionAlt (types, outer.source);
				}
				return ExtendedRandomExpressionFactory.CreateExpressionAltWithArguments (types, argsType, outer.source);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes types)
			{
				if (!argHasTemplate ()) {
					return ExtendedRandomExpressionFactory.CreateOffsetExpression (types, outer.source);
				}
				return ExtendedRandomExpressionFactory.CreateOffsetExpressionWithArguments (types, argsType, outer.source);
			}

			public virtual CodeExpression CreateGenValue (SimulationCodeTypes types)
			{
				if (!argHasTemplate ()) {
					return ExtendedRandomExpressionFactory.CreateScaledExpression (types, outer.source);
				}
				return ExtendedRandomExpressionFactory.CreateScaledExpressionWithArguments (types, argsType, outer.source);
			}
		}
	}
}
