using System.CodeDom;

using App.CodeGeneration;
using App.Evaluation;
using App.Facility;
using App.FunctionTerms;
using CacheMetricExpressions;
using CodeDomAdapters;
using ComputeNodes;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Translation {
	/// <summary>
	/// Represents the facility count statistics dynamics expression.
	/// </summary>
	public class CountStatsExpression : ComputeNodeBase {

		private readonly DataUnit _unit;
		private readonly Expression _arg;
		/// <summary>
		/// The extra parameter is passed only to the Emit builders; Translate and GetStatements
		/// ignore it.
		/// </summary>
		private readonly Expression _param;

		/// <summary>
		/// Initializes a new instance of the <see cref="App.Translation.CountStatsExpression" /> class.
		/// </summary>
		/// <param name="unit">The unit that owns the expression.</param>
		/// <param name="arg">The facility to analyze.</param>
		/// <param name="param">The additional parameter.</param>
		protected CountStatsExpression (DataUnit unit, Expression arg, Expression param) {
			_unit = unit;
			_arg = arg;
			_param = param;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="App.Translation.CountStatsExpression" /> class.
		/// </summary>
		/// <param name="arg">The facility to analyze.</param>
		public CountStatsExpression (Expression arg) {
			_unit = null;
			_arg = arg;
			// The public constructor defaults the parameter to Expression.Spot, so Prepend can
			// always call Gradient on it without a null check.
			_param = Expression.Spot;
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			// Append substitutes a choice between empty statistics and the constant 1.
			return new IExpressionEmitter (new ChoiceExpression (new EmptyTimingStats (), new ConstantReturn (1))).Append (unit);
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			// Both the facility and the parameter are rebound to the unit.
			return new CountStatsExpression (unit, _arg.Gradient (unit), _param.Gradient (unit));
		}

		/// <summary>
		/// Get the type of the generated expression.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// A looped-type argument counts as a facility; the result type is the lazy nested one.
			if (TypeMask.IsLooped (_arg.Simplify ().Options ())) {
				return new Marker (TypeMask.LazyNested);
			}
			return Marker.Tertiary;
		}

		/// <summary>
		/// Get the checked type of the generated expression.
		/// </summary>
		public override Marker ToReference ()
		{
			if (TypeMask.IsLooped (_arg.Normalize ().Options ())) {
				return new Marker (TypeMask.LazyNested);
			}
			throw new InvalidTermException (_arg, "Expected the facility entity");
		}

		/// <summary>
		/// Generate the corresponded code by the translator for the specified object.
		/// </summary>
		/// <param name="exprValue">The name of the target value.</param>
		public override string Translate (string exprValue) {
			// The facility value is bound as r in the script.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityCountStatsDynamicsExpression (r);\n}})", _arg.Describe (exprValue));
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new CountStatsBinding (this, types);
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		/// <param name="args">The argument(s) of the higher-order function.</param>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args)
		{
			return new CountStatsBinding (this, types, args);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			CountStatsEmitter.AddMember (source, types, options, _unit, _arg, _param);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			CountStatsEmitter.AddStatement (source, types, options, _unit, _arg, _param);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options, int level)
		{
			CountStatsEmitter.AddStatement (source, types, options, level, _unit, _arg, _param);
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer scope.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			CountStatsEmitter.AddStatementChecked (source, types, options, _unit, _arg, _param);
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer loop scope.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			CountStatsEmitter.AddInvokeStatement (source, types, options, _unit, _arg, _param);
		}

		/// <summary>
		/// Get the computation for this object.
		/// </summary>
		public override Expression GetStatements ()
		{
			return new App.Evaluation.Exp2Node (_arg);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString ()
		{
			return "Facility.countStats(" + _arg + ")";
		}

		/// <summary>
		/// Represents the generator translation source.
		/// </summary>
		protected class CountStatsBinding : IRangeNode, ICodeGenerator {
			private readonly DataUnit _unit;

			/// <summary>
			/// Initializes a new instance of the <see cref="App.Translation.CountStatsExpression.CountStatsBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			public CountStatsBinding (CountStatsExpression parent, SimulationCodeTypes types) {
				// The types and args parameters are ignored; only the unit is kept.
				this._unit = parent._unit;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="App.Translation.CountStatsExpression.CountStatsBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			/// <param name="args">The argument(s) of the higher-order function.</param>
			public CountStatsBinding (CountStatsExpression parent, SimulationCodeTypes types, CodeExpression[] args) {
				this._unit = parent._unit;
			}

			/// <summary>
			/// Returns an expression of the count statistics.
			/// </summary>
			public virtual CodeExpression GetPointerExpression (SimulationCodeTypes types)
			{
				return CountStatsEmitter.GenerateDelayValue (types, _unit);
			}
		}
	}
}
