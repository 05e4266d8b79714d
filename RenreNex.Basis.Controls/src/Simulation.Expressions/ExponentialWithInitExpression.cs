using System.CodeDom;

using App.Facility;
using App.FunctionTerms;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace Simulation.Expressions {
	/// <summary>
	/// Represents the random exponential expression with an optional initial value.
	/// </summary>
	public class ExponentialWithInitExpression : App.Blocks.ExpressionBase {

		/// <summary>
		/// The initial value lives in the base class as Initial and may be null.
		/// </summary>
		private readonly Expression _arg;

		/// <summary>
		/// Initializes a new instance of the <see cref="Simulation.Expressions.ExponentialWithInitExpression" /> class.
		/// </summary>
		/// <param name="unit">The unit that owns the expression.</param>
		/// <param name="arg">The mean duration in time units.</param>
		/// <param name="init">The initial value.</param>
		protected ExponentialWithInitExpression (DataUnit unit, Expression arg, Expression init) : base(unit, init) {
			_arg = arg;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Simulation.Expressions.ExponentialWithInitExpression" /> class.
		/// </summary>
		/// <param name="arg">The mean duration in time units.</param>
		public ExponentialWithInitExpression (Expression arg) {
			_arg = arg;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Simulation.Expressions.ExponentialWithInitExpression" /> class.
		/// </summary>
		/// <param name="arg">The mean duration in time units.</param>
		/// <param name="init">The initial value.</param>
		public ExponentialWithInitExpression (Expression arg, Expression init) : base(init) {
			_arg = arg;
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			Expression arg = _arg.Derivative (unit);
			// A null Initial must stay null: calling Gradient on it would throw, so the null case
			// is handled separately.
			if (this.argument == null) {
				return new ExponentialWithInitExpression (unit, arg, null);
			}
			// Append uses Derivative for the argument but Gradient for the initial value.
			return new ExponentialWithInitExpression (unit, arg, this.argument.Gradient (unit));
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			Expression arg = _arg.Gradient (unit);
			if (this.argument == null) {
				return new ExponentialWithInitExpression (unit, arg, null);
			}
			return new ExponentialWithInitExpression (unit, arg, this.argument.Gradient (unit));
		}

		/// <summary>
		/// Get the type of the generated expression.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// A non-scalar argument yields Tertiary; otherwise the base class decides the type,
			// which may take Initial into account.
			if (!_arg.Simplify ().IsOption2 ()) {
				return Marker.Tertiary;
			}
			return base.ToDescriptor ();
		}

		/// <summary>
		/// Get the checked type of the generated expression.
		/// </summary>
		public override Marker ToReference ()
		{
			// Throws for a non-scalar argument before deferring to the base check.
			if (!_arg.Normalize ().IsOption2 ()) {
				throw new InvalidTermException (_arg, "The argument must be a scalar expression");
			}
			return base.ToReference ();
		}

		/// <summary>
		/// Generate the corresponded code by the translator for the specified object.
		/// </summary>
		/// <param name="exprValue">The name of the target value.</param>
		public override string Translate (string exprValue) {
			return string.Format (
				"simulation.Bind({0}, function(mu) {{ return {1}; }})",
				_arg.Describe (exprValue),
				GenerateExponential ()
			);
		}

		/// <summary>
		/// Generate the exponential sample.
		/// </summary>
		private string GenerateExponential ()
		{
			// The name mu has to match the lambda parameter emitted by Translate.
			return "simulation.Return(TranslationOptionModule.Exponential(mu))";
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new ExponentialWithInitBinding (this, types);
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		/// <param name="args">The argument(s) of the higher-order function.</param>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args)
		{
			return new ExponentialWithInitBinding (this, types, args);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExponentialSampleCodeBuilder.AddExponentialSampleMember (source, types, options, this.source, _arg, this.argument);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExponentialSampleCodeBuilder.AddExponentialSampleStatement (source, types, options, this.source, _arg, this.argument);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options, int level)
		{
			ExponentialSampleCodeBuilder.AddExponentialSampleStatementAt (source, types, options, level, this.source, _arg, this.argument);
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer scope.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExponentialSampleCodeBuilder.AddExponentialSampleStatementPlain (source, types, options, this.source, _arg, this.argument);
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer loop scope.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExponentialSampleCodeBuilder.AddExponentialSampleStatementAlt (source, types, options, this.source, _arg, this.argument);
		}

		/// <summary>
		/// Get the computation for this object.
		/// </summary>
		public override Expression GetStatements ()
		{
			// Init units wrap the computation in InitWrapper so it is treated as initialisation;
			// other units get it unwrapped.
			if (this.source.IsInitUnit ()) {
				return new InitWrapper (new ExponentialOptional (_arg, this.argument));
			}
			return new ExponentialOptional (_arg, this.argument);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString ()
		{
			// The initial value is printed only when present, for example "(m, i)" versus "(m)".
			string args = this.argument != null ? "(" + _arg + ", " + this.argument + ")" : "(" + _arg + ")";

			// A null Source means the expression has not been bound to a unit yet.
			if (this.source == null) {
				return "exponential " + args;
			} else if (this.source.IsInitUnit ()) {
				return "init (exponential:" + this.source.GetId () + " " + args + ")";
			} else if (this.source.IsInitOwned ()) {
				return "exponential:" + this.source.GetInitUnit ().GetId () + " " + args;
			} else {
				return "exponential:" + this.source.GetId () + " " + args;
			}
		}

		/// <summary>
		/// Represents the generator translation source.
		/// </summary>
		protected class ExponentialWithInitBinding : App.CodeGeneration.DistributionBindingBase, IRoundOperator, ICodeGenerator {

			private readonly ExponentialWithInitExpression _parent;
			private readonly CodeExpression[] _args;

			/// <summary>
			/// Initializes a new instance of the <see cref="Simulation.Expressions.ExponentialWithInitExpression.ExponentialWithInitBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			public ExponentialWithInitBinding (ExponentialWithInitExpression parent, SimulationCodeTypes types) : this(parent, types, null) {
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="Simulation.Expressions.ExponentialWithInitExpression.ExponentialWithInitBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			/// <param name="args">The argument(s) of the higher-order function.</param>
			public ExponentialWithInitBinding (ExponentialWithInitExpression parent, SimulationCodeTypes types, CodeExpression[] args) {
				_parent = parent;
				_args = args;
			}

			private bool HasIndexedArguments ()
			{
				// Indexed arguments apply only when supplied and the context has an index
				// variable; every render below branches on this check.
				return _args != null && _parent.source.GetContext ().GetLayer () != null;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes types)
			{
				if (!HasIndexedArguments ()) {
					return ExponentialSampleCodeBuilder.CreateExponentialSampleExpression (types, _parent.source);
				}
				return ExponentialSampleCodeBuilder.CreateExponentialSampleExpression (types, _args, _parent.source);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes types)
			{
				if (!HasIndexedArguments ()) {
					return ExponentialSampleCodeBuilder.CreateExponentialSampleValue (types, _parent.source);
				}
				return ExponentialSampleCodeBuilder.CreateExponentialSampleValue (types, _args, _parent.source);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes types)
			{
				if (!HasIndexedArguments ()) {
					return ExponentialSampleCodeBuilder.CreateExponentialSampleSeed (types, _parent.source);
				}
				return ExponentialSampleCodeBuilder.CreateExponentialSampleSeed (types, _args, _parent.source);
			}

			public virtual CodeExpression CreateGenValue (SimulationCodeTypes types)
			{
				if (!HasIndexedArguments ()) {
					return ExponentialSampleCodeBuilder.CreateExponentialSampleStep (types, _parent.source);
				}
				return ExponentialSampleCodeBuilder.CreateExponentialSampleStep (types, _args, _parent.source);
			}
		}
	}
}
