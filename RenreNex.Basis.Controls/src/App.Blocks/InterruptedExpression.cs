using System.CodeDom;

using App.CodeGeneration;
using App.Facility;
using CacheMetricExpressions;
using CodeDomAdapters;
using ComputeNodes;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks {
	/// <summary>
	/// Represents the facility interrupted dynamics expression.
	/// </summary>
	public class InterruptedExpression : ComputeNodeBase {

		/// <summary>
		/// Null unless the expression was created by Prepend.
		/// </summary>
		private readonly DataUnit _unit;
		private readonly Expression _arg;

		/// <summary>
		/// Initializes a new instance of the <see cref="App.Blocks.InterruptedExpression" /> class.
		/// </summary>
		/// <param name="unit">The unit that owns the expression.</param>
		/// <param name="arg">The facility to analyze.</param>
		protected InterruptedExpression (DataUnit unit, Expression arg) {
			_unit = unit;
			_arg = arg;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="App.Blocks.InterruptedExpression" /> class.
		/// </summary>
		/// <param name="arg">The facility to analyze.</param>
		public InterruptedExpression (Expression arg) {
			_unit = null;
			_arg = arg;
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			// Append substitutes the constant false, so appended units never report an
			// interruption.
			return new IExpressionEmitter (new BooleanConstantTerm (false)).Append (unit);
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			return new InterruptedExpression (unit, _arg.Gradient (unit));
		}

		/// <summary>
		/// Get the type of the generated expression.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// A looped-type argument is required; the result type is the pinned nested one.
			if (TypeMask.IsLooped (_arg.Simplify ().Options ())) {
				return new Marker (TypeMask.PinnedNested);
			}
			return Marker.Tertiary;
		}

		/// <summary>
		/// Get the checked type of the generated expression.
		/// </summary>
		public override Marker ToReference ()
		{
			if (TypeMask.IsLooped (_arg.Normalize ().Options ())) {
				return new Marker (TypeMask.PinnedNested);
			}
			throw new InvalidTermException (_arg, "Expected the facility entity");
		}

		/// <summary>
		/// Generate the corresponded code by the translator for the specified object.
		/// </summary>
		/// <param name="exprValue">The name of the target value.</param>
		public override string Translate (string exprValue) {
			// The facility value is bound as r in the script.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityInterruptedDynamicsExpression (r);\n}})", _arg.Describe (exprValue));
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new InterruptedBinding (this, types);
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		/// <param name="args">The argument(s) of the higher-order function.</param>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args)
		{
			return new InterruptedBinding (this, types, args);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			InterruptedHelper.AddInterruptedMembers (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			InterruptedHelper.AddInterruptedStatements (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options, int level)
		{
			InterruptedHelper.AddInterruptedStatementsAt (source, types, options, level, _unit, _arg);
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer scope.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			InterruptedHelper.AddInterruptedStatementsRef (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer loop scope.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			InterruptedHelper.AddInterruptedStatementsDirect (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Get the computation for this object.
		/// </summary>
		public override Expression GetStatements ()
		{
			return new App.Evaluation.CubeNode (_arg);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString ()
		{
			return "Facility.isInterrupted(" + _arg + ")";
		}

		/// <summary>
		/// Represents the generator translation source.
		/// </summary>
		protected class InterruptedBinding : IRoundOperator, ICodeGenerator {
			private readonly DataUnit _unit;

			/// <summary>
			/// Initializes a new instance of the <see cref="App.Blocks.InterruptedExpression.InterruptedBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			public InterruptedBinding (InterruptedExpression parent, SimulationCodeTypes types) {
				// The types and args parameters are ignored, so indexed and plain forms render the
				// same.
				this._unit = parent._unit;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="App.Blocks.InterruptedExpression.InterruptedBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			/// <param name="args">The argument(s) of the higher-order function.</param>
			public InterruptedBinding (InterruptedExpression parent, SimulationCodeTypes types, CodeExpression[] args) {
				this._unit = parent._unit;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes types)
			{
				return InterruptedHelper.GenerateDelayValue (types, _unit);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes types)
			{
				return InterruptedHelper.BuildInterruptedValue (types, _unit);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes types)
			{
				return InterruptedHelper.BuildInterruptedBase (types, _unit);
			}
		}
	}
}
