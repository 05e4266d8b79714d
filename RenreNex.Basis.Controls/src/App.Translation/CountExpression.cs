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
	/// Represents the facility count dynamics expression.
	/// </summary>
	public class CountExpression : ComputeNodeBase {

		/// <summary>
		/// Null unless the expression was created by Prepend.
		/// </summary>
		private readonly DataUnit _unit;
		private readonly Expression _arg;

		/// <summary>
		/// Initializes a new instance of the <see cref="App.Translation.CountExpression" /> class.
		/// </summary>
		/// <param name="unit">The unit that owns the expression.</param>
		/// <param name="arg">The facility to analyze.</param>
		protected CountExpression (DataUnit unit, Expression arg) {
			_unit = unit;
			_arg = arg;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="App.Translation.CountExpression" /> class.
		/// </summary>
		/// <param name="arg">The facility to analyze.</param>
		public CountExpression (Expression arg) {
			_unit = null;
			_arg = arg;
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			// Append replaces the query with the constant 1, unlike capture count, which uses 0.
			return new IExpressionEmitter (new ConstantReturn (1)).Append (unit);
		}

		/// <summary>
		/// Bind the expression to the specified unit.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			return new CountExpression (unit, _arg.Gradient (unit));
		}

		/// <summary>
		/// Get the type of the generated expression.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			// A looped-type argument is the facility test; otherwise Tertiary here and an
			// exception in ToReference.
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
			// The facility value is bound as r before the count dynamics are taken.
			return string.Format ("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityCountDynamicsExpression (r);\n}})", _arg.Describe (exprValue));
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new CountBinding (this, types);
		}

		/// <summary>
		/// Returns an expression object.
		/// </summary>
		/// <param name="types">The code types.</param>
		/// <param name="args">The argument(s) of the higher-order function.</param>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args)
		{
			return new CountBinding (this, types, args);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			CountEmitter.AddMember (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			CountEmitter.AddStatement (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Implements the expression.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options, int level)
		{
			CountEmitter.AddStatement (source, types, options, level, _unit, _arg);
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer scope.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			CountEmitter.AddStatementChecked (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Like the 'EmitStatements' method, but declares the variables in the outer loop scope.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection source, SimulationCodeTypes types, CodeGenOptions options)
		{
			CountEmitter.AddInvokeStatement (source, types, options, _unit, _arg);
		}

		/// <summary>
		/// Get the computation for this object.
		/// </summary>
		public override Expression GetStatements ()
		{
			return new App.Evaluation.InverseNode (_arg);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString ()
		{
			return "Facility.count(" + _arg + ")";
		}

		/// <summary>
		/// Represents the generator translation source.
		/// </summary>
		protected class CountBinding : IRoundOperator, ICodeGenerator {
			private readonly DataUnit _unit;

			/// <summary>
			/// Initializes a new instance of the <see cref="App.Translation.CountExpression.CountBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			public CountBinding (CountExpression parent, SimulationCodeTypes types) {
				// The types and args parameters are unused; rendering depends only on the unit.
				this._unit = parent._unit;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="App.Translation.CountExpression.CountBinding" /> class.
			/// </summary>
			/// <param name="parent">The parent object.</param>
			/// <param name="types">The code types.</param>
			/// <param name="args">The argument(s) of the higher-order function.</param>
			public CountBinding (CountExpression parent, SimulationCodeTypes types, CodeExpression[] args) {
				this._unit = parent._unit;
			}

			public virtual CodeExpression Render5 (SimulationCodeTypes types)
			{
				return CountEmitter.GenerateDelayValue (types, _unit);
			}

			public virtual CodeExpression RenderNegated (SimulationCodeTypes types)
			{
				return CountEmitter.ToBaseExpression (types, _unit);
			}

			public virtual CodeExpression RenderAlt (SimulationCodeTypes types)
			{
				return CountEmitter.ToInvokeExpression (types, _unit);
			}
		}
	}
}
