/*
 * Models Erlang terms in a simulation expression tree through two classes: ErlangApply, whose
 * optional third expression is held by its base and read back as argument, and ErlangParam, which
 * never has one. Each class rebuilds itself for a data unit through Append and Prepend. It checks
 * that its first two expressions are scalar, either leniently through ToDescriptor or strictly
 * through ToReference. It renders a script string of nested simulation.Bind calls and hands member
 * and statement emission to ErlangCodeBuilder along with its source unit. Nested binding classes
 * pick between plain and indexed ErlangCodeBuilder factories.
 */
using System;
using System.CodeDom;

using App.Blocks;
using App.CodeGeneration;
using App.Facility;
using App.FunctionTerms;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace Simulation.Expressions
{
	/// <summary>
	/// Erlang application with an optional slots expression passed to the base class; all code
	/// generation goes to ErlangCodeBuilder.
	/// </summary>
	public class ErlangApply :
		App.Blocks.ExpressionBase
	{
		/// <summary>
		/// The first two operands; every transform, check, rendering and emission call uses them in
		/// this order, with the base's argument as the third.
		/// </summary>
		private Expression fMean;
		private Expression fName;

		/// <summary>
		/// Used by Append and Prepend to make a copy bound to the unit m; v3 goes to the base and
		/// may be null, which the later null tests on argument allow for.
		/// </summary>
		protected ErlangApply (DataUnit m,
			Expression v1, Expression v2, Expression v3)
			: base (m, v3)
		{
			fMean = v1;
			fName = v2;
		}

		/// <summary>
		/// Calls the parameterless base constructor, so no third expression is handed to the base.
		/// </summary>
		public ErlangApply (Expression v1, Expression v2)
		{
			fMean = v1;
			fName = v2;
		}

		public ErlangApply (Expression v1,
			Expression v2, Expression v3)
			: base (v3)
		{
			fMean = v1;
			fName = v2;
		}

		/// <summary>
		/// Builds the copy for p through the protected constructor, with fMean and fName taken
		/// through Derivative; the third expression is passed on only if present.
		/// </summary>
		public override CodeGenerator Append (DataUnit p)
		{
			Expression p1 = fMean.Derivative (p);
			Expression p2 = fName.Derivative (p);
			// Slots may be null, so it is transformed only when present.
			if (argument == null)
				return new ErlangApply (p, p1, p2, null);
			else
				return new ErlangApply (p, p1, p2, argument.Gradient (p));
		}

		/// <summary>
		/// Same shape as Append, but every present operand is taken through Gradient.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit p)
		{
			Expression p1 = fMean.Gradient (p);
			Expression p2 = fName.Gradient (p);
			if (argument == null)
				return new ErlangApply (p, p1, p2, null);
			else
				return new ErlangApply (p, p1, p2, argument.Gradient (p));
		}

		/// <summary>
		/// Lenient check: if either operand does not simplify to IsOption2, Marker.Tertiary is
		/// returned and the base is never asked; fMean is tested first.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			if (!fMean.Simplify ().IsOption2 ())
			{
				return Marker.Tertiary;
			}

			if (!fName.Simplify ().IsOption2 ())
			{
				return Marker.Tertiary;
			}

			// The base plan is reached only after both arguments pass the scalar test.
			return base.ToDescriptor ();
		}

		/// <summary>
		/// Strict counterpart of ToDescriptor: it uses Normalize instead of Simplify and throws
		/// InvalidTermException carrying the failing operand, so if both fail the error names
		/// fMean.
		/// </summary>
		public override Marker ToReference ()
		{
			if (!fMean.Normalize ().IsOption2 ())
			{
				throw new InvalidTermException (fMean, "The argument must be a scalar expression");
			}

			if (!fName.Normalize ().IsOption2 ())
			{
				throw new InvalidTermException (fName, "The argument must be a scalar expression");
			}

			return base.ToReference ();
		}

		/// <summary>
		/// For operands described as a and b this yields simulation.Bind(a, function(m1) { return
		/// simulation.Bind(b, function(m2) { return
		/// simulation.Return(TranslationOptionModule.Erlang(m1, m2)); }); }).
		/// </summary>
		public override string Translate (string p)
		{
			// m1 and m2 are the parameter names that MakeReturn refers to, so the two must stay in
			// step.
			return String.Format (
				@"simulation.Bind({0}, function(m1) {{ return simulation.Bind({1}, function(m2) {{ return {2}; }}); }})",
				fMean.Describe (p),
				fName.Describe (p),
				MakeReturn ());
		}

		private string MakeReturn ()
		{
			return @"simulation.Return(TranslationOptionModule.Erlang(m1, m2))";
		}

		/// <summary>
		/// Both factories build an ErlangApplyBinding; only the indexed one supplies parameters,
		/// which HasParams later tests.
		/// </summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes p)
		{
			return new ErlangApplyBinding (this, p);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes p, CodeExpression[] p_params)
		{
			return new ErlangApplyBinding (this, p, p_params);
		}

		/// <summary>
		/// Each Emit method forwards source, fMean, fName and argument unchanged to a matching
		/// ErlangCodeBuilder method; initialization uses the Plain builder and finalization the Alt
		/// builder.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			ErlangCodeBuilder.AddErlangGeneratorMember (s, p, L,
				source, fMean, fName, argument);
		}

		public override void EmitStatements (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			ErlangCodeBuilder.AddErlangGeneratorStatement (s, p, L,
				source, fMean, fName, argument);
		}

		public override void EmitStatementsAt (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L, int k)
		{
			ErlangCodeBuilder.AddErlangGeneratorStatementAt (s, p, L, k,
				source, fMean, fName, argument);
		}

		public override void EmitInitialization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			ErlangCodeBuilder.AddErlangStatementPlain (s, p, L,
				source, fMean, fName, argument);
		}

		public override void EmitFinalization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			ErlangCodeBuilder.AddErlangStatementAlt (s, p, L,
				source, fMean, fName, argument);
		}

		public override Expression GetStatements ()
		{
			// In an init unit the stage is wrapped so that it is evaluated at initialization.
			if (source.IsInitUnit ())
				return new InitWrapper (new ErlangOptional (fMean, fName, argument));
			// Outside an init unit the stage is the bare ErlangOptional, with argument passed even
			// when null.
			return new ErlangOptional (fMean, fName, argument);
		}

		public override string ToString()
		{
			// The textual form shows slots only when present; for example erlang(a, b) with slots
			// s prints "(a, b, s)".
			string args;
			if (argument == null)
				args = "(" + fMean + ", " + fName + ")";
			else
				args = "(" + fMean + ", " + fName + ", " + argument + ")";

			// With no source unit no id is printed, so erlang(a, b) prints "erlang (a, b)".
			if (source == null)
				return "erlang " + args;

			// An init unit wraps the whole text, so for an id 7 the result is "init (erlang:7 (a,
			// b))".
			if (source.IsInitUnit ())
				return "init (erlang:" + source.GetId () + " " + args + ")";

			// A unit owned by an init unit prints the id of that init unit, not its own id.
			if (source.IsInitOwned ())
				return "erlang:" + source.GetInitUnit ().GetId () + " " + args;

			return "erlang:" + source.GetId () + " " + args;
		}

		/// <summary>
		/// Code generator for one ErlangApply; its four render methods share one rule, decided by
		/// HasParams, for choosing the plain or indexed ErlangCodeBuilder factory.
		/// </summary>
		protected class ErlangApplyBinding :
			DistributionBindingBase, IRoundOperator, ICodeGenerator
		{
			private ErlangApply fCluster;
			/// <summary>
			/// Null when the binding was made through the two-argument constructor.
			/// </summary>
			private CodeExpression[] fParams;

			/// <summary>
			/// The indexed builders are used only when parameters exist and the unit has an inner
			/// translation.
			/// </summary>
			private bool HasParams ()
			{
				// The && short-circuits, so the source's context is read only when parameters were
				// given.
				return fParams != null
					&& fCluster.source.GetContext ().GetLayer () != null;
			}

			/// <summary>
			/// Render5, RenderNegated, RenderAlt and CreateGenValue differ only in which
			/// ErlangCodeBuilder factory they call: the expression, value, seed and step factories
			/// in that order.
			/// </summary>
			public virtual CodeExpression Render5 (SimulationCodeTypes o)
			{
				if (!HasParams ())
					return ErlangCodeBuilder.CreateErlangExpression (
						o, fCluster.source);
				else
					return ErlangCodeBuilder.CreateErlangExpression (
						o, fParams, fCluster.source);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes o)
			{
				if (!HasParams ())
					return ErlangCodeBuilder.CreateErlangValueExpression (
						o, fCluster.source);
				else
					return ErlangCodeBuilder.CreateErlangValueExpression (
						o, fParams, fCluster.source);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes o)
			{
				if (!HasParams ())
					return ErlangCodeBuilder.CreateErlangSeedExpression (
						o, fCluster.source);
				else
					return ErlangCodeBuilder.CreateErlangSeedExpression (
						o, fParams, fCluster.source);
			}

			public virtual CodeExpression CreateGenValue (SimulationCodeTypes p)
			{
				if (!HasParams ())
					return ErlangCodeBuilder.CreateErlangStepExpression (
						p, fCluster.source);
				else
					return ErlangCodeBuilder.CreateErlangStepExpression (
						p, fParams, fCluster.source);
			}

			/// <summary>
			/// Chains with null parameters, so HasParams is false and the plain factories are used.
			/// </summary>
			public ErlangApplyBinding (ErlangApply o,
				SimulationCodeTypes p) :
				this (o, p, null)
			{
			}

			public ErlangApplyBinding (ErlangApply o,
				SimulationCodeTypes p, CodeExpression[] v)
			{
				fCluster = o;
				fParams = v;
			}
		}
	}

	/// <summary>
	/// Erlang parameter expression without slots; slots stay null, so the builders always receive
	/// null for them.
	/// </summary>
	public class ErlangParam :
		RandomBaseExpression
	{
		/// <summary>
		/// fSlots is set to null by both constructors and never assigned again, so the builders get
		/// null as the third operand.
		/// </summary>
		private Expression fMean;
		private Expression fName;
		private Expression fSlots;

		/// <summary>
		/// Only m reaches the base, so unlike ErlangApply no third expression is stored there.
		/// </summary>
		protected ErlangParam (DataUnit m,
			Expression v1, Expression v2)
			: base (m)
		{
			fMean = v1;
			fName = v2;
			fSlots = null;
		}

		public ErlangParam (Expression v1, Expression v2)
		{
			fMean = v1;
			fName = v2;
			fSlots = null;
		}

		public override CodeGenerator Append (DataUnit p)
		{
			Expression p1 = fMean.Derivative (p);
			Expression p2 = fName.Derivative (p);
			// Copies never carry slots, since the protected constructor always sets them to null.
			return new ErlangParam (p, p1, p2);
		}

		/// <summary>
		/// Same as Append but through Gradient; neither copy ever carries slots.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit p)
		{
			Expression p1 = fMean.Gradient (p);
			Expression p2 = fName.Gradient (p);
			return new ErlangParam (p, p1, p2);
		}

		/// <summary>
		/// Same lenient scalar test as ErlangApply.ToDescriptor, with fMean checked before fName.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			if (!fMean.Simplify ().IsOption2 ())
			{
				return Marker.Tertiary;
			}

			if (!fName.Simplify ().IsOption2 ())
			{
				return Marker.Tertiary;
			}

			return base.ToDescriptor ();
		}

		/// <summary>
		/// Same strict test as ErlangApply.ToReference, throwing on the first operand that fails.
		/// </summary>
		public override Marker ToReference ()
		{
			if (!fMean.Normalize ().IsOption2 ())
			{
				throw new InvalidTermException (fMean, "The argument must be a scalar expression");
			}

			if (!fName.Normalize ().IsOption2 ())
			{
				throw new InvalidTermException (fName, "The argument must be a scalar expression");
			}

			return base.ToReference ();
		}

		/// <summary>
		/// Same Bind template as ErlangApply; only the returned call differs, naming ErlangParam in
		/// place of Erlang.
		/// </summary>
		public override string Translate (string p)
		{
			return String.Format (
				@"simulation.Bind({0}, function(m1) {{ return simulation.Bind({1}, function(m2) {{ return {2}; }}); }})",
				fMean.Describe (p),
				fName.Describe (p),
				MakeReturn ());
		}

		private string MakeReturn ()
		{
			return @"simulation.Return(TranslationOptionModule.ErlangParam(m1, m2))";
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes p)
		{
			return new ErlangParamBinding (this, p);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes p, CodeExpression[] p_params)
		{
			return new ErlangParamBinding (this, p, p_params);
		}

		/// <summary>
		/// Member and statement emission reuse the ErlangApply builders, with fSlots passed as
		/// null.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			ErlangCodeBuilder.AddErlangGeneratorMember (s, p, L, source, fMean, fName, fSlots);
		}

		public override void EmitStatements (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			ErlangCodeBuilder.AddErlangGeneratorStatement (s, p, L, source, fMean, fName, fSlots);
		}

		/// <summary>
		/// No per-step or initialization code is emitted; only member, statement and finalization
		/// code.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L, int k)
		{
			/* do nothing */
		}

		/// <summary>
		/// Initialization emits nothing either, leaving finalization as the only lifecycle code
		/// besides member and statement emission.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			/* do nothing */
		}

		/// <summary>
		/// Uses the same Alt builder as ErlangApply's finalization.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			ErlangCodeBuilder.AddErlangStatementAlt (s, p, L, source, fMean, fName, fSlots);
		}

		public override Expression GetStatements ()
		{
			// The stage uses the ErlangParam from App.FunctionTerms, not this class, so the name must
			// stay qualified.
			return new App.FunctionTerms.ErlangParam (fMean, fName);
		}

		/// <summary>
		/// Unlike ErlangApply, the source unit is never printed; for operands a and b the text is
		/// "erlangParam(a, b)".
		/// </summary>
		public override string ToString()
		{
			return "erlangParam(" + fMean + ", " + fName + ")";
		}

		/// <summary>
		/// Mirrors ErlangApplyBinding and calls the same ErlangCodeBuilder factories, holding an
		/// ErlangParam instead.
		/// </summary>
		protected class ErlangParamBinding :
			DistributionBindingBase, IRoundOperator, ICodeGenerator
		{
			private ErlangParam fCluster;
			private CodeExpression[] fParams;

			private bool HasParams ()
			{
				// Same rule as the other bindings: parameters alone are not enough without an
				// inner translation.
				return fParams != null
					&& fCluster.source.GetContext ().GetLayer () != null;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes o)
			{
				if (!HasParams ())
					return ErlangCodeBuilder.CreateErlangExpression (
						o, fCluster.source);
				else
					return ErlangCodeBuilder.CreateErlangExpression (
						o, fParams, fCluster.source);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes o)
			{
				if (!HasParams ())
					return ErlangCodeBuilder.CreateErlangValueExpression (
						o, fCluster.source);
				else
					return ErlangCodeBuilder.CreateErlangValueExpression (
						o, fParams, fCluster.source);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes o)
			{
				if (!HasParams ())
					return ErlangCodeBuilder.CreateErlangSeedExpression (
						o, fCluster.source);
				else
					return ErlangCodeBuilder.CreateErlangSeedExpression (
						o, fParams, fCluster.source);
			}

			public virtual CodeExpression CreateGenValue (SimulationCodeTypes p)
			{
				if (!HasParams ())
					return ErlangCodeBuilder.CreateErlangStepExpression (
						p, fCluster.source);
				else
					return ErlangCodeBuilder.CreateErlangStepExpression (
						p, fParams, fCluster.source);
			}

			/// <summary>
			/// Chains with null parameters, so only the plain factories are chosen.
			/// </summary>
			public ErlangParamBinding (ErlangParam o,
				SimulationCodeTypes p) :
				this (o, p, null)
			{
			}

			public ErlangParamBinding (ErlangParam o,
				SimulationCodeTypes p, CodeExpression[] v)
			{
				fCluster = o;
				fParams = v;
			}
		}
	}
}
