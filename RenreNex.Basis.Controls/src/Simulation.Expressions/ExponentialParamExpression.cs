using System.CodeDom;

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
	/// Represents the random exponential parameter expression.
	/// </summary>
	public class ExponentialParamExpression : RandomBaseExpression {

		/// <summary>
		/// Always null here, so the shared sample builders are called without an initial value.
		/// </summary>
		private readonly Expression _arg;
		private readonly Expression _init;

		/// <summary>
		/// Initializes a new instance of the <see cref="Simulation.Expressions.ExponentialParamExpression" /> class.
		/// </summary>
		/// <param name="unit">The unit that owns the expression.</param>
		/// <param name="arg">The parameter of the exponential distribution.</param>
		protected ExponentialParamExpression (DataUnit unit, Expression arg) : base(unit) {
			_arg = arg;
			_init = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Simulation.Expressions.ExponentialParamExpression" /> class.
		/// </summary>
		/// <param name="arg">The parameter of the exponential distribution.</param>
		public ExponentialParamExpression (Expression arg) {
			_arg = arg;
			_init = null;
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			Expression arg = _arg.Derivative (unit);
			return new ExponentialParamExpression (unit, arg);
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			Expression arg = _arg.Gradient (unit);
			return new ExponentialParamExpression (unit, arg);
		}

		/// <summary>
		/// Get the type of the generated expression.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// A non-scalar argument gives Tertiary; otherwise the type comes from the base class.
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
			// Throws for a non-scalar argument.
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
				GenerateExpParam ()
			);
		}

		/// <summary>
		/// Generate the code of the exponential parameter.
		/// </summary>
		private string GenerateExpParam ()
		{
			// The name mu must match the lambda parameter emitted by Translate.
			return "simulation.Return(TranslationOptionModule.ExponentialParam(mu))";
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new ExponentialParamBinding (this, types);
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		/// <param name="args">The argument(s) of the higher-order function.</param>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args)
		{
			return new ExponentialParamBinding (this, types, args);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExponentialSampleCodeBuilder.AddExponentialSampleMember (source, types, options, this.source, _arg, _init);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			ExponentialSampleCodeBuilder.AddExponentialSampleStatement (source, types, options, this.source, _arg, _init);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options, int level)
		{
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			// Only the member, statement and finalization stages emit code; the at-level and
			// initialization stages emit nothing.
			ExponentialSampleCodeBuilder.AddExponentialSampleStatementAlt (source, types, options, this.source, _arg, _init);
		}

		/// <summary>
		/// Get the computation for this object.
		/// </summary>
		public override Expression GetStatements ()
		{
			return new ExponentialParam (_arg);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString ()
		{
			return "exponentialParam(" + _arg + ")";
		}

		/// <summary>
		/// Represents the generator translation source.
		/// </summary>
		protected class ExponentialParamBinding : DistributionBindingBase, IRoundOperator, ICodeGenerator {

			private readonly ExponentialParamExpression _parent;
			private readonly CodeExpression[] _args;

			/// <summary>
			/// Initializes a new instance of the <see cref="Simulation.Expressions.ExponentialParamExpression.ExponentialParamBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			public ExponentialParamBinding (ExponentialParamExpression parent, SimulationCodeTypes types) : this(parent, types, null) {
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="Simulation.Expressions.ExponentialParamExpression.ExponentialParamBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			/// <param name="args">The argument(s) of the higher-order function.</param>
			public ExponentialParamBinding (ExponentialParamExpression parent, SimulationCodeTypes types, CodeExpression[] args) {
				_parent = parent;
				_args = args;
			}

			private bool HasIndexedArguments ()
			{
				// Indexed arguments are used only when they were supplied and the context defines
				// an index variable.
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
