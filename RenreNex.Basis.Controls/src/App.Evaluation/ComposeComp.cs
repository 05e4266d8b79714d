/*
 * Models block composition, first >>> second, as a compute node that emits no members or
 * statements of its own. Append and Prepend rebuild it over the operands' Derivative or Gradient
 * and bind it to the given unit. ToDescriptor and ToReference check the operand types. Translate
 * and ComposeBinding render the pair, and GetStatements exposes it as a sequence.
 */
using System.CodeDom;

using App.CodeGeneration;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Evaluation
{
	/// <summary>
	/// The composition of two blocks, first &gt;&gt;&gt; second: a block that passes each transact
	/// through the first block and then through the second. It keeps no state of its own.
	/// </summary>
	public class ComposeComp : ComputeNodeBase
	{
		/// <summary>
		/// Null when built through the public constructor; only Append and Prepend set it, through
		/// the protected one.
		/// </summary>
		private readonly DataUnit unit;

		private readonly Expression first;

		private readonly Expression second;

		protected ComposeComp(DataUnit unit, Expression first, Expression second)
		{
			this.unit = unit;
			this.first = first;
			this.second = second;
		}

		public ComposeComp(Expression first, Expression second)
		{
			this.unit = null;
			this.first = first;
			this.second = second;
		}

		public override CodeGenerator Append(DataUnit unit)
		{
			// Both operands are transformed with the same unit, and the new node keeps that unit;
			// this instance is left unchanged.
			return new ComposeComp(unit, this.first.Derivative(unit), this.second.Derivative(unit));
		}

		public override CodeGenerator Prepend(DataUnit unit)
		{
			return new ComposeComp(unit, this.first.Gradient(unit), this.second.Gradient(unit));
		}

		/// <summary>
		/// The first operand must be a block and the second a block or a block chain (one that ends
		/// the transacts, as Block.terminate does); the composition is what the second is. Anything
		/// else gives the error mask.
		/// </summary>
		public override Marker ToDescriptor()
		{
			// Example: a tagged first with an aligned second gives AlignedOptional, a tagged
			// second gives TaggedOptional, and an untagged first gives the error marker.
			TypeMask second = this.second.Simplify().Options();
			if (TypeMask.IsTagged(this.first.Simplify().Options()) && (TypeMask.IsTagged(second) || TypeMask.IsAligned(second)))
			{
				return new Marker(TypeMask.IsAligned(second) ? TypeMask.AlignedOptional : TypeMask.TaggedOptional);
			}
			return new Marker(CounterDefaults.Error);
		}

		public override Marker ToReference()
		{
			// A stricter twin of ToDescriptor that checks the operands in order, so an untagged
			// first operand throws before the second is normalized.
			if (!TypeMask.IsTagged(this.first.Normalize().Options()))
			{
				throw new InvalidTermException(this.first, "Expected the block");
			}
			TypeMask second = this.second.Normalize().Options();
			if (!TypeMask.IsTagged(second) && !TypeMask.IsAligned(second))
			{
				throw new InvalidTermException(this.second, "Expected the block");
			}
			return new Marker(TypeMask.IsAligned(second) ? TypeMask.AlignedOptional : TypeMask.TaggedOptional);
		}

		public override string Translate(string simulation)
		{
			// Nested Bind calls evaluate the first operand into a, then the second into b, before
			// Compose is returned; doubled braces are literal braces.
			return string.Format(
				"simulation.Bind({0}, function(a) {{\n  return simulation.Bind({1}, function(b) {{\n    return simulation.Return(TranslationOptionModule.Compose(a, b));\n  }})\n}})",
				this.first.Describe(simulation),
				this.second.Describe(simulation));
		}

		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			return new ComposeBinding(this, types, null);
		}

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
		{
			return new ComposeBinding(this, types, args);
		}

		/// <summary>
		/// All five emit methods are empty, so the composition adds nothing of its own to generated
		/// members, statements, initialization or finalization.
		/// </summary>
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
			// Both operands are wrapped in a SequenceBlock, first then second, in the same order
			// as the composition.
			return new SequenceBlock(this.first, this.second);
		}

		public override string ToString()
		{
			return string.Concat(this.first?.ToString(), " >>> ", this.second?.ToString());
		}

		/// <summary>
		/// Renders Block.Compose of the two operands' block code.
		/// </summary>
		protected class ComposeBinding : ISubtractOperator, ICodeGenerator
		{
			private readonly ISubtractOperator first;

			private readonly ISubtractOperator second;

			public ComposeBinding(ComposeComp owner, SimulationCodeTypes types, CodeExpression[] args)
			{
				// A null args array selects the plain expression and anything else the indexed
				// one; both results must implement ISubtractOperator or the cast throws.
				this.first = (ISubtractOperator)(args == null ? owner.first.CreateExpression(types) : owner.first.CreateIndexedExpression(types, args));
				this.second = (ISubtractOperator)(args == null ? owner.second.CreateExpression(types) : owner.second.CreateIndexedExpression(types, args));
			}

			public virtual CodeExpression Render(SimulationCodeTypes types)
			{
				return ComposeGenerator.Generate(types, this.first, this.second);
			}
		}
	}
}
