using System.CodeDom;

using App.CodeGeneration;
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
	/// Represents the facility capture count dynamics expression.
	/// </summary>
	public class CaptureCountExpression : ComputeNodeBase {

		/// <summary>
		/// Null unless the expression was created by Prepend; the builders receive this unit as is.
		/// </summary>
		private readonly DataUnit _unit;
		private readonly Expression _arg;

		/// <summary>
		/// Initializes a new instance of the <see cref="App.Translation.CaptureCountExpression" /> class.
		/// </summary>
		/// <param name="unit">The unit that owns the expression.</param>
		/// <param name="arg">The facility to analyze.</param>
		protected CaptureCountExpression (DataUnit unit, Expression arg) {
			_unit = unit;
			_arg = arg;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="App.Translation.CaptureCountExpression" /> class.
		/// </summary>
		/// <param name="arg">The facility to analyze.</param>
		public CaptureCountExpression (Expression arg) {
			_unit = null;
			_arg = arg;
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			// Append replaces the facility query with the constant 0, so appended units always see
			// zero captures.
			return new IExpressionEmitter (new ConstantReturn (0)).Append (unit);
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			return new CaptureCountExpression (unit, _arg.Gradient (unit));
		}

		/// <summary>
		/// Get the type of the generated expression.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// Only a looped-type argument counts as a facility; anything else gives Tertiary here
			// and throws in ToReference.
			if (TypeMask.IsLooped (_arg.Simplify ().Options ())) {
				return new Marker (TypeMask.SizedNested);
			}
			return Marker.Tertiary;
		}

		/// <summary>
		/// Get the checked type of the generated expression.
		/// </summary>
		public override Marker ToReference ()
		{
			if (TypeMask.IsLooped (_arg.Normalize ().Options ())) {
				return new Marker (TypeMask.SizedNested);
			}
			throw new InvalidTermException (_arg, "Expected the facility entity");
		}

		/// <summary>
		/// Generate the corresponded code by the translator for the specified object.
		/// </summary>
		/// <param name="exprValue">The name of the target value.</param>
		public override string Translate (string exprValue) {
			// The script binds the facility value as r and passes it to the dynamics function.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityCaptureCountDynamicsExpression (r);\n}})", _arg.Describe (exprValue));
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new CaptureCountBinding (this, types);
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		/// <param name="args">The argument(s) of the higher-order function.</param>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args)
		{
			return new CaptureCountBinding (this, types, args);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			CaptureCountEmitter.AddMember (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			CaptureCountEmitter.AddStatement (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options, int level)
		{
			CaptureCountEmitter.AddStatement (source, types, options, level, _unit, _arg);
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer scope.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			CaptureCountEmitter.AddStatementChecked (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer loop scope.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			CaptureCountEmitter.AddInvokeStatement (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Get the computation for this object.
		/// </summary>
		public override Expression GetStatements ()
		{
			return new CaptureCount (_arg);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString ()
		{
			return "Facility.captureCount(" + _arg + ")";
		}

		/// <summary>
		/// Represents the generator translation source.
		/// </summary>
		protected class CaptureCountBinding : IRoundOperator, ICodeGenerator {
			private readonly DataUnit _unit;

			/// <summary>
			/// Initializes a new instance of the <see cref="App.Translation.CaptureCountExpression.CaptureCountBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			public CaptureCountBinding (CaptureCountExpression parent, SimulationCodeTypes types) {
				// The types and args parameters are ignored, so indexed and plain bindings render
				// identically from the unit alone.
				this._unit = parent._unit;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="App.Translation.CaptureCountExpression.CaptureCountBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			/// <param name="args">The argument(s) of the higher-order function.</param>
			public CaptureCountBinding (CaptureCountExpression parent, SimulationCodeTypes types, CodeExpression[] args) {
				this._unit = parent._unit;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes types)
			{
				return CaptureCountEmitter.GenerateDelayValue (types, _unit);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes types)
			{
				return CaptureCountEmitter.ToBaseExpression (types, _unit);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes types)
			{
				return CaptureCountEmitter.ToInvokeExpression (types, _unit);
			}
		}
	}
}
