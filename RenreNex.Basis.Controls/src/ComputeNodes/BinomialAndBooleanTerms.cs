/*
 * Defines the binomial terms and a boolean constant term for the expression graph. BinomialTerm
 * and BinomialParamTerm hold two operand expressions and pass them to the matching Scoping
 * generator when their base asks for an instance. BinomialWithOptionalTerm accepts an optional
 * third argument held by its base. Inside a transact space it derives through a plain
 * BinomialTerm, in a nested transact subspace it yields an error expression, and otherwise it
 * falls back to its base, which uses a BinomialWithLimit generator. BooleanConstantTerm is its own
 * derivative and gradient, and produces a nested node that renders its value as a CodeDom literal.
 */
using System.CodeDom;
using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using App.Streams;
using Scoping;

namespace ComputeNodes
{
	public partial class BinomialTerm : global::App.Facility.GeneratorBlock
	{
		private global::CodeDomAdapters.Expression second;
		private global::CodeDomAdapters.Expression first;
		public BinomialTerm(global::CodeDomAdapters.Expression first, global::CodeDomAdapters.Expression second)
		{
			this.first = first;
			this.second = second;
		}
		/// <summary>
		/// Called by the GeneratorBlock base when it needs a generator; each call builds a new
		/// BinomialBlock from the stored operands.
		/// </summary>
		protected override global::CodeDomAdapters.CodeGenerator CreateInstance()
		{
			return new global::Scoping.BinomialBlock(this.first, this.second);
		}
		public override string ToString()
		{
			return string.Concat(new string[] { "binomial(", this.first?.ToString(), ", ", this.second?.ToString(), ")" });
		}
	}
	public partial class BinomialParamTerm : global::App.Facility.DelegatingProcess
	{
		private global::CodeDomAdapters.Expression second;
		private global::CodeDomAdapters.Expression first;
		public BinomialParamTerm(global::CodeDomAdapters.Expression first, global::CodeDomAdapters.Expression second)
		{
			this.first = first;
			this.second = second;
		}
		/// <summary>
		/// Same role for the DelegatingProcess base, producing a BinomialParamBlock from the same
		/// two operands.
		/// </summary>
		protected override global::CodeDomAdapters.CodeGenerator CreateParamInstance()
		{
			return new global::Scoping.BinomialParamBlock(this.first, this.second);
		}
		public override string ToString()
		{
			return string.Concat(new string[] { "binomialParam(", this.first?.ToString(), ", ", this.second?.ToString(), ")" });
		}
	}
	public partial class BinomialWithOptionalTerm : global::App.Facility.ContextualNode
	{
		private global::CodeDomAdapters.Expression second;
		private global::CodeDomAdapters.Expression first;
		public BinomialWithOptionalTerm(global::CodeDomAdapters.Expression first, global::CodeDomAdapters.Expression second)
		{
			this.first = first;
			this.second = second;
		}
		/// <summary>
		/// The optional expression goes to the base constructor and is read back through Argument.
		/// </summary>
		public BinomialWithOptionalTerm(global::CodeDomAdapters.Expression first, global::CodeDomAdapters.Expression second, global::CodeDomAdapters.Expression optional)
			: base(optional)
		{
			this.first = first;
			this.second = second;
		}
		/// <summary>
		/// The transact-space check runs first, so a context that is both a transact space and a
		/// nested subspace takes the BinomialTerm route. That route drops the optional argument.
		/// The nested case returns an ErrorMessage expression rather than throwing.
		/// </summary>
		public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
		{
			if (unit.GetContext().IsTransactSpace())
			{
				return new global::ComputeNodes.BinomialTerm(this.first, this.second).Derivative(unit);
			}
			if (unit.GetContext().IsNestedTransactSubSpace())
			{
				return new global::App.Evaluation.ErrorMessage("The binomial function can be used only on the top level of block computations");
			}
			return base.Derivative(unit);
		}
		/// <summary>
		/// Mirrors Derivative with the same checks and error text, but delegates to Gradient.
		/// </summary>
		public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
		{
			if (unit.GetContext().IsTransactSpace())
			{
				return new global::ComputeNodes.BinomialTerm(this.first, this.second).Gradient(unit);
			}
			if (unit.GetContext().IsNestedTransactSubSpace())
			{
				return new global::App.Evaluation.ErrorMessage("The binomial function can be used only on the top level of block computations");
			}
			return base.Gradient(unit);
		}
		protected override global::CodeDomAdapters.CodeGenerator CreateOptionalInstance()
		{
			// Argument comes from the base class; a null value selects the two-argument generator.
			if (this.Argument == null)
			{
				return new global::Scoping.BinomialWithLimit(this.first, this.second);
			}
			return new global::Scoping.BinomialWithLimit(this.first, this.second, this.Argument);
		}
		public override string ToString()
		{
			if (this.Argument == null)
			{
				// The optional argument is printed as a third item only when present, as in
				// "binomial (a, b)" versus "binomial (a, b, c)".
				return string.Concat(new string[] { "binomial (", this.first?.ToString(), ", ", this.second?.ToString(), ")" });
			}
			return string.Concat(new string[] { "binomial (", this.first?.ToString(), ", ", this.second?.ToString(), ", ", this.Argument?.ToString(), ")" });
		}
	}
	public partial class BooleanConstantTerm : global::App.Streams.ChainOperatorBase
	{
		/// <summary>
		/// Fixed at construction; every answer the term gives follows from it.
		/// </summary>
		private bool value;
		public BooleanConstantTerm(bool value)
		{
			this.value = value;
		}
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool Value()
		{
			return this.value;
		}
		public override bool IsConstant()
		{
			return true;
		}
		/// <summary>
		/// Compares with the requested flag: a true constant answers true for true and false for
		/// false.
		/// </summary>
		public override bool IsEnabledFor(bool other)
		{
			return this.value == other;
		}
		/// <summary>
		/// A constant needs no further derivation, so both Derivative and Gradient return this same
		/// instance.
		/// </summary>
		public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
		{
			return this;
		}
		public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
		{
			return this;
		}
		public override string Describe(string name)
		{
			// The name argument is ignored. The result is a return statement with a true or false
			// literal, such as simulation.Return(TranslationOptionModule.FromBoolean(true)).
			return string.Format("simulation.Return(TranslationOptionModule.FromBoolean({0}))", this.value ? "true" : "false");
		}
		public override global::ModelGraph.DynamicValue ResultType()
		{
			return global::ModelGraph.DynamicValue.FromBool(this.value);
		}
		/// <summary>
		/// Simplify and Normalize each return a new Marker with TypeMask.PinnedNested, whatever the
		/// value is.
		/// </summary>
		public override global::ModelGraph.Marker Simplify()
		{
			return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.PinnedNested);
		}
		public override global::ModelGraph.Marker Normalize()
		{
			return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.PinnedNested);
		}
		public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes types)
		{
			return new global::ComputeNodes.BooleanConstantTerm.BooleanExpressionNode(this);
		}
		/// <summary>
		/// The arguments are ignored, so a constant renders the same with or without indexing.
		/// </summary>
		public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes types, global::System.CodeDom.CodeExpression[] arguments)
		{
			return new global::ComputeNodes.BooleanConstantTerm.BooleanExpressionNode(this);
		}
		public override string ToString()
		{
			if (!this.value)
			{
				return "false";
			}
			return "true";
		}
		protected partial class BooleanExpressionNode : global::CacheMetricExpressions.IRoundOperator, global::Core.ICodeGenerator
		{
			/// <summary>
			/// Copied from the term at construction, since bool is a value type; later renders read
			/// this copy.
			/// </summary>
			private bool value;
			public BooleanExpressionNode(global::ComputeNodes.BooleanConstantTerm term)
			{
				this.value = term.value;
			}
			public virtual global::System.CodeDom.CodeExpression Render5(global::ModelGraph.SimulationCodeTypes types)
			{
				return global::Model.ConvertHelper.ToDouble(this.RenderAlt(types));
			}
			public virtual global::System.CodeDom.CodeExpression RenderNegated(global::ModelGraph.SimulationCodeTypes types)
			{
				return global::Model.ConvertHelper.ToInt32(this.RenderAlt(types));
			}
			public virtual global::System.CodeDom.CodeExpression RenderAlt(global::ModelGraph.SimulationCodeTypes types)
			{
				// Emits the stored bool as a CodePrimitiveExpression literal.
				return new global::System.CodeDom.CodePrimitiveExpression(value);
			}
		}
	}
}
