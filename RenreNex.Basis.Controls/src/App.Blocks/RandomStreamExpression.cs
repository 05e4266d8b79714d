using System.CodeDom;
using App.CodeGeneration;
using App.Evaluation;
using App.Expressions;
using App.Translation;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Expressions;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
	/// <summary>
	/// Represents a random stream built from two arguments.
	/// </summary>
	public class RandomStreamExpression : ComputeNodeBase
	{
		/// <summary>
		/// Create a new computation value.
		/// </summary>
		public RandomStreamExpression (Expression x, Expression y)
		{
			this.unit = null;
			// The first argument is stored in ycomputation and the second in ocomputation; error
			// messages and the script use that order.
			this.ycomputation = x;
			this.ocomputation = y;
		}

		/// <summary>
		/// Create a new computation value.
		/// </summary>
		protected RandomStreamExpression (DataUnit ex, Expression x, Expression y)
		{
			this.unit = ex;
			this.ycomputation = x;
			this.ocomputation = y;
		}

		/// <summary>
		/// Binds the computation to the specified unit.
		/// </summary>
		public override CodeGenerator Append (DataUnit e)
		{
			// Append does not keep the arguments: it returns an EmptyStream bound to the unit
			// instead.
			return new EmptyStream ().Append (e);
		}

		/// <summary>
		/// Evaluate an expression returning a new expression.
		/// </summary>
		public override CodeGenerator Prepend (DataUnit e)
		{
			Expression m1 = ycomputation.Gradient (e);
			Expression m2 = ocomputation.Gradient (e);
			return new RandomStreamExpression (e, m1, m2);
		}

		private TypeMask InferMask (TypeMask x, TypeMask y)
		{
			// Both arguments must be optional (scalar) for a typed result; otherwise the type is
			// Untyped and no error is raised.
			if (TypeMask.IsOptional (x) && TypeMask.IsOptional (y)) {
				return TypeMask.TypedFull;
			} else {
				return CounterDefaults.Untyped;
			}
		}

		private TypeMask CheckMask (TypeMask x, TypeMask y)
		{
			// When both arguments fail, the error names the first argument; the second is blamed
			// only when the first passes.
			if (TypeMask.IsOptional (x) && TypeMask.IsOptional (y)) {
				return TypeMask.TypedFull;
			} else if (TypeMask.IsOptional (x)) {
				throw new InvalidTermException (ocomputation, "Expected the second argument to be a scalar expression");
			} else {
				throw new InvalidTermException (ycomputation, "Expected the first argument to be a scalar expression");
			}
		}

		/// <summary>
		/// Infer a type of the computation.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			return new Marker (this.InferMask (ycomputation.Simplify ().Options (), ocomputation.Simplify ().Options ()));
		}

		/// <summary>
		/// Infer a value type of the computation.
		/// </summary>
		public override Marker ToReference ()
		{
			return new Marker (this.CheckMask (ycomputation.Normalize ().Options (), ocomputation.Normalize ().Options ()));
		}

		/// <summary>
		/// Translate the computation value to a script.
		/// </summary>
		public override string Translate (string expr)
		{
			// The first argument is bound to m1 and the second to m2 before RandomStream is called
			// on them.
			return string.Format(
				"simulation.Bind({0}, function(m1) {{\n  return simulation.Bind({1}, function(m2) {{\n    return simulation.Return (TranslationOptionModule.RandomStream(m1, m2));\n  }})\n}})",
				ycomputation.Describe (expr), ocomputation.Describe (expr));
		}

		/// <summary>
		/// Creates a code builder for the stream.
		/// </summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes pr)
		{
			return new RandomStreamCodeBuilder (this, pr);
		}

		/// <summary>
		/// Creates a code builder for the stream with the specified parameters.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes pr, CodeExpression[] pars)
		{
			return new RandomStreamCodeBuilder (this, pr, pars);
		}

		/// <summary>
		/// Contains definitions.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection moduleMembers, SimulationCodeTypes pr, CodeGenOptions decl)
		{
		}

		/// <summary>
		/// Contains links.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection statementCollection, SimulationCodeTypes pr, CodeGenOptions decl)
		{
		}

		/// <summary>
		/// Contains links.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection statementCollection, SimulationCodeTypes pr, CodeGenOptions decl, int bindingLabel)
		{
		}

		/// <summary>
		/// Contains resets.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection statementCollection, SimulationCodeTypes pr, CodeGenOptions decl)
		{
		}

		/// <summary>
		/// Contains the final definitions.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection statementCollection, SimulationCodeTypes pr, CodeGenOptions decl)
		{
		}

		/// <summary>
		/// Convert the value to computation.
		/// </summary>
		public override Expression GetStatements ()
		{
			// A null unit counts as not being an init unit; only a bound init unit gets the empty
			// stream expression.
			if (unit == null || !unit.IsInitUnit ()) {
				return new global::Expressions.RandomStream (ycomputation, ocomputation);
			} else {
				return new EmptyStreamExpression ();
			}
		}

		/// <summary>
		/// Returns a string that represents the computation.
		/// </summary>
		public override string ToString ()
		{
			return "Stream.random(" + ycomputation?.ToString () + ", " + ocomputation?.ToString () + ")";
		}

		/// <summary>
		/// A code builder for the stream.
		/// </summary>
		protected class RandomStreamCodeBuilder : App.Expressions.CodeStreamBase, ICodeGenerator
		{
			private global::CacheMetricExpressions.IRoundOperator SecondOperator;
			private global::CacheMetricExpressions.IRoundOperator FirstOperator;
			/// <summary>
			/// Create a new code builder.
			/// </summary>
			public RandomStreamCodeBuilder (RandomStreamExpression parent, SimulationCodeTypes pr)
			{
				// The casts assume each argument's builder implements IRoundOperator; any other
				// builder throws InvalidCastException here.
				this.FirstOperator = (IRoundOperator) parent.ycomputation.CreateExpression (pr);
				this.SecondOperator = (IRoundOperator) parent.ocomputation.CreateExpression (pr);
			}

			/// <summary>
			/// Create a new code builder.
			/// </summary>
			public RandomStreamCodeBuilder (RandomStreamExpression parent, SimulationCodeTypes pr, CodeExpression[] pars)
			{
				// Both arguments get the same parameter array.
				this.FirstOperator = (IRoundOperator) parent.ycomputation.CreateIndexedExpression (pr, pars);
				this.SecondOperator = (IRoundOperator) parent.ocomputation.CreateIndexedExpression (pr, pars);
			}

			/// <summary>
			/// Represent the stream as a code expression.
			/// </summary>
			public virtual CodeExpression GetInitExpression (SimulationCodeTypes pr)
			{
				return CacheHoldingMetrics.RandomUniformMapCode.BuildUniformMapExpression (pr, this.FirstOperator, this.SecondOperator);
			}
		}

		private DataUnit unit;
		private Expression ycomputation;
		private Expression ocomputation;
	}
}
