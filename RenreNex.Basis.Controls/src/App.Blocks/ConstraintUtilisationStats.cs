/*
 * Code-generation node for a facility's utilisation count statistics, built from a facility
 * expression and an optional scope unit. The public constructor leaves the scope null, and Prepend
 * makes a new node carrying the given scope and the facility's gradient. The emit methods pass
 * that scope and facility to UtilisationCountStatsGenerator. The expression writer keeps only the
 * scope and asks the same generator for the value. ToDescriptor and ToReference both depend on
 * whether the facility's options count as looped.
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
	/// The utilisation count statistics of a facility, kept in a state field of the model.
	/// </summary>
	public class ConstraintUtilisationStats : ComputeNodeBase {
		private global::CodeDomAdapters.Expression fac;
		private global::ModelGraph.DataUnit scope;
		/// <summary>
		/// Used by Prepend. The node it builds already carries a scope and a facility expression
		/// derived for it.
		/// </summary>
		protected ConstraintUtilisationStats (DataUnit scope, Expression fac) {
			this.scope = scope;
			this.fac = fac;
		}

		public ConstraintUtilisationStats (Expression fac) {
			this.scope = null;
			this.fac = fac;
		}

		/// <summary>
		/// This ignores the node's own facility: a choice between an empty value term and the
		/// constant 0 is bound to the unit instead. The parameter hides the scope field, so the
		/// field plays no part here.
		/// </summary>
		public override CodeGenerator Append (DataUnit scope) {
			return new IExpressionEmitter (new global::App.Facility.ChoiceExpression (new global::App.Evaluation.EmptyValueTerm (), new global::App.FunctionTerms.ConstantReturn (0))).Append (scope);
		}

		public override CodeGenerator Prepend (DataUnit scope) {
			return new ConstraintUtilisationStats (scope, fac.Gradient (scope));
		}

		/// <summary>
		/// The Simplify form is checked: looped options give a LazyNested marker, and anything else
		/// falls back to Marker.Tertiary instead of failing.
		/// </summary>
		public override Marker ToDescriptor () {
			if (TypeMask.IsLooped (fac.Simplify ().Options ())) {
				return new Marker (TypeMask.LazyNested);
			} else {
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// Unlike ToDescriptor, this checks the Normalize form, and it throws InvalidTermException
		/// when the options are not looped.
		/// </summary>
		public override Marker ToReference () {
			if (TypeMask.IsLooped (fac.Normalize ().Options ())) {
				return new Marker (TypeMask.LazyNested);
			} else {
				throw new InvalidTermException (fac, "Expected the facility entity");
			}
		}

		/// <summary>
		/// The doubled braces are literal braces for String.Format. If Describe gives "f", the text
		/// is "simulation.Bind(f, function(r) {" followed by the return line and "})".
		/// </summary>
		public override string Translate (string s) {
			return String.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityUtilisationCountStatsDynamicsExpression (r);\n}})", fac.Describe (s));
		}

		/// <summary>
		/// The context and the index arguments are not used. Both overloads return a writer that
		/// holds only this node's scope.
		/// </summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes context) {
			return new ConstraintUtilisationStatsCodeWriter (this);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes context, CodeExpression[] args) {
			return new ConstraintUtilisationStatsCodeWriter (this);
		}

		public override void EmitMember (CodeTypeMemberCollection ctms, SimulationCodeTypes context, CodeGenOptions h) {
			UtilisationCountStatsGenerator.AddMembers (ctms, context, h, scope, fac);
		}

		public override void EmitStatements (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			UtilisationCountStatsGenerator.AddStatements (css, context, h, scope, fac);
		}

		public override void EmitStatementsAt (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h, int index) {
			UtilisationCountStatsGenerator.AddStatementsAtIndex (css, context, h, index, scope, fac);
		}

		/// <summary>
		/// Initialization maps to AddStatementsBase and finalization to AddStatementsWrapped. Each
		/// receives the same scope and facility as the other emit calls.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			UtilisationCountStatsGenerator.AddStatementsBase (css, context, h, scope, fac);
		}

		public override void EmitFinalization (CodeStatementCollection css, SimulationCodeTypes context, CodeGenOptions h) {
			UtilisationCountStatsGenerator.AddStatementsWrapped (css, context, h, scope, fac);
		}

		public override Expression GetStatements () {
			return new global::App.Facility.UtilisationCountStatsFunction (fac);
		}

		public override String ToString () {
			return "Facility.utilisationCountStats(" + fac + ")";
		}

		protected class ConstraintUtilisationStatsCodeWriter : IRangeNode, ICodeGenerator {
			private global::ModelGraph.DataUnit scope;

			/// <summary>
			/// The scope is copied when the writer is built. It is null when the node came from the
			/// public constructor rather than from Prepend.
			/// </summary>
			public ConstraintUtilisationStatsCodeWriter (ConstraintUtilisationStats p) {
				scope = p.scope;
			}

			public virtual CodeExpression GetPointerExpression (SimulationCodeTypes context) {
				return UtilisationCountStatsGenerator.GenerateDelayValue (context, scope);
			}
		}
	}
}
