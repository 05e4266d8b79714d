using System.CodeDom;

using App.CodeGeneration;
using App.Evaluation;
using App.Facility;
using CacheMetricExpressions;
using CodeDomAdapters;
using ComputeNodes;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Translation {
	/// <summary>
	/// Represents the facility holding time dynamics expression.
	/// </summary>
	public class HoldingTimeExpression : ComputeNodeBase {

		/// <summary>
		/// Null unless the expression was created by Prepend.
		/// </summary>
		private readonly DataUnit _unit;
		private readonly Expression _arg;

		/// <summary>
		/// Initializes a new instance of the <see cref="App.Translation.HoldingTimeExpression" /> class.
		/// </summary>
		/// <param name="unit">The unit that owns the expression.</param>
		/// <param name="arg">The facility to analyze.</param>
		protected HoldingTimeExpression (DataUnit unit, Expression arg) {
			_unit = unit;
			_arg = arg;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="App.Translation.HoldingTimeExpression" /> class.
		/// </summary>
		/// <param name="arg">The facility to analyze.</param>
		public HoldingTimeExpression (Expression arg) {
			_unit = null;
			_arg = arg;
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			// Append substitutes an empty computation, so appended units have no holding-time
			// value.
			return new IExpressionEmitter (new EmptyComputation ()).Append (unit);
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			return new HoldingTimeExpression (unit, _arg.Gradient (unit));
		}

		/// <summary>
		/// Get the type of the generated expression.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// A looped-type argument is required; the result type is the global nested one.
			if (TypeMask.IsLooped (_arg.Simplify ().Options ())) {
				return new Marker (TypeMask.GlobalNested);
			}
			return Marker.Tertiary;
		}

		/// <summary>
		/// Get the checked type of the generated expression.
		/// </summary>
		public override Marker ToReference ()
		{
			if (TypeMask.IsLooped (_arg.Normalize ().Options ())) {
				return new Marker (TypeMask.GlobalNested);
			}
			throw new InvalidTermException (_arg, "Expected the facility entity");
		}

		/// <summary>
		/// Generate the corresponded code by the translator for the specified object.
		/// </summary>
		/// <param name="exprValue">The name of the target value.</param>
		public override string Translate (string exprValue) {
			// The facility value is bound as r in the script.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityHoldingTimeDynamicsExpression (r);\n}})", _arg.Describe (exprValue));
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new HoldingTimeBinding (this, types);
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		/// <param name="args">The argument(s) of the higher-order function.</param>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args)
		{
			return new HoldingTimeBinding (this, types, args);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			HoldingTimeEmitter.AddMember (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			HoldingTimeEmitter.AddStatement (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options, int level)
		{
			HoldingTimeEmitter.AddStatement (source, types, options, level, _unit, _arg);
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer scope.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			HoldingTimeEmitter.AddStatementChecked (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer loop scope.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			HoldingTimeEmitter.AddInvokeStatement (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Get the computation for this object.
		/// </summary>
		public override Expression GetStatements ()
		{
			return new App.Evaluation.SinhNode (_arg);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString ()
		{
			return "Facility.holdingTime(" + _arg + ")";
		}

		/// <summary>
		/// Represents the generator translation source.
		/// </summary>
		protected class HoldingTimeBinding : IMultiplyOperator, ICodeGenerator {
			/// <summary>
			/// This binding implements IMultiplyOperator with a single Render4, unlike the
			/// round-operator bindings beside it.
			/// </summary>
			private readonly DataUnit _unit;

			/// <summary>
			/// Initializes a new instance of the <see cref="App.Translation.HoldingTimeExpression.HoldingTimeBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			public HoldingTimeBinding (HoldingTimeExpression parent, SimulationCodeTypes types) {
				// The types and args parameters are unused.
				this._unit = parent._unit;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="App.Translation.HoldingTimeExpression.HoldingTimeBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			/// <param name="args">The argument(s) of the higher-order function.</param>
			public HoldingTimeBinding (HoldingTimeExpression parent, SimulationCodeTypes types, CodeExpression[] args) {
				this._unit = parent._unit;
			}

			/// <summary>
			/// Returns an expression of the holding time.
			/// </summary>
			public virtual CodeExpression Render4 (SimulationCodeTypes types)
			{
				return HoldingTimeEmitter.GenerateDelayValue (types, _unit);
			}
		}
	}
}
