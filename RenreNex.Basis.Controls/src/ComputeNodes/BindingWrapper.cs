using System.CodeDom;
using App.CodeGeneration;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes
{
	/// <summary>
	/// The value of a unit that keeps no state of its own: an initial value, a constant or a
	/// parameter. Its code is the code of its expression, written where the value is read, and it
	/// adds no members or statements to the generated model.
	/// </summary>
	public class BindingWrapper : ComputeNodeBase
	{
		private readonly DataUnit unit;
		private readonly Expression expression;

		public BindingWrapper(DataUnit unit, Expression expression)
		{
			this.unit = unit;
			this.expression = expression;
		}

		/// <summary>
		/// Not yet bound: Append and Prepend bind it to a unit.
		/// </summary>
		public BindingWrapper(Expression expression) : this(null, expression)
		{
		}

		public override CodeGenerator Append(DataUnit owner)
		{
			return new BindingWrapper(owner, this.expression.Derivative(owner));
		}

		public override CodeGenerator Prepend(DataUnit owner)
		{
			return new BindingWrapper(owner, this.expression.Gradient(owner));
		}

		public override Marker ToDescriptor()
		{
			return this.expression.Simplify();
		}

		public override Marker ToReference()
		{
			return this.expression.Normalize();
		}

		public override string Translate(string simulation)
		{
			return this.expression.Describe(simulation);
		}

		public override double? GetWeightOrNull()
		{
			return this.expression.AsNullableDouble();
		}

		public override int? GetDepthOrNull()
		{
			return this.expression.AsNullableInt32();
		}

		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			return this.expression.CreateExpression(types);
		}

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] indices)
		{
			return this.expression.CreateIndexedExpression(types, indices);
		}

		public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
		{
		}

		public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		public override Expression GetStatements()
		{
			return this.expression;
		}

		public override string ToString()
		{
			return "binding (" + this.expression + ")";
		}
	}
}
