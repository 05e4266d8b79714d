/*
 * Wraps an inner expression, held by the base as expression, so that its value is treated as
 * discrete. Both type checks start from the base result and keep its scope: a mask with a frozen
 * part becomes CounterDefaults.Empty in the lenient form and throws in the strict one, and any
 * other mask goes through ToPositive. Translate wraps the base translation in a Bind to Discrete,
 * and the binding calls the base's get, set and init builders with the flag true. Append always
 * gives a BindingWrapper, while Prepend keeps a DiscreteOption unless the unit's category is
 * Value1.
 */
using System;
using System.CodeDom;

using App.Evaluation;
using CacheMetricExpressions;
using CodeDomAdapters;
using ComputeNodes;
using Core;
using ModelGraph;
using CodeGenerator = CodeDomAdapters.CodeGenerator;


namespace Simulation.Expressions
{
	public class DiscreteOption : IExpressionEmitter
	{
		public DiscreteOption (DataUnit p, Expression v)
			: base (p, v)
		{
		}

		public DiscreteOption (Expression v)
			: base (v)
		{
		}

		public override CodeGenerator Append (DataUnit p)
		{
			return new BindingWrapper (p, expression.Derivative (p));
		}

		public override CodeGenerator Prepend (DataUnit p)
		{
			// Example: a unit of any category except Value1 keeps the discrete wrapper around the
			// gradient, while Value1 gives a BindingWrapper, as Append always does.
			if (p.GetCategory () != Status.Value1)
			{
				return new DiscreteOption (p, expression.Gradient (p));
			}
			return new BindingWrapper (p, expression.Gradient (p));
		}

		private TypeMask Discrete (TypeMask a)
		{
			if (a.HasFrozen ())
			{
				return CounterDefaults.Empty;
			}
			else
			{
				return a.ToPositive ();
			}
		}

		private TypeMask ProperDiscrete (TypeMask a)
		{
			if (a.HasFrozen ())
			{
				throw new InvalidTermException (expression, "Cannot create a discrete array");
			}
			else
			{
				return a.ToPositive ();
			}
		}

		public override Marker ToDescriptor ()
		{
			// Only the options mask is transformed. The scope of the base marker passes through
			// unchanged.
			Marker t1 = base.ToDescriptor ();
			return new Marker (
				Discrete (t1.Options ()), t1.Scope ());
		}

		public override Marker ToReference ()
		{
			Marker t1 = base.ToReference ();
			return new Marker (
				ProperDiscrete (t1.Options ()), t1.Scope ());
		}

		public override string Translate (string p)
		{	
			// The base translation's result is bound to a and passed to Discrete.
			return String.Format (
				@"simulation.Bind({0}, function(a) {{ return simulation.Return(TranslationOptionModule.Discrete(a)); }})",
				base.Translate (p));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes p)
		{
			return new DiscreteBinding (this, p);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes p, CodeExpression[] p_params)
		{
			return new DiscreteBinding (this, p, p_params);
		}

		/// <summary>
		/// Only stage 0 forwards to the base. For any other k this node emits nothing.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L, int k)
		{
			if (k == 0)
				base.EmitStatementsAt (s, p, L, k);
		}

		public override string ToString()
		{
			return "discrete (" + expression + ")";
		}

		public override Expression GetStatements ()
		{
			// Evaluation wraps the inner expression in a DiscreteTerm.
			return new DiscreteTerm (expression);
		}

		protected class DiscreteBinding :
			ApplicativeTranslation
		{
			public DiscreteBinding (DiscreteOption p, SimulationCodeTypes v)
				: base (p, v)
			{
			}

			public DiscreteBinding (DiscreteOption p, SimulationCodeTypes v, CodeExpression[] y)
				: base (p, v, y)
			{
			}

			/// <summary>
			/// Each of the three builders gets the flag true, and the base binding does the work.
			/// </summary>
			public override CodeExpression GenerateGet (SimulationCodeTypes p)
			{
				return BuildGet (p, true);
			}

			public override CodeExpression GenerateSet (SimulationCodeTypes p)
			{
				return BuildSet (p, true);
			}

			public override CodeExpression GenerateInit (SimulationCodeTypes p)
			{
				return BuildInit (p, true);
			}
		}
	}
}
