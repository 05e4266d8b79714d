/*
 * Code-generation node for a facility's wait time statistics, with the same shape as the
 * utilisation count node but different generator calls. A facility expression and an optional
 * scope are held, and Prepend adds a scope and the facility's gradient. The emit methods go to
 * DelayedInvokeGenerator, and the expression writer asks it for the delayed value at the scope.
 * The descriptor is GlobalNested when the facility's options are looped.
 */
using System;
using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using App.CodeGeneration;
using ComputeNodes;
using CacheMetricExpressions;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks {
	/// <summary>
	/// The wait time statistics of a facility, kept in a state field of the model.
	/// </summary>
	public class ConstraintWaitTime : ComputeNodeBase {
		private global::CodeDomAdapters.Expression fac;
		private global::ModelGraph.DataUnit scope;
		/// <summary>
		/// Reached through Prepend, which passes the new scope together with the facility's
		/// gradient for that scope.
		/// </summary>
		protected ConstraintWaitTime (DataUnit scope, Expression fac) {
			this.scope = scope;
			this.fac = fac;
		}

		public ConstraintWaitTime (Expression fac) {
			this.scope = null;
			this.fac = fac;
		}

		/// <summary>
		/// The facility is not used here: an EmptyComputation is bound to the given unit, and the
		/// scope field is hidden by the parameter.
		/// </summary>
		public override CodeGenerator Append (DataUnit scope) {
			return new IExpressionEmitter (new global::App.Evaluation.EmptyComputation ()).Append (scope);
		}

		public override CodeGenerator Prepend (DataUnit scope) {
			return new ConstraintWaitTime (scope, fac.Gradient (scope));
		}

		/// <summary>
		/// Looped options on the Simplify form give GlobalNested. Otherwise the result is
		/// Marker.Tertiary, so this method never throws for that reason.
		/// </summary>
		public override Marker ToDescriptor () {
			if (TypeMask.IsLooped (fac.Simplify ().Options ())) {
				return new Marker (TypeMask.GlobalNested);
			} else {
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// This checks the Normalize form instead, and it throws InvalidTermException when the
		/// options are not looped.
		/// </summary>
		public override Marker ToReference () {
			if (TypeMask.IsLooped (fac.Normalize ().Options ())) {
				return new Marker (TypeMask.GlobalNested);
			} else {
				throw new InvalidTermException (fac, "Expected the facility entity");
			}
		}

		/// <summary>
		/// The doubled braces stand for literal braces. The facility's description, made from s,
		/// fills the first argument of the generated Bind call.
		/// </summary>
		public override string Translate (string s) {
			return String.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityWaitTimeDynamicsExpression (r);\n}})", fac.Describe (s));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes context) {
			return new ConstraintWaitTimeCodeWriter (this);
		}

		/// <summary>
		/// The index arguments and the context are ignored, so indexed and plain expressions
		/// produce the same kind of writer.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes context, CodeExpression[] args) {
			return new ConstraintWaitTimeCodeWriter (this);
		}

		public override void EmitMember (CodeTypeMemberCollection ctms, SimulationCodeTypes context, CodeGenOptions h) {
			DelayedInvokeGenerator.AddDelayMembers (ctms, context, h, scope, fac);
		}

		public override void EmitStatements (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			DelayedInvokeGenerator.AddDelayStatements (css, context, h, scope, fac);
		}

		public override void EmitStatementsAt (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h, int index) {
			DelayedInvokeGenerator.AddDelayStatementsAt (css, context, h, index, scope, fac);
		}

		/// <summary>
		/// Initialization emits the delay loop statements and finalization emits the delay point
		/// statements, each with this node's scope and facility.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			DelayedInvokeGenerator.AddDelayLoopStatements (css, context, h, scope, fac);
		}

		public override void EmitFinalization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			DelayedInvokeGenerator.AddDelayPointStatements (css, context, h, scope, fac);
		}

		public override Expression GetStatements () {
			return new global::App.Facility.WaitTimeDispatcher (fac);
		}

		public override String ToString () {
			return "Facility.waitTime(" + fac + ")";
		}

		protected class ConstraintWaitTimeCodeWriter : IMultiplyOperator, ICodeGenerator {
			private global::ModelGraph.DataUnit scope;

			/// <summary>
			/// Only the scope is kept. It is still null if the node was never given a scope through
			/// Prepend.
			/// </summary>
			public ConstraintWaitTimeCodeWriter (ConstraintWaitTime p) {
				scope = p.scope;
			}

			public virtual CodeExpression Render4 (SimulationCodeTypes context) {
				return DelayedInvokeGenerator.GenerateDelayValue (context, scope);
			}
		}
	}
}
