/*
 * A node for an erlang expression over two scalar operands, kept as fMean and fName; the binding
 * stores the second as fAlpha. Append and Prepend assert that the unit's context is a transact
 * space, then rebuild the node from derivatives or gradients. The type checks need both operands,
 * after Simplify or Normalize, to report IsOption2. The lenient form returns Marker.Tertiary at
 * the first failure, and the strict form throws. All five emit stages pass the base's expression
 * and both operands to ErlangCodeGen, so any storage the node creates is defined there.
 */
using System;
using System.CodeDom;
using System.Diagnostics;

using App.Blocks;
using App.CodeGeneration;
using App.FunctionTerms;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace Simulation.Expressions
{
	public class ErlangCall : SpaceExpressionBase
	{
		private Expression fMean;
		private Expression fName;

		protected ErlangCall (DataUnit m,
			Expression v1, Expression v2)
			: base (m)
		{
			fMean = v1;
			fName = v2;
		}

		public ErlangCall (Expression v1, Expression v2)
		{
			fMean = v1;
			fName = v2;
		}

		public override CodeGenerator Append (DataUnit p)
		{
			// Trace.Assert reports a failure through the trace listeners when the unit's context
			// is not a transact space.
			Trace.Assert (p.GetContext ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			return new ErlangCall (
				p,
				fMean.Derivative (p),
				fName.Derivative (p));
		}

		public override CodeGenerator Prepend (DataUnit p)
		{
			Trace.Assert (p.GetContext ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			return new ErlangCall (
				p,
				fMean.Gradient (p),
				fName.Gradient (p));
		}

		public override Marker ToDescriptor ()
		{
			// fMean is checked first. For example, a scalar mean with a non-scalar name still
			// gives Tertiary, from the second test.
			if (!fMean.Simplify ().IsOption2 ())
			{
				return Marker.Tertiary;
			}

			if (!fName.Simplify ().IsOption2 ())
			{
				return Marker.Tertiary;
			}

			return new Marker (TypeMask.OptionalNested);
		}

		public override Marker ToReference ()
		{
			// Same order as ToDescriptor, so when both operands fail the exception names fMean.
			if (!fMean.Normalize ().IsOption2 ())
			{
				throw new InvalidTermException (fMean, "The argument must be a scalar expression");
			}

			if (!fName.Normalize ().IsOption2 ())
			{
				throw new InvalidTermException (fName, "The argument must be a scalar expression");
			}

			return new Marker (TypeMask.OptionalNested);
		}

		public override string Translate (string p)
		{
			// Binds the mean to a and the name to b, then returns the ErlangBlockExpression built
			// from the two.
			return String.Format (
				@"simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})",
				fMean.Describe (p),
				fName.Describe (p),
				MakeReturn ());
		}

		private string MakeReturn ()
		{
			return @"simulation.Return(TranslationOptionModule.ErlangBlockExpression(a, b))";
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes p)
		{
			return new ErlangCallBinding (this, p);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes p, CodeExpression[] p_params)
		{
			return new ErlangCallBinding (this, p, p_params);
		}

		public override void EmitMember (CodeTypeMemberCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			ErlangCodeGen.AddErlangMembers (s, p, L,
				this.expression, fMean, fName);
		}

		public override void EmitStatements (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			ErlangCodeGen.AddErlangStatements (s, p, L,
				this.expression, fMean, fName);
		}

		public override void EmitStatementsAt (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L, int k)
		{
			ErlangCodeGen.AddErlangStatementsAt (s, p, L, k,
				this.expression, fMean, fName);
		}

		/// <summary>
		/// Initialization maps to AddErlangUpdate and finalization to AddErlangAssign, so those
		/// helpers define what each stage emits.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			ErlangCodeGen.AddErlangUpdate (s, p, L,
				this.expression, fMean, fName);
		}

		public override void EmitFinalization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			ErlangCodeGen.AddErlangAssign (s, p, L,
				this.expression, fMean, fName);
		}

		public override Expression GetStatements ()
		{
			// Evaluation uses an ErlangOptional built from the same two operands.
			return new ErlangOptional (fMean, fName);
		}

		public override string ToString ()
		{
			return "erlang(" + fMean + ", " + fName + ")";
		}

		protected class ErlangCallBinding :
			DistributionBindingBase, IRoundOperator, ICodeGenerator
		{
			private ErlangCall cluster;
			private Expression fMean;
			private Expression fAlpha;
			/// <summary>
			/// Index arguments from CreateIndexedExpression, or null from the unindexed
			/// constructor.
			/// </summary>
			private CodeExpression[] fParams;

			/// <summary>
			/// A null parameter array selects the unindexed form in CreateGenValue.
			/// </summary>
			public ErlangCallBinding (ErlangCall o, SimulationCodeTypes p)
				: this (o, p, null)
			{
			}

			public ErlangCallBinding (ErlangCall o, SimulationCodeTypes p,
				CodeExpression[] v)
			{
				cluster = o;
				fMean = o.fMean;
				fAlpha = o.fName;
				fParams = v;
			}

			/// <summary>
			/// Both conditions must hold. For example, parameters given when the context has no
			/// layer still produce the simple form.
			/// </summary>
			private bool HasParams ()
			{
				return fParams != null
					&& cluster.expression.GetContext ().GetLayer () != null;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes o)
			{
				return ErlangCodeGen.BuildErlangExpression (
					o, cluster.expression,
					fMean, fAlpha);
			}

			/// <summary>
			/// RenderNegated calls the Checked builder and RenderAlt calls the Negated builder, so
			/// swapping either call changes what callers of these names receive.
			/// </summary>
			public virtual CodeExpression RenderNegated (SimulationCodeTypes o)
			{
				return ErlangCodeGen.BuildErlangCheckedExpression (
					o, cluster.expression,
					fMean, fAlpha);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes o)
			{
				return ErlangCodeGen.BuildErlangNegatedExpression (
					o, cluster.expression,
					fMean, fAlpha);
			}

			/// <summary>
			/// The form is chosen through HasParams, so an indexed binding falls back to
			/// BuildErlangSimple whenever no layer exists.
			/// </summary>
			public virtual CodeExpression CreateGenValue (SimulationCodeTypes p)
			{
				if (!HasParams ())
					return ErlangCodeGen.BuildErlangSimple (
						p, cluster.expression);
				else
					return ErlangCodeGen.BuildErlangIndexed (
						p, fParams, cluster.expression);
			}
		}
	}
}
