using System.CodeDom;
using System.Diagnostics;
using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using App.Blocks;
using App.CodeGeneration;
using App.Functions;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Poisson
{
	/// <summary>
	/// Defines the normal random value expression.
	/// </summary>
	public class NormalBinding : SpaceExpressionBase
	{
		/// <summary>
		/// Both arguments must be scalar, as checked in GetResultType and GetScalarType.
		/// </summary>
		private Expression arg1;
		private Expression arg2;

		/// <summary>
		/// Defines the normal random value expression bound to the specified unit.
		/// </summary>
		protected NormalBinding (DataUnit src, Expression arg1, Expression arg2)
		: base (src)
		{
			this.arg1 = arg1;
			this.arg2 = arg2;
		}

		/// <summary>
		/// Defines the normal random value expression.
		/// </summary>
		public NormalBinding (Expression arg1, Expression arg2)
		{
			this.arg1 = arg1;
			this.arg2 = arg2;
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit src)
		{
			// Binding requires a transact space, checked with Trace.Assert; Append rewrites the
			// arguments with Derivative, Prepend with Gradient.
			Trace.Assert (src.GetContext ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			return new NormalBinding (src, arg1.Derivative (src), arg2.Derivative (src));
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit src)
		{
			Trace.Assert (src.GetContext ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			return new NormalBinding (src, arg1.Gradient (src), arg2.Gradient (src));
		}

		/// <summary>
		/// Return the result type without throwing an exception.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// Both arguments must pass IsOption2 after Simplify; a failure yields Marker.Tertiary
			// instead of an exception. Keep these checks in step with GetScalarType.
			if (!arg1.Simplify ().IsOption2 ())
			{
				return Marker.Tertiary;
			}
			if (!arg2.Simplify ().IsOption2 ())
			{
				return Marker.Tertiary;
			}
			return new Marker (TypeMask.OptionalNested);
		}

		/// <summary>
		/// Perform the analysis of the expression.
		/// </summary>
		public override Marker ToReference ()
		{
			// Same checks as GetResultType but on Normalize, throwing InvalidTermException that
			// names the failing argument.
			if (!arg1.Normalize ().IsOption2 ())
			{
				throw new InvalidTermException (arg1, "The argument must be a scalar expression");
			}
			if (!arg2.Normalize ().IsOption2 ())
			{
				throw new InvalidTermException (arg2, "The argument must be a scalar expression");
			}
			return new Marker (TypeMask.OptionalNested);
		}

		/// <summary>
		/// Translate the expression to the simulation script.
		/// </summary>
		public override string Translate (string n)
		{
			// Doubled braces are string.Format escapes for literal braces. The first argument is
			// bound to a and the second to b, and Body must use those names. For arguments x and y
			// this gives simulation.Bind(x, function(a) { return simulation.Bind(y, function(b) {
			// return simulation.Return(TranslationOptionModule.NormalBlockExpression(a, b)); });
			// }).
			return string.Format (
				"simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})",
				arg1.Describe (n), arg2.Describe (n), Body ());
		}

		/// <summary>
		/// Return the body expression.
		/// </summary>
		private static string Body()
		{
			return "simulation.Return(TranslationOptionModule.NormalBlockExpression(a, b))";
		}

		/// <summary>
		/// Create the code generator for the expression.
		/// </summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes nm)
		{
			return new BindingExpression (this, nm);
		}

		/// <summary>
		/// Create the code generator for the expression with the specified arguments.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes nm, CodeExpression[] args)
		{
			return new BindingExpression (this, nm, args);
		}

		/// <summary>
		/// Declare the generator fields.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection declarations, SimulationCodeTypes nm, CodeGenOptions sp)
		{
			NormalGeneratorCodeBuilder.AddGeneratorMembers (declarations, nm, sp, expression, arg1, arg2);
		}

		/// <summary>
		/// Initialize the generator in the constructor.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection declarations, SimulationCodeTypes nm, CodeGenOptions sp)
		{
			NormalGeneratorCodeBuilder.AppendGeneratorInitialization (declarations, nm, sp, expression, arg1, arg2);
		}

		/// <summary>
		/// Initialize the generator in the constructor at the specified iteration.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection declarations, SimulationCodeTypes nm, CodeGenOptions sp, int index)
		{
			NormalGeneratorCodeBuilder.AppendGeneratorIteration (declarations, nm, sp, index, expression, arg1, arg2);
		}

		/// <summary>
		/// Prepare the generator in the constructor.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection initializators, SimulationCodeTypes nm, CodeGenOptions sp)
		{
			NormalGeneratorCodeBuilder.AppendGeneratorPreInitialization (initializators, nm, sp, expression, arg1, arg2);
		}

		/// <summary>
		/// Correct the generator in the constructor.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection initializators, SimulationCodeTypes nm, CodeGenOptions sp)
		{
			NormalGeneratorCodeBuilder.AppendGeneratorCorrection (initializators, nm, sp, expression, arg1, arg2);
		}

		/// <summary>
		/// Return the block function.
		/// </summary>
		public override Expression GetStatements ()
		{
			return new NormalBlockFunction (arg1, arg2);
		}

		/// <summary>
		/// ToString().
		/// </summary>
		public override string ToString ()
		{
			return "normal(" + arg1 + ", " + arg2 + ")";
		}

		/// <summary>
		/// Represents the code generator for the construct.
		/// </summary>
		protected class BindingExpression : DistributionBindingBase, IRoundOperator, ICodeGenerator
		{
			private NormalBinding parentConstruct;
			private Expression r1;
			private Expression r2;
			private CodeExpression[] args;

			/// <summary>
			/// Represents the code generator for the construct.
			/// </summary>
			public BindingExpression (NormalBinding parentConstruct, SimulationCodeTypes nm) : this (parentConstruct, nm, null)
			{
			}

			/// <summary>
			/// Represents the code generator for the construct with the specified arguments.
			/// </summary>
			public BindingExpression (NormalBinding parentConstruct, SimulationCodeTypes nm, CodeExpression[] args)
			{
				this.parentConstruct = parentConstruct;
				r1 = parentConstruct.arg1;
				r2 = parentConstruct.arg2;
				this.args = args;
			}

			/// <summary>
			/// Return whether the arguments are applied within an indexed space.
			/// </summary>
			private bool HasIndexedArguments ()
			{
				// The indexed forms are used only when args were given and the bound unit has an
				// index node; otherwise args are ignored.
				return args != null && parentConstruct.expression.GetContext ().GetLayer () != null;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes nm)
			{
				return NormalGeneratorCodeBuilder.CreateGeneratorExpression (nm, parentConstruct.expression, r1, r2);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes nm)
			{
				return NormalGeneratorCodeBuilder.CreateStartExpression (nm, parentConstruct.expression, r1, r2);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes nm)
			{
				return NormalGeneratorCodeBuilder.CreateStopExpression (nm, parentConstruct.expression, r1, r2);
			}

			public virtual CodeExpression CreateGenValue (SimulationCodeTypes nm)
			{
				if (!HasIndexedArguments ())
				{
					return NormalGeneratorCodeBuilder.CreateDefaultExpression (nm, parentConstruct.expression);
				}
				return NormalGeneratorCodeBuilder.CreateExpressionWithArguments (nm, args, parentConstruct.expression);
			}
		}
	}
}
