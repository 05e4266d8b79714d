using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using App.CodeGeneration;
using App.Facility;
using App.Functions;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Poisson
{
	/// <summary>
	/// Defines the normal random value expression with the optional third argument.
	/// </summary>
	public class NormalInitBinding : App.Blocks.ExpressionBase
	{
		private Expression arg1;
		private Expression arg2;

		/// <summary>
		/// Defines the normal random value expression bound to the specified unit.
		/// </summary>
		protected NormalInitBinding (DataUnit src, Expression arg1, Expression arg2, Expression arg3)
		: base (src, arg3)
		{
			this.arg1 = arg1;
			this.arg2 = arg2;
		}

		/// <summary>
		/// Defines the normal random value expression.
		/// </summary>
		public NormalInitBinding (Expression arg1, Expression arg2)
		{
			this.arg1 = arg1;
			this.arg2 = arg2;
		}

		/// <summary>
		/// Defines the normal random value expression with the third argument.
		/// </summary>
		public NormalInitBinding (Expression arg1, Expression arg2, Expression arg3)
		: base (arg3)
		{
			this.arg1 = arg1;
			this.arg2 = arg2;
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit src)
		{
			Expression da1 = arg1.Derivative (src);
			Expression da2 = arg2.Derivative (src);

			// A missing third argument stays missing in the bound copy.
			if (argument == null)
			{
				return new NormalInitBinding (src, da1, da2, null);
			}
			else
			{
				return new NormalInitBinding (src, da1, da2, argument.Gradient (src));
			}
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit src)
		{
			Expression da1 = arg1.Gradient (src);
			Expression da2 = arg2.Gradient (src);

			if (argument == null)
			{
				return new NormalInitBinding (src, da1, da2, null);
			}
			else
			{
				return new NormalInitBinding (src, da1, da2, argument.Gradient (src));
			}
		}

		/// <summary>
		/// Return the result type without throwing an exception.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// Only the first two arguments are checked here; the rest of the result type comes
			// from the base class. Keep this in step with GetScalarType.
			if (!arg1.Simplify ().IsOption2 ())
			{
				return Marker.Tertiary;
			}
			else if (!arg2.Simplify ().IsOption2 ())
			{
				return Marker.Tertiary;
			}
			else
			{
				return base.ToDescriptor ();
			}
		}

		/// <summary>
		/// Perform the analysis of the expression.
		/// </summary>
		public override Marker ToReference ()
		{
			// Throws InvalidTermException naming the failing argument before deferring to the base
			// class.
			if (!arg1.Normalize ().IsOption2 ())
			{
				throw new InvalidTermException (arg1, "The argument must be a scalar expression");
			}
			else if (!arg2.Normalize ().IsOption2 ())
			{
				throw new InvalidTermException (arg2, "The argument must be a scalar expression");
			}
			else
			{
				return base.ToReference ();
			}
		}

		/// <summary>
		/// Translate the expression to the simulation script.
		/// </summary>
		public override string Translate (string n)
		{
			// Doubled braces are string.Format escapes. The first argument is bound to mu and the
			// second to nu, which Body must use; for arguments x and y the body
			// simulation.Return(TranslationOptionModule.Normal(mu, nu)) ends up inside two nested
			// Bind calls over x and y.
			return string.Format (
				"simulation.Bind({0}, function(mu) {{ return simulation.Bind({1}, function(nu) {{ return {2}; }}); }})",
				arg1.Describe (n), arg2.Describe (n), Body ());
		}

		/// <summary>
		/// Return the body expression.
		/// </summary>
		private static string Body()
		{
			return "simulation.Return(TranslationOptionModule.Normal(mu, nu))";
		}

		/// <summary>
		/// Create the code generator for the expression.
		/// </summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes nm)
		{
			return new NormalInitExpression (this, nm);
		}

		/// <summary>
		/// Create the code generator for the expression with the specified arguments.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes nm, CodeExpression[] args)
		{
			return new NormalInitExpression (this, nm, args);
		}

		/// <summary>
		/// Declare the generator fields.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection declarations, SimulationCodeTypes nm, CodeGenOptions sp)
		{
			// The third argument is passed on even when it is null.
			NormalParamEmitter.AddGeneratorMembers (declarations, nm, sp, source, arg1, arg2, argument);
		}

		/// <summary>
		/// Initialize the generator in the constructor.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection declarations, SimulationCodeTypes nm, CodeGenOptions sp)
		{
			NormalParamEmitter.AddGeneratorStatements (declarations, nm, sp, source, arg1, arg2, argument);
		}

		/// <summary>
		/// Initialize the generator in the constructor at the specified iteration.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection declarations, SimulationCodeTypes nm, CodeGenOptions sp, int index)
		{
			NormalParamEmitter.AddIndexedGeneratorStatements (declarations, nm, sp, index, source, arg1, arg2, argument);
		}

		/// <summary>
		/// Prepare the generator in the constructor.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection initializators, SimulationCodeTypes nm, CodeGenOptions sp)
		{
			NormalParamEmitter.AddGeneratorInitStatements (initializators, nm, sp, source, arg1, arg2, argument);
		}

		/// <summary>
		/// Update the generator in the constructor.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection initializators, SimulationCodeTypes nm, CodeGenOptions sp)
		{
			NormalParamEmitter.AddGeneratorUpdateStatements (initializators, nm, sp, source, arg1, arg2, argument);
		}

		/// <summary>
		/// Return the block function.
		/// </summary>
		public override Expression GetStatements ()
		{
			// source is dereferenced, so this needs a bound expression; init units get the block
			// function wrapped in InitWrapper.
			if (source.IsInitUnit ())
			{
				return new InitWrapper (new NormalBlockFunction (arg1, arg2, argument));
			}
			return new NormalBlockFunction (arg1, arg2, argument);
		}

		/// <summary>
		/// ToString().
		/// </summary>
		public override string ToString ()
		{
			// Unbound gives "normal (x, y)"; bound to unit 7 gives "normal:7 (x, y)"; init unit 7
			// gives "init (normal:7 (x, y))"; an init-owned unit shows the id of its init unit.
			// The third argument appears only when present.
			string args = argument != null
				? "(" + arg1 + ", " + arg2 + ", " + argument + ")"
				: "(" + arg1 + ", " + arg2 + ")";

			if (source == null)
			{
				return "normal " + args;
			}
			if (source.IsInitUnit ())
			{
				return "init (normal:" + source.GetId ().ToString () + " " + args + ")";
			}
			if (source.IsInitOwned ())
			{
				return "normal:" + source.GetInitUnit ().GetId ().ToString () + " " + args;
			}
			return "normal:" + source.GetId ().ToString () + " " + args;
		}

		/// <summary>
		/// Represents the code generator for the construct.
		/// </summary>
		protected class NormalInitExpression : DistributionBindingBase, IRoundOperator, ICodeGenerator
		{
			private NormalInitBinding parentConstruct;
			private CodeExpression[] args;

			/// <summary>
			/// Represents the code generator for the construct.
			/// </summary>
			public NormalInitExpression (NormalInitBinding parentConstruct, SimulationCodeTypes nm) : this (parentConstruct, nm, null)
			{
			}

			/// <summary>
			/// Represents the code generator for the construct with the specified arguments.
			/// </summary>
			public NormalInitExpression (NormalInitBinding parentConstruct, SimulationCodeTypes nm, CodeExpression[] args)
			{
				this.parentConstruct = parentConstruct;
				this.args = args;
			}

			/// <summary>
			/// Return whether the arguments are applied within an indexed space.
			/// </summary>
			private bool HasIndexedArguments ()
			{
				// The indexed forms are used only when args were given and the bound unit has an
				// index node; otherwise args are ignored.
				return args != null && parentConstruct.source.GetContext ().GetLayer () != null;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes nm)
			{
				if (!HasIndexedArguments ())
				{
					return NormalParamEmitter.CreateExpression (nm, parentConstruct.source);
				}
				return NormalParamEmitter.CreateExpressionWithArgs (nm, args, parentConstruct.source);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes nm)
			{
				if (!HasIndexedArguments ())
				{
					return NormalParamEmitter.CreateIndexedExpression (nm, parentConstruct.source);
				}
				return NormalParamEmitter.CreateIndexedExpressionWithArgs (nm, args, parentConstruct.source);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes nm)
			{
				if (!HasIndexedArguments ())
				{
					return NormalParamEmitter.CreateSpaceExpression (nm, parentConstruct.source);
				}
				return NormalParamEmitter.CreateSpaceExpressionWithArgs (nm, args, parentConstruct.source);
			}

			public virtual CodeExpression CreateGenValue (SimulationCodeTypes nm)
			{
				if (!HasIndexedArguments ())
				{
					return NormalParamEmitter.CreateValueExpression (nm, parentConstruct.source);
				}
				return NormalParamEmitter.CreateValueExpressionWithArgs (nm, args, parentConstruct.source);
			}
		}
	}
}
