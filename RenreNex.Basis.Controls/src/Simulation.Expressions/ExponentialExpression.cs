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

namespace Simulation.Expressions {
	/// <summary>
	/// Represents the random exponential expression.
	/// </summary>
	public class ExponentialExpression : SpaceExpressionBase {

		/// <summary>
		/// The mean argument; it is rebound with each Append or Prepend, so the instance itself
		/// stays unchanged.
		/// </summary>
		private readonly Expression _arg;

		/// <summary>
		/// Initializes a new instance of the <see cref="Simulation.Expressions.ExponentialExpression" /> class.
		/// </summary>
		/// <param name="unit">The unit that owns the expression.</param>
		/// <param name="arg">The mean duration in time units.</param>
		protected ExponentialExpression (DataUnit unit, Expression arg) : base(unit) {
			_arg = arg;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Simulation.Expressions.ExponentialExpression" /> class.
		/// </summary>
		/// <param name="arg">The mean duration in time units.</param>
		public ExponentialExpression (Expression arg) {
			_arg = arg;
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			// Trace.Assert only reports the failure and does not stop the call, so a unit outside
			// a transact space still gets a bound copy.
			Trace.Assert (unit.GetContext ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			// Append binds the argument through Derivative, while Prepend uses Gradient; keep the
			// two paths distinct when adding new binding modes.
			return new ExponentialExpression (unit, _arg.Derivative (unit));
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			Trace.Assert (unit.GetContext ().IsTransactSpace (), "unit.Space.IsTransactSpace");
			return new ExponentialExpression (unit, _arg.Gradient (unit));
		}

		/// <summary>
		/// Get the type of the generated expression.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// Soft check: a non-scalar argument yields Marker.Tertiary instead of throwing, so
			// descriptor queries succeed on ill-typed input.
			if (!_arg.Simplify ().IsOption2 ()) {
				return Marker.Tertiary;
			}
			return new Marker (TypeMask.OptionalNested);
		}

		/// <summary>
		/// Get the checked type of the generated expression.
		/// </summary>
		public override Marker ToReference ()
		{
			// Strict counterpart of ToDescriptor; the same scalar test throws here, so both
			// methods must keep the same condition to agree.
			if (!_arg.Normalize ().IsOption2 ()) {
				throw new InvalidTermException (_arg, "The argument must be a scalar expression");
			}
			return new Marker (TypeMask.OptionalNested);
		}

		/// <summary>
		/// Generate the corresponded code by the translator for the specified object.
		/// </summary>
		/// <param name="exprValue">The name of the target value.</param>
		public override string Translate (string exprValue) {
			// The doubled braces are string.Format escapes and become single braces in the script;
			// the argument's script text is bound to mu before sampling.
			return string.Format (
				"simulation.Bind({0}, function(mu) {{ return {1}; }})",
				_arg.Describe (exprValue),
				GenerateExponentialBlock ()
			);
		}

		/// <summary>
		/// Generate the exponential block.
		/// </summary>
		private string GenerateExponentialBlock()
		{
			// Must use the parameter name mu declared by the lambda in Translate; renaming one
			// requires renaming the other.
			return "simulation.Return(TranslationOptionModule.ExponentialBlockExpression(mu))";
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new ExponentialBinding (this, types);
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		/// <param name="args">The argument(s) of the higher-order function.</param>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args)
		{
			return new ExponentialBinding (this, types, args);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			// Each Emit* method passes the bound Source and the argument to the builder variant
			// matching the emission stage.
			ExponentialCodeBuilder.AddExponentialGeneratorMember (source, types, options, this.expression, _arg);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExponentialCodeBuilder.AddExponentialGeneratorStatement (source, types, options, this.expression, _arg);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options, int level)
		{
			ExponentialCodeBuilder.AddExponentialGeneratorStatementAt (source, types, options, level, this.expression, _arg);
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer scope.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExponentialCodeBuilder.AddExponentialStatementPlain (source, types, options, this.expression, _arg);
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer loop scope.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExponentialCodeBuilder.AddExponentialStatementAlt (source, types, options, this.expression, _arg);
		}

		/// <summary>
		/// Get the computation for this object.
		/// </summary>
		public override Expression GetStatements ()
		{
			return new ExponentialOptional (_arg);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString ()
		{
			return "exponential(" + _arg + ")";
		}

		/// <summary>
		/// Represents the generator translation source.
		/// </summary>
		protected class ExponentialBinding : DistributionBindingBase, IRoundOperator, ICodeGenerator {

			/// <summary>
			/// The parent is kept so the bound Source is read at render time rather than copied at
			/// construction.
			/// </summary>
			private readonly ExponentialExpression _parent;
			private readonly Expression _arg;
			private readonly CodeExpression[] _args;

			/// <summary>
			/// Initializes a new instance of the <see cref="Simulation.Expressions.ExponentialExpression.ExponentialBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			public ExponentialBinding (ExponentialExpression parent, SimulationCodeTypes types) : this(parent, types, null) {
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="Simulation.Expressions.ExponentialExpression.ExponentialBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			/// <param name="args">The argument(s) of the higher-order function.</param>
			public ExponentialBinding (ExponentialExpression parent, SimulationCodeTypes types, CodeExpression[] args) {
				_parent = parent;
				_arg = parent._arg;
				_args = args;
			}

			private bool HasIndexedArguments ()
			{
				// Indexed arguments are used only when they were supplied and the owning context
				// has an index variable; otherwise the plain form is generated.
				return _args != null && _parent.expression.GetContext ().GetLayer () != null;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes types)
			{
				// Unlike CreateGenValue, this render passes the argument and ignores any indexed
				// arguments.
				return ExponentialCodeBuilder.CreateExponentialExpression (types, _parent.expression, _arg);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes types)
			{
				return ExponentialCodeBuilder.CreateExponentialValueExpression (types, _parent.expression, _arg);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes types)
			{
				return ExponentialCodeBuilder.CreateExponentialSeedExpression (types, _parent.expression, _arg);
			}

			public virtual CodeExpression CreateGenValue (SimulationCodeTypes types)
			{
				if (!HasIndexedArguments ()) {
					return ExponentialCodeBuilder.CreateExponentialExpression (types, _parent.expression);
				}
				return ExponentialCodeBuilder.CreateExponentialExpression (types, _args, _parent.expression);
			}
		}
	}
}
