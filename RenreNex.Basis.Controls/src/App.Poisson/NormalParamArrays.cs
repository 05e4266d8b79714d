namespace App.Poisson
{
	using System.CodeDom;

	using App.Evaluation;
	using App.Streams;
	using CodeDomAdapters;
	using ComputeNodes;
	using global::Core;
	using global::ModelGraph;
	using global::Expressions;
	using global::Simulation.Expressions;
	using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

	/// <summary>
	/// Represents the vector of normal distribution parameters.
	/// </summary>
	public class NormalParamVector : UnsupportedComputeNode
	{
		private readonly DataUnit source;
		private readonly DataUnit x;
		private readonly DataUnit xx_0;
		private readonly DataUnit xy_0;
		private readonly DataUnit xy_n;
		private readonly DataUnit xx_n;

		/// <summary>
		/// Initializes a new instance of the <see cref="NormalParamVector"/> class.
		/// </summary>
		/// <param name="source">The unit that provides the value.</param>
		/// <param name="x">The first item unit.</param>
		/// <param name="x_0">The second item unit.</param>
		/// <param name="y_0">The third item unit.</param>
		/// <param name="y_n">The fourth item unit.</param>
		/// <param name="x_n">The fifth item unit.</param>
		public NormalParamVector(DataUnit source, DataUnit x, DataUnit x_0, DataUnit y_0, DataUnit y_n, DataUnit x_n)
		{
			this.source = source;
			this.x = x;
			this.xx_0 = x_0;
			this.xy_0 = y_0;
			this.xy_n = y_n;
			this.xx_n = x_n;
		}

		/// <summary>
		/// Returns a reference to the initial unit of the source bound to the specified unit.
		/// </summary>
		/// <param name="unit">The definition unit</param>
		public override CodeGenerator Append(DataUnit unit)
		{
			// The initial unit of the source is registered as an input before the reference to it
			// is returned, so the dependency is recorded for the appended unit.
			unit.GetInputs().Add(source.GetInitUnit());
			return new BindingWrapper(unit, new MapReference(source.GetInitUnit()));
		}

		/// <summary>
		/// Registers the source as an input of the specified unit.
		/// </summary>
		/// <param name="unit">The definition unit</param>
		public override CodeGenerator Prepend(DataUnit unit)
		{
			// Prepend records the source itself, not its initial unit, and returns this node
			// unchanged.
			unit.GetInputs().Add(source);
			return this;
		}

		/// <summary>
		/// Gets a descriptor of the expression.
		/// </summary>
		public override Marker ToDescriptor()
		{
			// Type, translation and code generation all delegate to the current value of the
			// source unit, so this node has no typing rules of its own.
			return source.GetValue().ToDescriptor();
		}

		/// <summary>
		/// Defines the type of the expression.
		/// </summary>
		public override Marker ToReference()
		{
			return source.GetValue().ToReference();
		}

		/// <summary>
		/// Translate the expression to the script text.
		/// </summary>
		/// <param name="target">The translation target.</param>
		public override string Translate(string target)
		{
			return source.GetValue().Translate(target);
		}

		/// <summary>
		/// Creates the code generator of the expression.
		/// </summary>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			return source.GetValue().CreateExpression(types);
		}

		/// <summary>
		/// Creates the code generator of the expression with the specified arguments.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
		{
			return source.GetValue().CreateIndexedExpression(types, args);
		}

		public override void EmitMember(CodeTypeMemberCollection classBody, SimulationCodeTypes types, CodeGenOptions options)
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

		/// <summary>
		/// Returns a string representing the expression.
		/// </summary>
		public override string ToString()
		{
			return "npve..";
		}

		/// <summary>
		/// Returns the vector node built from the item values.
		/// </summary>
		public override Expression GetStatements()
		{
			// Fields are passed in declaration order x, xx_0, xy_0, xy_n, xx_n; the node
			// constructor depends on that order.
			return new NormalParamVectorNode(CodeGenerator.Unwrap(x.GetValue()), CodeGenerator.Unwrap(xx_0.GetValue()), CodeGenerator.Unwrap(xy_0.GetValue()), CodeGenerator.Unwrap(xy_n.GetValue()), CodeGenerator.Unwrap(xx_n.GetValue()));
		}
	}

	/// <summary>
	/// Represents the matrix of normal distribution parameters.
	/// </summary>
	public class NormalParamMatrix : UnsupportedComputeNode
	{
		private readonly DataUnit source;
		private readonly DataUnit x;
		private readonly DataUnit xx_0;
		private readonly DataUnit xy_0;
		private readonly DataUnit xy_n;
		private readonly DataUnit xx_n;

		/// <summary>
		/// Initializes a new instance of the <see cref="NormalParamMatrix"/> class.
		/// </summary>
		/// <param name="source">The unit that provides the value.</param>
		/// <param name="x">The first item unit.</param>
		/// <param name="x_0">The second item unit.</param>
		/// <param name="y_0">The third item unit.</param>
		/// <param name="y_n">The fourth item unit.</param>
		/// <param name="x_n">The fifth item unit.</param>
		public NormalParamMatrix(DataUnit source, DataUnit x, DataUnit x_0, DataUnit y_0, DataUnit y_n, DataUnit x_n)
		{
			this.source = source;
			this.x = x;
			this.xx_0 = x_0;
			this.xy_0 = y_0;
			this.xy_n = y_n;
			this.xx_n = x_n;
		}

		/// <summary>
		/// Returns a reference to the initial unit of the source bound to the specified unit.
		/// </summary>
		/// <param name="unit">The definition unit</param>
		public override CodeGenerator Append(DataUnit unit)
		{
			// Same input registration as in NormalParamVector: the initial unit of the source
			// becomes an input before the reference is built.
			unit.GetInputs().Add(source.GetInitUnit());
			return new BindingWrapper(unit, new MapReference(source.GetInitUnit()));
		}

		/// <summary>
		/// Registers the source as an input of the specified unit.
		/// </summary>
		/// <param name="unit">The definition unit</param>
		public override CodeGenerator Prepend(DataUnit unit)
		{
			unit.GetInputs().Add(source);
			return this;
		}

		/// <summary>
		/// Gets a descriptor of the expression.
		/// </summary>
		public override Marker ToDescriptor()
		{
			return source.GetValue().ToDescriptor();
		}

		/// <summary>
		/// Defines the type of the expression.
		/// </summary>
		public override Marker ToReference()
		{
			return source.GetValue().ToReference();
		}

		/// <summary>
		/// Translate the expression to the script text.
		/// </summary>
		/// <param name="target">The translation target.</param>
		public override string Translate(string target)
		{
			return source.GetValue().Translate(target);
		}

		/// <summary>
		/// Creates the code generator of the expression.
		/// </summary>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			return source.GetValue().CreateExpression(types);
		}

		/// <summary>
		/// Creates the code generator of the expression with the specified arguments.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
		{
			return source.GetValue().CreateIndexedExpression(types, args);
		}

		public override void EmitMember(CodeTypeMemberCollection classBody, SimulationCodeTypes types, CodeGenOptions options)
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

		/// <summary>
		/// Returns a string representing the expression.
		/// </summary>
		public override string ToString()
		{
			return "npv..";
		}

		/// <summary>
		/// Returns the matrix node built from the item values.
		/// </summary>
		public override Expression GetStatements()
		{
			// Argument order must match the field order, as in the vector counterpart.
			return new NormalParamMatrixNode(CodeGenerator.Unwrap(x.GetValue()), CodeGenerator.Unwrap(xx_0.GetValue()), CodeGenerator.Unwrap(xy_0.GetValue()), CodeGenerator.Unwrap(xy_n.GetValue()), CodeGenerator.Unwrap(xx_n.GetValue()));
		}
	}
}
