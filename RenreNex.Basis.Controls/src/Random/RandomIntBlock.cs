/*
 * Models a two-argument random integer computation as a space expression that can be transformed
 * per data unit, type-checked, translated to text and emitted as CodeDom code through
 * RandomIntegerGeneratorCodeFactory. Defining TRACE keeps the Trace.Assert calls in Append and
 * Prepend compiled in; both assert that the unit lies in a transact space before building a
 * unit-bound copy with transformed arguments. Both type checks require each argument to pass
 * IsOption2, the descriptor check returning Tertiary and the reference check throwing on failure.
 * The nested binder renders from the copied arguments and picks the CreateGenValue form from its
 * index arguments and the context layer.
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
	/// Represents the <code>randomInt</code> computation.
	/// </summary>
	public class RandomIntBlock: SpaceExpressionBase
	{
		/// <summary>
		/// First operand: bound to a in Translate and tested before arg2 in both type checks.
		/// </summary>
		private Expression arg1;
		private Expression arg2;

		/// <summary>
		/// Initializes a new instance of the <see cref="RandomIntBlock"/> class with
		/// the specified unit and arguments.
		/// </summary>
		protected RandomIntBlock (DataUnit unit, Expression arg1, Expression arg2) : base (unit)
		{
			this.arg1 = arg1;
			this.arg2 = arg2;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RandomIntBlock"/> class with
		/// the specified arguments.
		/// </summary>
		public RandomIntBlock (Expression arg1, Expression arg2)
		{
			// Called without a unit, so the base is set up by its parameterless constructor; only
			// the protected constructor hands one over.
			this.arg1 = arg1;
			this.arg2 = arg2;
		}
		
		public override CodeGenerator Append (DataUnit unit)
		{
			// A failed check is reported through the Trace listeners and the copy is still built.
			Trace.Assert (unit.GetContext ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			// Derivative here, Gradient in Prepend; both apply the same transform to each argument
			// separately.
			return new RandomIntBlock (unit, arg1.Derivative (unit), arg2.Derivative (unit));
		}
		
		public override CodeGenerator Prepend (DataUnit unit)
		{
			Trace.Assert (unit.GetContext ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			return new RandomIntBlock (unit, arg1.Gradient (unit), arg2.Gradient (unit));
		}

		public override Marker ToDescriptor ()
		{
			// Checking stops at the first argument that fails. For example, if arg1 simplifies to
			// a non-scalar, arg2 is never simplified and the result is Tertiary.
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
			// Uses Normalize rather than Simplify and throws InvalidTermException with the
			// argument that failed, checking arg1 first.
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
			// Nests two Bind calls so the body can use both results. With descriptions "1" and "6"
			// the text is simulation.Bind(1, function(a) { return simulation.Bind(6, function(b) {
			// return simulation.Return(TranslationOptionModule.RandomIntBlockExpression(a, b));
			// }); }).
			return string.Format ("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})", arg1.Describe (parameterName), arg2.Describe (parameterName), translateToLambdaBody ());
		}
		
		private string translateToLambdaBody()
		{
			// The names a and b must match the lambda parameters that Translate writes around this
			// body.
			return "simulation.Return(TranslationOptionModule.RandomIntBlockExpression(a, b))";
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new RandomIntBlockBinder (this, types);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] arguments)
		{
			return new RandomIntBlockBinder (this, types, arguments);
		}

		public override void EmitMember (CodeTypeMemberCollection memberCollection, SimulationCodeTypes types, CodeGenOptions options)
		{
			// Every emit method forwards the inherited expression and both arguments, unchanged,
			// to the matching RandomIntegerGeneratorCodeFactory call.
			CacheHoldingMetrics.RandomIntegerGeneratorCodeFactory.AddRandomIntegerMembers (memberCollection, types, options, expression, arg1, arg2);
		}
		
		public override void EmitStatements (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			CacheHoldingMetrics.RandomIntegerGeneratorCodeFactory.AddRandomIntegerStatements (statements, types, options, expression, arg1, arg2);
		}
		
		public override void EmitStatementsAt (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int targetIndex)
		{
			CacheHoldingMetrics.RandomIntegerGeneratorCodeFactory.AddRandomIntegerIndexedStatements (statements, types, options, targetIndex, expression, arg1, arg2);
		}
		
		public override void EmitInitialization (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			CacheHoldingMetrics.RandomIntegerGeneratorCodeFactory.AddRandomIntegerInitStatements (statements, types, options, expression, arg1, arg2);
		}
		
		public override void EmitFinalization (CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
			CacheHoldingMetrics.RandomIntegerGeneratorCodeFactory.AddRandomIntegerUpdateStatements (statements, types, options, expression, arg1, arg2);
		}

		public override Expression GetStatements ()
		{
			// Built from the same two arguments, without the unit or the inherited expression.
			return new RandomIntBoundedFunction (arg1, arg2);
		}

		/// <summary>
		/// Returns a string representation of the computation.
		/// </summary>
		public override string ToString ()
		{
			// For example, operands printing as "1" and "6" give "randomInt(1, 6)"; null operands
			// print as empty text.
			return string.Concat ("randomInt(", arg1?.ToString(), ", ", arg2?.ToString(), ")");
		}

		/// <summary>
		/// Represents a code generator bound to the computation.
		/// </summary>
		protected class RandomIntBlockBinder:
			DistributionBindingBase, IRoundOperator, ICodeGenerator
		{
			/// <summary>
			/// Kept so the renderings can read the outer node's inherited expression.
			/// </summary>
			private RandomIntBlock outer;
			private Expression arg1;
			private Expression arg2;
			/// <summary>
			/// Index arguments from CreateIndexedExpression, or null when the binder comes from
			/// CreateExpression through the chained constructor.
			/// </summary>
			private CodeExpression[] argsType;

			public RandomIntBlockBinder (RandomIntBlock outer, SimulationCodeTypes types):
				this (outer, types, null)
			{}
			
			public RandomIntBlockBinder (RandomIntBlock outer, SimulationCodeTypes types, CodeExpression[] argsType)
			{
				this.outer = outer;
				// The operands are copied once here and the binder renders from these copies.
				this.arg1 = outer.arg1;
				this.arg2 = outer.arg2;
				this.argsType = argsType;
			}
			
			private bool argHasTemplate()
			{
				// The && stops before the context is read when argsType is null, so a plain binder
				// never reads the context.
				return argsType != null && outer.expression.GetContext ().GetLayer () != null;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes types)
			{
				// These renderings always use the captured arguments. Only CreateGenValue
				// depends on argsType.
				return CacheHoldingMetrics.RandomIntegerGeneratorCodeFactory.BuildRandomIntegerExpression (types, outer.expression, arg1, arg2);
			}
			
			public virtual CodeExpression RenderNegated (SimulationCodeTypes types)
			{
				return CacheHoldingMetrics.RandomIntegerGeneratorCodeFactory.BuildRandomIntegerLazyExpression (types, outer.expression, arg1, arg2);
			}
			
			public virtual CodeExpression RenderAlt (SimulationCodeTypes types)
			{
				return CacheHoldingMetrics.RandomIntegerGeneratorCodeFactory.BuildRandomIntegerStrictExpression (types, outer.expression, arg1, arg2);
			}

			public virtual CodeExpression CreateGenValue (SimulationCodeTypes types)
			{
				// The argument path needs both index arguments and a layer. For example, an
				// indexed binder whose context has no layer falls back to the default expression
				// and its index arguments are not used.
				if (!argHasTemplate ()) {
					return CacheHoldingMetrics.RandomIntegerGeneratorCodeFactory.BuildRandomIntegerDefaultExpression (types, outer.expression);
				}
				return CacheHoldingMetrics.RandomIntegerGeneratorCodeFactory.BuildRandomIntegerFromArgsExpression (types, argsType, outer.expression);
			}
		}
	}
}
