using System;
using System.CodeDom;
using System.Diagnostics;

using App.Blocks;
using App.CodeGeneration;
using App.Facility;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Expressions;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes {

	/// <summary>
	/// The node that defines an expression for the split block.
	/// </summary>
	public class SplitBlockOption : ComputeNodeBase {
		/// <summary>
		/// The unit where the equation is declared.
		/// </summary>
		protected DataUnit Value;

		/// <summary>
		/// The expression to modify.
		/// </summary>
		protected Expression Source;

		/// <summary>
		/// The delay unit.
		/// </summary>
		protected DataUnit Delay;

		/// <summary>
		/// The entity unit.
		/// </summary>
		protected DataUnit Entity;

		/// <summary>
		/// Initializes a new instance of the <see cref="SplitBlockOption"/> class.
		/// </summary>
		/// <param name="u">The unit where the equation is declared.</param>
		/// <param name="v">The expression to modify.</param>
		/// <param name="w">The delay unit.</param>
		/// <param name="x">The entity unit.</param>
		public SplitBlockOption(DataUnit u, Expression v, DataUnit w, DataUnit x) {
			this.Value = u;
			this.Source = v;
			this.Delay = w;
			this.Entity = x;
		}

		/// <summary>
		/// Returns the generator for the specified unit.
		/// </summary>
		/// <param name="u">The unit.</param>
		public override CodeGenerator Append(DataUnit u) {
			// Append delegates to a fresh ExpressionBuilder and uses none of this node's fields.
			return new App.Blocks.ExpressionBuilder().Append(u);
		}

		/// <summary>
		/// Return a new node after registering the dependent units.
		/// </summary>
		/// <param name="u">The unit where the equation is declared.</param>
		public override CodeGenerator Prepend(DataUnit u) {
			Trace.Assert(u == this.Value, "unit == value");
			u.GetChildren().Append(this.Delay);
			u.GetChildren().Append(this.Entity);
			u.GetInputs().Append(this.Entity);
			// Prepend does not change this node; it returns a new one whose source is the gradient
			// with respect to u. Entity is both child and input of the declaring unit, while Delay
			// is only a child.
			return new SplitBlockOption(this.Value, this.Source.Gradient(u), this.Delay, this.Entity);
		}

		/// <summary>
		/// Gets the equation type.
		/// </summary>
		public override Marker ToDescriptor() {
			// The type is TaggedOptional whatever the source, and there is no input check, unlike
			// the smoothing node.
			return new Marker(TypeMask.TaggedOptional);
		}

		/// <summary>
		/// Gets the equation init type.
		/// </summary>
		public override Marker ToReference() {
			return new Marker(TypeMask.TaggedOptional);
		}

		/// <summary>
		/// Translates this expression.
		/// </summary>
		/// <param name="pathsCount">The script variable that provides the item map.</param>
		public override string Translate(string pathsCount) {
			// The source is bound first and the delay is read lazily through simulation.Delay.
			// With pathsCount "m" and delay id 4, x returns m.get_Map().eval().get_Item(4).
			return string.Format(@"simulation.Bind({0}, function(n) {{
  var x = simulation.Delay(function() {{ return {1}.get_Map().eval().get_Item({2}); }});
  return simulation.Return(TranslationOptionModule.SplitBlock (n, x));
}})",
				Source.Describe(pathsCount),
				pathsCount,
				Delay.GetId());
		}

		/// <summary>
		/// Returns the code expressions of the node.
		/// </summary>
		/// <param name="u">The code types.</param>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes u) {
			return new SplitBlockCodeExpressions(this, u);
		}

		/// <summary>
		/// Returns the code expressions of the node.
		/// </summary>
		/// <param name="u">The code types.</param>
		/// <param name="args">The index arguments.</param>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes u, CodeExpression[] args) {
			return new SplitBlockCodeExpressions(this, u, args);
		}

		/// <summary>
		/// No members or statements are emitted; the code comes from
		/// SplitBlockCodeExpressions.Render.
		/// </summary>
		public override void EmitMember(CodeTypeMemberCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
		}

		public override void EmitStatements(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
		}

		public override void EmitStatementsAt(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options, int arg) {
		}

		public override void EmitInitialization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
		}

		public override void EmitFinalization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
		}

		/// <summary>Return the string representation of this expression.</summary>
		public override string ToString() {
			if (this.Value.GetPriority() == 0) {
				return "split-block..";
			} else {
				return this.Value.Describe();
			}
		}

		/// <summary>
		/// Gets the simulation block.
		/// </summary>
		public override Expression GetStatements() {
			// An init unit gets an identity block, so splitting applies only to the non-initial
			// equation; a null Value also takes the split path.
			if (this.Value == null || !this.Value.IsInitUnit()) {
				return new SplitBlock(this.Source, CodeGenerator.Unwrap(this.Delay.GetValue()));
			}
			return new IdentityBlock();
		}

		/// <summary>
		/// Provides with the code expressions.
		/// </summary>
		protected class SplitBlockCodeExpressions : ISubtractOperator, ICodeGenerator {
			private IRoundOperator Operand;
			private ISubtractOperator Delay;

			/// <summary>
			/// Initializes a new instance of the <see cref="SplitBlockOption.SplitBlockCodeExpressions"/> class.
			/// </summary>
			/// <param name="u">The node.</param>
			/// <param name="v">The code types.</param>
			public SplitBlockCodeExpressions(SplitBlockOption u, SimulationCodeTypes v) {
				// The casts throw if the source or delay generator does not implement the needed
				// operator interface.
				this.Operand = (IRoundOperator)u.Source.CreateExpression(v);
				this.Delay = (ISubtractOperator)u.Delay.GetValue().CreateExpression(v);
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="SplitBlockOption.SplitBlockCodeExpressions"/> class.
			/// </summary>
			/// <param name="u">The node.</param>
			/// <param name="v">The code types.</param>
			/// <param name="w">The index arguments.</param>
			public SplitBlockCodeExpressions(SplitBlockOption u, SimulationCodeTypes v, CodeExpression[] w) {
				// The same index arguments are passed to both source and delay, so both are
				// indexed alike.
				this.Operand = (IRoundOperator)u.Source.CreateIndexedExpression(v, w);
				this.Delay = (ISubtractOperator)u.Delay.GetValue().CreateIndexedExpression(v, w);
			}

			/// <summary>
			/// Returns the split block expression.
			/// </summary>
			/// <param name="u">The code types.</param>
			public virtual CodeExpression Render(SimulationCodeTypes u) {
				return SplitBlockCodeGen.Render(u, this.Operand, this.Delay);
			}
		}

		/// <summary>
		/// Represents the split block entity unit.
		/// </summary>
		public class SplitBlockEntityUnit : UnsupportedComputeNode {
			private SplitBlockOption Owner;

			/// <summary>
			/// Initializes a new instance of the <see cref="SplitBlockOption.SplitBlockEntityUnit"/> class.
			/// </summary>
			/// <param name="u">The split block node.</param>
			public SplitBlockEntityUnit(SplitBlockOption u) {
				this.Owner = u;
			}

			/// <summary>
			/// The operation is not supported.
			/// </summary>
			public override CodeGenerator Append(DataUnit u) {
				throw new InvalidOperationException();
			}

			/// <summary>
			/// Returns the same node for the entity unit.
			/// </summary>
			/// <param name="u">The entity unit.</param>
			public override CodeGenerator Prepend(DataUnit u) {
				// Prepend only checks the unit; the entity unit adds no dependencies, unlike the
				// smoothing entity unit.
				Trace.Assert(u == Owner.Entity, "unit == split.entity");
				return this;
			}

			/// <summary>
			/// Gets the equation type.
			/// </summary>
			public override Marker ToDescriptor() {
				return new Marker(TypeMask.Volatile);
			}

			/// <summary>
			/// Gets the equation init type.
			/// </summary>
			public override Marker ToReference() {
				return new Marker(TypeMask.Volatile);
			}

			/// <summary>
			/// Translates this expression.
			/// </summary>
			public override string Translate(string pathsCount) {
				return "simulation.Return(TranslationOptionModule.None())";
			}

			public override void EmitMember(CodeTypeMemberCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			}

			public override void EmitStatements(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			}

			public override void EmitStatementsAt(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options, int arg) {
			}

			public override void EmitInitialization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			}

			public override void EmitFinalization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			}

			/// <summary>Return the string representation of this expression.</summary>
			public override string ToString() {
				return "(... the split block entity unit ...)";
			}

			/// <summary>
			/// The operation is not supported.
			/// </summary>
			public override Expression GetStatements() {
				throw new NotSupportedException();
			}
		}
	}
}
