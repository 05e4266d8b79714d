using System.CodeDom;

using App.CodeGeneration;
using App.Evaluation;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Translation {
	/// <summary>
	/// Represents the signal of random exponential events.
	/// </summary>
	public class SignalExpression : ComputeNodeBase {

		/// <summary>
		/// Null until the expression is bound by Prepend.
		/// </summary>
		private readonly DataUnit _unit;
		private readonly Expression _arg;

		/// <summary>
		/// Initializes a new instance of the <see cref="App.Translation.SignalExpression" /> class.
		/// </summary>
		/// <param name="unit">The unit that owns the expression.</param>
		/// <param name="arg">The mean duration in time units.</param>
		protected SignalExpression (DataUnit unit, Expression arg) {
			_unit = unit;
			_arg = arg;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="App.Translation.SignalExpression" /> class.
		/// </summary>
		/// <param name="arg">The mean duration in time units.</param>
		public SignalExpression (Expression arg) {
			_unit = null;
			_arg = arg;
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			// Append binds an empty signal instead of this one, so the appended form never
			// produces exponential events.
			return new EmptySignal ().Append (unit);
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			return new SignalExpression (unit, _arg.Gradient (unit));
		}

		private TypeMask GetDescriptorMask (TypeMask mask)
		{
			// A scalar (optional) argument yields the signal type; in the descriptor path anything
			// else falls back to the counter default.
			if (TypeMask.IsOptional (mask)) {
				return TypeMask.RangedFull;
			}
			return CounterDefaults.DefaultMask;
		}

		private TypeMask GetReferenceMask (TypeMask mask)
		{
			if (TypeMask.IsOptional (mask)) {
				return TypeMask.RangedFull;
			}
			// The strict path rejects what GetDescriptorMask maps to the default mask.
			throw new InvalidTermException (_arg, "Expected the argument to be a scalar expression");
		}

		/// <summary>
		/// Get the type of the generated expression.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			return new Marker (GetDescriptorMask (_arg.Simplify ().Options ()));
		}

		/// <summary>
		/// Get the checked type of the generated expression.
		/// </summary>
		public override Marker ToReference ()
		{
			return new Marker (GetReferenceMask (_arg.Normalize ().Options ()));
		}

		/// <summary>
		/// Generate the corresponded code by the translator for the specified object.
		/// </summary>
		/// <param name="exprValue">The name of the target value.</param>
		public override string Translate (string exprValue) {
			// The \n in the format string emits a line break into the script; the doubled braces
			// become literal braces.
			return string.Format (
				"simulation.Bind({0}, function(mu) {{\n  return simulation.Return (TranslationOptionModule.ExponentialSignal(mu));\n}})",
				_arg.Describe (exprValue)
			);
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new SignalBinding (this, types);
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		/// <param name="args">The argument(s) of the higher-order function.</param>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args)
		{
			return new SignalBinding (this, types, args);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options, int level)
		{
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer scope.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer loop scope.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		/// <summary>
		/// Get the computation for this object.
		/// </summary>
		public override Expression GetStatements ()
		{
			// An unbound expression, or one bound to a non-init unit, produces the signal; init
			// units get an empty signal.
			if (_unit == null || !_unit.IsInitUnit ()) {
				return new App.Evaluation.DoubleTerm (_arg);
			}
			return new App.Evaluation.EmptyBlockTerm ();
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString ()
		{
			return "Signal.exponential(" + _arg + ")";
		}

		/// <summary>
		/// Represents the generator translation source.
		/// </summary>
		protected class SignalBinding : CacheMetricExpressions.ExpressionBase, ICodeGenerator {
			private readonly IRoundOperator _operand;

			/// <summary>
			/// Initializes a new instance of the <see cref="App.Translation.SignalExpression.SignalBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			public SignalBinding (SignalExpression parent, SimulationCodeTypes types) {
				// The cast throws InvalidCastException if the argument's generator does not
				// implement IRoundOperator.
				this._operand = (IRoundOperator)parent._arg.CreateExpression (types);
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="App.Translation.SignalExpression.SignalBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			/// <param name="args">The argument(s) of the higher-order function.</param>
			public SignalBinding (SignalExpression parent, SimulationCodeTypes types, CodeExpression[] args) {
				this._operand = (IRoundOperator)parent._arg.CreateIndexedExpression (types, args);
			}

			/// <summary>
			/// Returns an expression of the exponential signal.
			/// </summary>
			public virtual CodeExpression GetPlainExpression (SimulationCodeTypes types)
			{
				return ExponentialMapCDelegateBuilder.CreateExponentialMapCDelegate (types, _operand);
			}
		}
	}
}
