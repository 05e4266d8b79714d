/*
 * Models a storage's content as a compute node with two stages: the public constructor keeps only
 * the storage expression, and Prepend makes the bound copy by adding a data unit and taking the
 * source's gradient for it. Each Emit method hands that unit and source to ContentMemberGenerator.
 * Code reads go through ContentOptionCodeExpressions, which keeps only the unit. Append drops the
 * storage and yields a constant-zero emitter.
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
	/// The content of a storage, kept in a state field of the model: <c>Storage.content</c>.
	/// </summary>
	public class ContentOption : ComputeNodeBase {
		/// <summary>
		/// Null on a node made by the public constructor; only the bound copy from Prepend carries
		/// a unit into the emitters.
		/// </summary>
		protected DataUnit Unit2;

		protected Expression Source;

		/// <summary>
		/// Called by Prepend with the gradient of the source for the new unit.
		/// </summary>
		protected ContentOption(DataUnit u, Expression v) {
			this.Unit2 = u;
			this.Source = v;
		}

		public ContentOption(Expression u) {
			this.Unit2 = null;
			this.Source = u;
		}

		public override CodeGenerator Append(DataUnit u) {
			// Append never keeps the storage: it returns the emitter of the constant 0, appended
			// to the unit.
			return new IExpressionEmitter(new ConstantReturn(0)).Append(u);
		}

		public override CodeGenerator Prepend(DataUnit u) {
			return new ContentOption(u, this.Source.Gradient(u));
		}

		public override Marker ToDescriptor() {
			// Lenient check: a source whose simplified options are named gets the sized nested
			// marker, and any other source gets Marker.Tertiary instead of an error.
			if (TypeMask.IsNamed(Source.Simplify().Options())) {
				return new Marker(TypeMask.SizedNested);
			} else {
				return Marker.Tertiary;
			}
		}

		public override Marker ToReference() {
			if (TypeMask.IsNamed(Source.Normalize().Options())) {
				return new Marker(TypeMask.SizedNested);
			}
			// Strict form of ToDescriptor: a source whose normalized options are not named is
			// rejected here.
			throw new InvalidTermException(Source, "Expected the storage entity");
		}

		public override string Translate(string pathsCount) {
			// The doubled braces come out as single braces under string.Format; only {0} is
			// filled, with the source's description.
			return string.Format(@"simulation.Bind({0}, function(r) {{
  return TranslationOptionModule.StorageContentDynamicsExpression (r);
}})",
				Source.Describe(pathsCount));
		}

		public override ICodeGenerator CreateExpression(SimulationCodeTypes u) {
			// Plain and indexed requests give the same object, so the indices never reach the
			// content reads.
			return new ContentOptionCodeExpressions(this);
		}

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes u, CodeExpression[] args) {
			return new ContentOptionCodeExpressions(this);
		}

		public override void EmitMember(CodeTypeMemberCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			ContentMemberGenerator.AddContentMembers(dt, types, options, Unit2, Source);
		}

		public override void EmitStatements(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			ContentMemberGenerator.AddContentStatements(dt, types, options, Unit2, Source);
		}

		public override void EmitStatementsAt(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options, int arg) {
			ContentMemberGenerator.AddContentStatementsAt(dt, types, options, arg, Unit2, Source);
		}

		public override void EmitInitialization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			ContentMemberGenerator.AppendContentStatements(dt, types, options, Unit2, Source);
		}

		public override void EmitFinalization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			ContentMemberGenerator.InsertContentStatements(dt, types, options, Unit2, Source);
		}

		/// <summary>
		/// Built from the source alone, so bound and unbound nodes give the same selector.
		/// </summary>
		public override Expression GetStatements() {
			return new StorageContentSelector(this.Source);
		}

		public override string ToString() {
			return "Storage.content(" + this.Source + ")";
		}

		protected class ContentOptionCodeExpressions : IRoundOperator, ICodeGenerator {
			private DataUnit Unit;

			public ContentOptionCodeExpressions(ContentOption u) {
				// Copies only the unit; a node that was never bound passes null here.
				this.Unit = u.Unit2;
			}

			public virtual CodeExpression Render5(SimulationCodeTypes u) {
				return ContentMemberGenerator.GenerateDelayValue(u, this.Unit);
			}

			public virtual CodeExpression RenderNegated(SimulationCodeTypes u) {
				return ContentMemberGenerator.GetBaseContentExpression(u, this.Unit);
			}

			public virtual CodeExpression RenderAlt(SimulationCodeTypes u) {
				return ContentMemberGenerator.GetUtilisationExpression(u, this.Unit);
			}
		}
	}

}
