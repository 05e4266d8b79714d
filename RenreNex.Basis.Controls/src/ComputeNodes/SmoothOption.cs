using System;
using System.CodeDom;
using System.Diagnostics;

using App.CodeGeneration;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Expressions;
using Simulation.Expressions;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes {

	/// <summary>
	/// The node that defines an expression for the smooth synchronization.
	/// </summary>
	public class SmoothOption : ComputeNodeBase {
		/// <summary>
		/// The unit where the equation is declared.
		/// </summary>
		protected DataUnit Value;

		/// <summary>
		/// The input unit.
		/// </summary>
		protected DataUnit InputValue;

		/// <summary>
		/// The delay unit.
		/// </summary>
		protected DataUnit DelayValue;

		/// <summary>
		/// The initial value unit.
		/// </summary>
		protected DataUnit InitialValue;

		/// <summary>
		/// The entity unit.
		/// </summary>
		protected DataUnit Entity;

		/// <summary>
		/// The order of smoothing.
		/// </summary>
		protected int Order;

		/// <summary>
		/// The source expression of the equation.
		/// </summary>
		protected Expression Delay;

		/// <summary>
		/// Initializes a new instance of the <see cref="SmoothOption"/> class.
		/// </summary>
		/// <param name="u">The unit where the equation is declared.</param>
		/// <param name="v">The input unit.</param>
		/// <param name="w">The delay unit.</param>
		/// <param name="x">The initial value unit.</param>
		/// <param name="y">The entity unit.</param>
		/// <param name="z">The order of smoothing.</param>
		/// <param name="aa">The source expression of the equation.</param>
		public SmoothOption(DataUnit u, DataUnit v, DataUnit w, DataUnit x, DataUnit y, int z, Expression aa) {
			this.Value = u;
			this.InputValue = v;
			this.DelayValue = w;
			this.InitialValue = x;
			this.Entity = y;
			this.Order = z;
			this.Delay = aa;
		}

		/// <summary>
		/// Returns the generator for the initial unit.
		/// </summary>
		/// <param name="u">The initial unit.</param>
		public override CodeGenerator Append(DataUnit u) {
			// Append accepts only the init unit of Value and binds it to the derivative of Delay
			// with respect to that unit, so the initial value comes from the equation's source
			// expression.
			Trace.Assert(u == this.Value.GetInitUnit(), "unit == value.Initial");
			return new BindingWrapper(u, this.Delay.Derivative(u));
		}

		/// <summary>
		/// Registers the dependent units within the specified unit.
		/// </summary>
		/// <param name="u">The unit where the equation is declared.</param>
		public override CodeGenerator Prepend(DataUnit u) {
			// Prepend must be called with the declaring unit, and that unit must own an init unit,
			// because Append and ToReference both read Value.GetInitUnit().
			Trace.Assert(u == this.Value, "unit == value");
			Trace.Assert(u.IsInitOwned(), "unit.HasInitial");
			// Input, delay, initial value and entity are registered as children of the declaring
			// unit, so they are tied to the equation declared here.
			u.GetChildren().Append(this.InputValue);
			u.GetChildren().Append(this.DelayValue);
			u.GetChildren().Append(this.InitialValue);
			u.GetChildren().Append(this.Entity);
			// Entity is also added as an input, unlike the other three, so the declaring unit
			// depends on the entity unit as well as owning it.
			u.GetInputs().Append(this.Entity);
			return this;
		}

		/// <summary>
		/// Gets the equation type.
		/// </summary>
		public override Marker ToDescriptor() {
			// Only an Option2 init unit gives the Optional type and anything else falls back to
			// Tertiary here, while ToReference throws for the same case; the descriptor is lenient
			// and the reference check is strict.
			if (!Value.GetInitUnit().GetStyle().IsOption2()) {
				return Marker.Tertiary;
			} else {
				return new Marker(TypeMask.Optional);
			}
		}

		/// <summary>
		/// Gets the initial equation type.
		/// </summary>
		public override Marker ToReference() {
			if (this.Value.GetInitUnit().GetStyle().IsOption2()) {
				return new Marker(TypeMask.Optional);
			}
			// The error points at the source expression, since the init unit has no term of its
			// own to report.
			throw new InvalidTermException(this.Delay, Core.ResourceStrings.Get("Scalar_Init_Smooth"));
		}

		/// <summary>
		/// Translates this expression.
		/// </summary>
		/// <param name="pathsCount">The script variable that provides the item map.</param>
		public override string Translate(string pathsCount) {
			// Input and delay are read through simulation.Delay, so each map lookup runs when
			// SmoothN asks for it rather than when Bind runs. Braces are doubled for
			// string.Format. With pathsCount "m", init id 3, input id 5, delay id 7 and order 2,
			// the script binds m.get_Map().eval().get_Item(3) and returns SmoothN(x, t, 2, i).
			return string.Format(@"simulation.Bind({0}.get_Map().eval().get_Item({1}), function(i) {{
  var x = simulation.Delay(function() {{
    return {0}.get_Map().eval().get_Item({2});
  }});
  var t = simulation.Delay(function() {{
    return {0}.get_Map().eval().get_Item({3});
  }});
  return simulation.Return(TranslationOptionModule.SmoothN(x, t, {4}, i));
}})",
				pathsCount,
				this.Value.GetInitUnit().GetId(),
				this.InputValue.GetId(),
				this.DelayValue.GetId(),
				this.Order);
		}

		/// <summary>
		/// Returns the code expressions of the node.
		/// </summary>
		/// <param name="u">The code types.</param>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes u) {
			return new SmoothCodeExpressions(this, u);
		}

		/// <summary>
		/// Returns the code expressions of the node.
		/// </summary>
		/// <param name="u">The code types.</param>
		/// <param name="args">The index arguments.</param>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes u, CodeExpression[] args) {
			return new SmoothCodeExpressions(this, u, args);
		}

		/// <summary>
		/// Declares the equation data.
		/// </summary>
		/// <param name="dt">The member collection where we will declare the equation data.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitMember(CodeTypeMemberCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			// Every emit method forwards Value and Order only; the input and delay units are
			// emitted by the synchronization unit.
			ExpressionCodeGen.EmitMember(dt, types, options, this.Value, this.Order);
		}

		/// <summary>
		/// Emits the equation statements.
		/// </summary>
		/// <param name="dt">The statement collection.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitStatements(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			ExpressionCodeGen.EmitStatements(dt, types, options, this.Value, this.Order);
		}

		/// <summary>
		/// Emits the equation statements.
		/// </summary>
		/// <param name="dt">The statement collection.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		/// <param name="arg">The additional argument.</param>
		public override void EmitStatementsAt(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options, int arg) {
			ExpressionCodeGen.EmitStatementsAt(dt, types, options, arg, this.Value, this.Order);
		}

		/// <summary>
		/// Emits the initialization statements.
		/// </summary>
		/// <param name="dt">The statement collection.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitInitialization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			ExpressionCodeGen.EmitInitialization(dt, types, options, this.Value, this.Order);
		}

		/// <summary>
		/// Emits the finalization statements.
		/// </summary>
		/// <param name="dt">The statement collection.</param>
		/// <param name="types">The code types.</param>
		/// <param name="options">The code generation options.</param>
		public override void EmitFinalization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
			ExpressionCodeGen.EmitFinalization(dt, types, options, this.Value, this.Order);
		}

		/// <summary>Return the string representation of this expression.</summary>
		public override string ToString() {
			// A unit with priority 0 has no description of its own, so a fixed placeholder is
			// shown.
			if (this.Value.GetPriority() == 0) {
				return "smooth..";
			} else {
				return this.Value.Describe();
			}
		}

		/// <summary>
		/// Gets the simulation block.
		/// </summary>
		public override Expression GetStatements() {
			// The block takes the unwrapped current values of input, delay and init unit, and
			// Order unchanged, so it reflects the units at the time of the call.
			return new SmoothNBlock(
				CodeGenerator.Unwrap(this.InputValue.GetValue()),
				CodeGenerator.Unwrap(this.DelayValue.GetValue()),
				this.Order,
				CodeGenerator.Unwrap(this.Value.GetInitUnit().GetValue()));
		}

		/// <summary>
		/// Provides with the code expressions.
		/// </summary>
		protected class SmoothCodeExpressions : IRoundOperator, ICodeGenerator {
			private SmoothOption Owner;
			private CodeExpression[] Arguments;

			/// <summary>
			/// Initializes a new instance of the <see cref="SmoothOption.SmoothCodeExpressions"/> class.
			/// </summary>
			/// <param name="u">The node.</param>
			/// <param name="v">The code types.</param>
			public SmoothCodeExpressions(SmoothOption u, SimulationCodeTypes v) : this(u, v, null) {
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="SmoothOption.SmoothCodeExpressions"/> class.
			/// </summary>
			/// <param name="u">The node.</param>
			/// <param name="v">The code types.</param>
			/// <param name="w">The index arguments.</param>
			public SmoothCodeExpressions(SmoothOption u, SimulationCodeTypes v, CodeExpression[] w) {
				this.Owner = u;
				this.Arguments = w;
			}

			/// <summary>
			/// Return true if the index arguments are to be used.
			/// </summary>
			private bool IsSubsequentExpr() {
				// Index arguments are used only when they are given and the declaring unit's
				// context has an initial unit; otherwise the unindexed expressions are produced
				// even if arguments were passed.
				return (this.Arguments != null) && (Owner.Value.GetContext().GetLayer() != null);
			}

			/// <summary>
			/// Returns an initial value expression.
			/// </summary>
			/// <param name="u">The code types.</param>
			public virtual CodeExpression Render5(SimulationCodeTypes u) {
				if (this.IsSubsequentExpr()) {
					return ExpressionCodeGen.GetInitialExpression(u, this.Arguments, Owner.Value);
				} else {
					return ExpressionCodeGen.GetInitialExpression(u, Owner.Value);
				}
			}

			/// <summary>
			/// Returns a continuous expression.
			/// </summary>
			/// <param name="u">The code types.</param>
			public virtual CodeExpression RenderNegated(SimulationCodeTypes u) {
				if (this.IsSubsequentExpr()) {
					return ExpressionCodeGen.GetContinuousExpression(u, this.Arguments, Owner.Value);
				} else {
					return ExpressionCodeGen.GetContinuousExpression(u, Owner.Value);
				}
			}

			/// <summary>
			/// Returns budget expression.
			/// </summary>
			/// <param name="u">The code types.</param>
			public virtual CodeExpression RenderAlt(SimulationCodeTypes u) {
				if (this.IsSubsequentExpr()) {
					return ExpressionCodeGen.GetBudgetExpression(u, this.Arguments, Owner.Value);
				} else {
					return ExpressionCodeGen.GetBudgetExpression(u, Owner.Value);
				}
			}

		}

		/// <summary>
		/// Represents the smooth synchronization unit.
		/// </summary>
		public class SmoothSynchronizationUnit : UnsupportedComputeNode {
			/// <summary>
			/// This unit holds the source expressions only to point errors at the right term.
			/// </summary>
			private SmoothOption Owner;
			private Expression InputSource;
			private Expression DelaySource;

			/// <summary>
			/// Initializes a new instance of the <see cref="SmoothOption.SmoothSynchronizationUnit"/> class.
			/// </summary>
			/// <param name="u">The smooth node.</param>
			/// <param name="v">The input expression.</param>
			/// <param name="w">The delay expression.</param>
			public SmoothSynchronizationUnit(SmoothOption u, Expression v, Expression w) {
				this.Owner = u;
				this.InputSource = v;
				this.DelaySource = w;
			}

			/// <summary>
			/// The operation is not supported.
			/// </summary>
			public override CodeGenerator Append(DataUnit u) {
				throw new InvalidOperationException();
			}

			/// <summary>
			/// Registers the dependent units within the specified unit.
			/// </summary>
			/// <param name="u">The unit.</param>
			public override CodeGenerator Prepend(DataUnit u) {
				// Value, input, delay and entity become inputs here, so the synchronization unit
				// depends on all of them.
				u.GetInputs().Append(this.Owner.Value);
				u.GetInputs().Append(this.Owner.InputValue);
				u.GetInputs().Append(this.Owner.DelayValue);
				u.GetInputs().Append(this.Owner.Entity);
				return this;
			}

			/// <summary>
			/// Gets the equation type.
			/// </summary>
			public override Marker ToDescriptor() {
				// Both input and delay must be Option2; either one failing gives Tertiary.
				if (!Owner.InputValue.GetStyle().IsOption2()) {
					return Marker.Tertiary;
				}
				if (!Owner.DelayValue.GetStyle().IsOption2()) {
					return Marker.Tertiary;
				}
				return new Marker(TypeMask.Optional);
			}

			/// <summary>
			/// Gets the initial equation type.
			/// </summary>
			public override Marker ToReference() {
				// The input is checked before the delay, so when both are wrong only the input
				// error is reported.
				if (!Owner.InputValue.GetStyle().IsOption2()) {
					throw new InvalidTermException(this.InputSource, Core.ResourceStrings.Get("Scalar_Input_Smooth"));
				}
				if (!Owner.DelayValue.GetStyle().IsOption2()) {
					throw new InvalidTermException(this.DelaySource, Core.ResourceStrings.Get("Scalar_Delay_Smooth"));
				}
				return new Marker(TypeMask.Optional);
			}

			/// <summary>
			/// Translates this expression.
			/// </summary>
			public override string Translate(string pathsCount) {
				// The synchronization unit contributes nothing to the script; the smoothing there
				// happens in the node's own Translate.
				return "simulation.Return(TranslationOptionModule.None())";
			}

			/// <summary>
			/// Declares the synchronization data.
			/// </summary>
			public override void EmitMember(CodeTypeMemberCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
				// All synchronization code is emitted with the value, input and delay units and
				// the order, the data the node's own emit methods leave out.
				ExpressionCodeGen.SynchronizationCodeGen.EmitMember(dt, types, options, Owner.Value, Owner.InputValue, Owner.DelayValue, Owner.Order);
			}

			/// <summary>
			/// Emits the synchronization statements.
			/// </summary>
			public override void EmitStatements(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
				ExpressionCodeGen.SynchronizationCodeGen.EmitStatements(dt, types, options, Owner.Value, Owner.InputValue, Owner.DelayValue, Owner.Order);
			}

			/// <summary>
			/// Emits the synchronization statements.
			/// </summary>
			public override void EmitStatementsAt(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options, int arg) {
				ExpressionCodeGen.SynchronizationCodeGen.EmitStatementsAt(dt, types, options, arg, Owner.Value, Owner.InputValue, Owner.DelayValue, Owner.Order);
			}

			/// <summary>
			/// Emits the initialization statements.
			/// </summary>
			public override void EmitInitialization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
				ExpressionCodeGen.SynchronizationCodeGen.EmitInitialization(dt, types, options, Owner.Value, Owner.InputValue, Owner.DelayValue, Owner.Order);
			}

			/// <summary>
			/// Emits the finalization statements.
			/// </summary>
			public override void EmitFinalization(CodeStatementCollection dt, SimulationCodeTypes types, CodeGenOptions options) {
				ExpressionCodeGen.SynchronizationCodeGen.EmitFinalization(dt, types, options, Owner.Value, Owner.InputValue, Owner.DelayValue, Owner.Order);
			}

			/// <summary>Return the string representation of this expression.</summary>
			public override string ToString() {
				return "(... the smooth synchronization unit ...)";
			}

			/// <summary>
			/// The operation is not supported.
			/// </summary>
			public override Expression GetStatements() {
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Represents the smooth entity unit.
		/// </summary>
		public class SmoothEntityUnit : UnsupportedComputeNode {
			private SmoothOption Owner;

			/// <summary>
			/// Initializes a new instance of the <see cref="SmoothOption.SmoothEntityUnit"/> class.
			/// </summary>
			/// <param name="u">The smooth node.</param>
			public SmoothEntityUnit(SmoothOption u) {
				this.Owner = u;
			}

			/// <summary>
			/// The operation is not supported.
			/// </summary>
			public override CodeGenerator Append(DataUnit u) {
				throw new InvalidOperationException();
			}

			/// <summary>
			/// Registers the initial unit within the entity unit.
			/// </summary>
			/// <param name="u">The entity unit.</param>
			public override CodeGenerator Prepend(DataUnit u) {
				// The entity unit takes the init unit of Value as its input, so the entity depends
				// on the initial value.
				Trace.Assert(u == Owner.Entity, "unit == smooth.entity");
				u.GetInputs().Append(this.Owner.Value.GetInitUnit());
				return this;
			}

			/// <summary>
			/// Gets the equation type.
			/// </summary>
			public override Marker ToDescriptor() {
				// Entity units are always Volatile, in both the descriptor and the reference.
				return new Marker(TypeMask.Volatile);
			}

			/// <summary>
			/// Gets the initial equation type.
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

			/// <summary>
			/// The entity unit emits no code; it exists only to carry the dependency.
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
				return "(... the smooth entity unit ...)";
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
