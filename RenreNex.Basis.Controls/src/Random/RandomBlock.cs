/*
 * Models a two-argument random computation as a space expression that can be transformed per data
 * unit, type-checked, translated to text and emitted as CodeDom code through
 * RandomExpressionFactory. Defining TRACE here keeps the Trace.Assert calls compiled in. Append
 * and Prepend assert that the unit lies in a transact space and return a new node bound to that
 * unit with both arguments transformed. The type checks require both arguments to pass IsOption2,
 * returning Tertiary or throwing otherwise. The nested binder copies the arguments and, for
 * CreateGenValue, chooses a simple or an argument-bearing expression from its index arguments and
 * the context layer.
 */
#define TRACE
using System.CodeDom;
using System.Diagnostics;
using App.Blocks;
using App.CodeGeneration;
using App.Functions;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace Random
{
	/// <summary>
	/// Represents the <code>random</code> computation.
	/// </summary>
	public class RandomBlock: SpaceExpressionBase
	{
		/// <summary>
		/// First operand: bound to a in Translate and checked before arg2 in both type checks.
		/// </summary>
		private Expression arg1;
		private Expression arg2;

		/// <summary>
		/// Initializes a new instance of the <see cref="RandomBlock"/> class with
		/// the specified unit and arguments.
		/// </summary>
		protected RandomBlock (DataUnit unit, Expression arg1, Expression arg2) : base (unit)
		{
			this.arg1 = arg1;
			this.arg2 = arg2;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RandomBlock"/> class with
		/// the specified arguments.
		/// </summary>
		public RandomBlock (Expression arg1, Expression arg2)
		{
			// No unit is passed to the base here; only the protected constructor, reached through
			// Append and Prepend, supplies one.
			this.arg1 = arg1;
			this.arg2 = arg2;
		}
		
		public override CodeGenerator Append (DataUnit unit)
		{
			// The check runs before either argument is transformed, and a failure is reported
			// through the Trace listeners rather than stopping the call.
			Trace.Assert (unit.GetContext ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			// Append transforms the arguments with Derivative and Prepend with Gradient; otherwise
			// the two build the same kind of node.
			return new RandomBlock (unit, arg1.Derivative (unit), arg2.Derivative (unit));
		}
		
		public override CodeGenerator Prepend (DataUnit unit)
		{
			Trace.Assert (unit.GetContext ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			return new RandomBlock (unit, arg1.Gradient (unit), arg2.Gradient (unit));
		}

		public override Marker ToDescriptor ()
		{
			// Checking stops at the first argument that fails. For example, if arg1 passes and
			// arg2 fails, the result is Tertiary; only when both pass is an OptionalNested marker
			// built.
			if (!arg1.Simplify ().IsOption2 ()) {
				return Marker.Tertiary;
			}
			if (!arg2.Simplify ().IsOption2 ()) {
				return Marker.Tertiary;
			}
			return new Marker (TypeMask.OptionalNested);
		}
		
		public override Marker ToReference ()
		{
			// Uses Normalize rather than Simplify, and the exception names the failing argument,
			// so arg1 is the one reported when both fail.
			if (!arg1.Normalize ().IsOption2 ()) {
				throw new InvalidTermException (arg1, "The argument must be a scalar expression");
			}
			if (!arg2.Normalize ().IsOption2 ()) {
				throw new InvalidTermException (arg2, "The argument must be a scalar expression");
			}
			return new Marker (TypeMask.OptionalNested);
		}
		
		/// <summary>
		/// Return an expression for calculating the result.
		/// </summary>
		public override string Translate (string parameterName)
		{
			// Nests two Bind calls so the body can use both results, a from arg1 and b from arg2.
			// For example, with descriptions "x" and "y" the text is simulation.Bind(x,
			// function(a) { return simulation.Bind(y, function(b) { return
			// simulation.Return(TranslationOptionModule.RandomBlockExpression(a, b)); }); }).
			return string.Format ("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})", arg1.Describe (parameterName), arg2.Describe (parameterName), translateToLambdaBody ());
		}
		
		private string translateToLambdaBody()
		{
			// The names a and b must match the lambda parameters written by Translate.
			return "simulation.Return(TranslationOptionModule.RandomBlockExpression(a, b))";
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new RandomBlockBinder (this, types);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] arguments)
		{
			return new RandomBlockBinder (this, types, arguments);
		}

		public override void EmitMember (CodeTypeMemberCollection memberCollection, SimulationCodeTypes types, CodeGenOptions options)
		{
			// Each emit method passes the inherited expression and both arguments, unchanged, to
			// the matching RandomExpressionFactory call.
			RandomExpressionFactory.AddMemberDeclaration (memberCollection, types, options, expression, arg1, arg2);
		}

		public override void EmitStatements (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			RandomExpressionFactory.AddStatementDeclaration (statements, types, options, expression, arg1, arg2);
		}
		
		public override void EmitStatementsAt (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int targetIndex)
		{
			RandomExpressionFactory.AddIndexedStatement (statements, types, options, targetIndex, expression, arg1, arg2);
		}
		
		public override void EmitInitialization (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			RandomExpressionFactory.AddStatementCall (statements, types, options, expression, arg1, arg2);
		}
		
		public override void EmitFinalization (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			RandomExpressionFactory.AddStatementInvocation (statements, types, options, expression, arg1, arg2);
		}

		public override Expression GetStatements ()
		{
			return new RandomComputation (arg1, arg2);
		}
		
		/// <summary>
		/// Returns a string representation of the computation.
		/// </summary>
		public override string ToString ()
		{
			// Null arguments print as empty text, so a node with neither argument prints "random(,
			// )".
			return string.Concat ("random(", arg1?.ToString(), ", ", arg2?.ToString(), ")");
		}

		/// <summary>
		/// Represents a code generator bound to the computation.
		/// </summary>
		protected class RandomBlockBinder:
			DistributionBindingBase, IRoundOperator, ICodeGenerator
		{
			/// <summary>
			/// Kept so the binder can read the outer node's inherited expression when rendering.
			/// </summary>
			private RandomBlock outer;
			private Expression arg1;
			private Expression arg2;
			/// <summary>
			/// Index arguments from CreateIndexedExpression, or null when the binder comes from
			/// CreateExpression.
			/// </summary>
			private CodeExpression[] argsType;

			/// <summary>
			/// A null argsType marks the non-indexed binder. CreateGenValue then always takes
			/// the simple path.
			/// </summary>
			public RandomBlockBinder (RandomBlock outer, SimulationCodeTypes types):
				this (outer, types, null)
			{}
			
			public RandomBlockBinder (RandomBlock outer, SimulationCodeTypes types, CodeExpression[] argsType)
			{
				this.outer = outer;
				this.arg1 = outer.arg1;
				this.arg2 = outer.arg2;
				this.argsType = argsType;
			}
			
			private bool argHasTemplate()
			{
				// The && stops before the context is read when argsType is null, so the plain
				// binder never touches it.
				return argsType != null && outer.expression.GetContext ().GetLayer () != null;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes types)
			{
				// Render5, RenderNegated and RenderAlt pass the copied arguments whatever argsType
				// holds.
				return RandomExpressionFactory.CreateExpression (types, outer.expression, arg1, arg2);
			}
			
			public virtual CodeExpression RenderNegated (SimulationCodeTypes types)
			{
				return RandomExpressionFactory.CreateExpressionAlt (types, outer.expression, arg1, arg2);
			}
			
			public virtual CodeExpression RenderAlt (SimulationCodeTypes types)
			{
				return RandomExpressionFactory.CreateOffsetExpression (types, outer.expression, arg1, arg2);
			}
			
			public virtual CodeExpression CreateGenValue (SimulationCodeTypes types)
			{
				// The argument path needs both index arguments and a layer. For example, an
				// indexed binder whose context has no layer still gets the simple expression, and
				// its index arguments are not used.
				if (!argHasTemplate ()) {
					return RandomExpressionFactory.CreateSimpleExpression (types, outer.expression);
				}
				return RandomExpressionFactory.CreateExpressionWithArguments (types, argsType, outer.expression);
			}
		}
	}
}
