using System.CodeDom;

using App.CodeGeneration;
using App.Evaluation;
using App.Expressions;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Translation {
	/// <summary>
	/// Represents the stream of random exponential arrivals.
	/// </summary>
	public class StreamExpression : ComputeNodeBase {

		/// <summary>
		/// Null until the expression is bound by Prepend.
		/// </summary>
		private readonly DataUnit _unit;
		private readonly Expression _arg;

		/// <summary>
		/// Initializes a new instance of the <see cref="App.Translation.StreamExpression" /> class.
		/// </summary>
		/// <param name="unit">The unit that owns the expression.</param>
		/// <param name="arg">The mean duration in time units.</param>
		protected StreamExpression (DataUnit unit, Expression arg) {
			_unit = unit;
			_arg = arg;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="App.Translation.StreamExpression" /> class.
		/// </summary>
		/// <param name="arg">The mean duration in time units.</param>
		public StreamExpression (Expression arg) {
			_unit = null;
			_arg = arg;
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			// Append binds an empty stream, so the appended form generates no arrivals.
			return new EmptyStream ().Append (unit);
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			return new StreamExpression (unit, _arg.Gradient (unit));
		}

		private TypeMask GetDescriptorMask (TypeMask mask)
		{
			// A scalar argument maps to the stream type; in the descriptor path anything else
			// falls back to the counter default.
			if (TypeMask.IsOptional (mask)) {
				return TypeMask.TypedFull;
			}
			return CounterDefaults.DefaultMask;
		}

		private TypeMask GetReferenceMask (TypeMask mask)
		{
			if (TypeMask.IsOptional (mask)) {
				return TypeMask.TypedFull;
			}
			// The strict path throws where the descriptor path returns the default mask.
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
			// The doubled braces become literal braces, and \n puts a line break into the script.
			return string.Format (
				"simulation.Bind({0}, function(mu) {{\n  return simulation.Return (TranslationOptionModule.ExponentialStream(mu));\n}})",
				_arg.Describe (exprValue)
			);
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new StreamBinding (this, types);
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		/// <param name="args">The argument(s) of the higher-order function.</param>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args)
		{
			return new StreamBinding (this, types, args);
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
			// An unbound expression, or one bound to a non-init unit, yields the stream; init
			// units get an empty stream.
			if (_unit == null || !_unit.IsInitUnit ()) {
				return new ExponentialStream (_arg);
			}
			return new EmptyStreamExpression ();
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString ()
		{
			return "Stream.exponential(" + _arg + ")";
		}

		/// <summary>
		/// Represents the generator translation source.
		/// </summary>
		protected class StreamBinding : App.Expressions.CodeStreamBase, ICodeGenerator {
			private readonly IRoundOperator _operand;

			/// <summary>
			/// Initializes a new instance of the <see cref="App.Translation.StreamExpression.StreamBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			public StreamBinding (StreamExpression parent, SimulationCodeTypes types) {
				// The cast throws if the argument's generator is not an IRoundOperator.
				this._operand = (IRoundOperator)parent._arg.CreateExpression (types);
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="App.Translation.StreamExpression.StreamBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			/// <param name="args">The argument(s) of the higher-order function.</param>
			public StreamBinding (StreamExpression parent, SimulationCodeTypes types, CodeExpression[] args) {
				this._operand = (IRoundOperator)parent._arg.CreateIndexedExpression (types, args);
			}

			/// <summary>
			/// Returns an expression of the exponential stream.
			/// </summary>
			public virtual CodeExpression GetInitExpression (SimulationCodeTypes types)
			{
				return ExponentialMapCodeBuilder.CreateExponentialMapCall (types, _operand);
			}
		}
	}
}
