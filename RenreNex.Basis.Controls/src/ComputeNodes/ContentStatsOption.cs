/*
 * Models a storage's content statistics as a compute node holding a storage expression and a time
 * expression. Prepend makes the bound copy from the unit, the source's gradient and the gradient
 * of Expression.Spot for that unit, and each Emit method passes all three to
 * ContentStatsMemberGenerator. Append returns an emitter of a choice between an empty value and
 * the storage's capacity. Code reads go through ContentStatsOptionCodeExpressions, which keeps
 * only the unit.
 */
using System;
using System.CodeDom;

using App.CodeGeneration;
using App.Evaluation;
using App.Facility;
using App.FunctionTerms;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Expressions;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes {

	/// <summary>
	/// The content statistics of a storage, kept in a state field of the model: <c>Storage.contentStats</c>.
	/// </summary>
	public class ContentStatsOption : ComputeNodeBase {
		protected DataUnit Unit2;

		protected Expression Source;

		/// <summary>
		/// Null on a node made by the public constructor; Prepend fills it from Expression.Spot,
		/// not from the source.
		/// </summary>
		protected Expression Time;

		protected ContentStatsOption(DataUnit u, Expression v, Expression time) {
			this.Unit2 = u;
			this.Source = v;
			this.Time = time;
		}

		public ContentStatsOption(Expression u) {
			this.Unit2 = null;
			this.Source = u;
			this.Time = null;
		}

		public override CodeGenerator Append(DataUnit u) {
			// The capacity term is built on the unbound source, not on its gradient.
			return new IExpressionEmitter(new ChoiceExpression(new EmptyValueTerm(), new StorageCapacityTransact(Source))).Append(u);
		}

		public override CodeGenerator Prepend(DataUnit u) {
			return new ContentStatsOption(u, this.Source.Gradient(u), Expression.Spot.Gradient(u));
		}

		/// <summary>
		/// Same test as ContentOption, but a named source gets the lazy nested marker.
		/// </summary>
		public override Marker ToDescriptor() {
			if (TypeMask.IsNamed(Source.Simplify().Options())) {
				return new Marker(TypeMask.LazyNested);
			} else {
				return Marker.Tertiary;
			}
		}

		public override Marker ToReference() {
			if (TypeMask.IsNamed(Source.Normalize().Options())) {
				return new Marker(TypeMask.LazyNested);
			}
			// Strict check: a source whose normalized options are not named is rejected rather
			// than marked.
			throw new InvalidTermException(Source, "Expected the storage entity");
		}

		public override string Translate(string pathsCount) {
			return string.Format(@"simulation.Bind({0}, function(r) {{
  return TranslationOptionModule.StorageContentStatsDynamicsExpression (r);
}})",
				Source.Describe(pathsCount));
		}

		public override ICodeGenerator CreateExpression(SimulationCodeTypes u) {
			return new ContentStatsOptionCodeExpressions(this);
		}

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes u, CodeExpression[] args) {
			// The indices are ignored, so plain and indexed reads are the same object.
			return new ContentStatsOptionCodeExpressions(this);
		}

		public override void EmitMember(CodeTypeMemberCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			ContentStatsMemberGenerator.AddContentStatsMembers(dt, types, options, Unit2, Source, Time);
		}

		public override void EmitStatements(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			ContentStatsMemberGenerator.AddContentStatsStatements(dt, types, options, Unit2, Source, Time);
		}

		public override void EmitStatementsAt(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options, int arg) {
			ContentStatsMemberGenerator.AddContentStatsStatementsAt(dt, types, options, arg, Unit2, Source, Time);
		}

		public override void EmitInitialization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			ContentStatsMemberGenerator.AppendContentStatsStatements(dt, types, options, Unit2, Source, Time);
		}

		public override void EmitFinalization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			ContentStatsMemberGenerator.InsertContentStatsStatements(dt, types, options, Unit2, Source, Time);
		}

		public override Expression GetStatements() {
			// Built from the source alone, so the unit and the time play no part in it.
			return new ContentStatsFunction(this.Source);
		}

		public override string ToString() {
			return "Storage.contentStats(" + this.Source + ")";
		}

		protected class ContentStatsOptionCodeExpressions : IRangeNode, ICodeGenerator {
			private DataUnit Unit;

			public ContentStatsOptionCodeExpressions(ContentStatsOption u) {
				// Source and time stay behind; the code form only needs the unit to find its delay
				// value.
				this.Unit = u.Unit2;
			}

			public virtual CodeExpression GetPointerExpression(SimulationCodeTypes u) {
				return ContentStatsMemberGenerator.GenerateDelayValue(u, this.Unit);
			}
		}
	}

}
