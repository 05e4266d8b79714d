using System;
using Core;
using ModelGraph;
using CodeDomAdapters;
using App.Expressions;
using App.Evaluation;
using App.Facility;
using App.Blocks;
using App.Generators;
using App.CodeGeneration;
using CacheMetricExpressions;
using CacheHoldingMetrics;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Translation {
	#region class BlockCountExpression

	/// <summary>Represents the intrinsic function Block.count.</summary>
	public class BlockCountExpression : ComputeNodeBase
	{
		private DataUnit countSource;
		private Expression block;

		/// <summary>Creates a new expression.</summary>
		protected BlockCountExpression(DataUnit countSource, Expression block) {
			this.countSource = countSource;
			this.block = block;
		}

		/// <summary>Creates a new intrinsic function call.</summary>
		public BlockCountExpression (Expression block) {
			// A null count source makes GetStatements always produce a count term.
			this.countSource = null;
			this.block = block;
		}

		/// <summary>Dispatch the expression.</summary>
		public override CodeGenerator Append(DataUnit unit) {
			return new App.Blocks.ExpressionBuilder().Append(unit);
		}

		/// <summary>Apply a transformation to all sub-expressions.</summary>
		public override CodeGenerator Prepend(DataUnit unit) {
			// The transformation result is kept as the count source so GetStatements can later
			// tell whether it is an init unit.
			return new BlockCountExpression(unit, block.Gradient(unit));
		}

		/// <summary>Transactifies counter.</summary>
		private TypeMask TransactifyCounter(TypeMask mask) {
			// A generic argument mask yields the tagged full type; any other mask falls back to
			// the default counter type instead of failing.
			if (TypeMask.IsGeneric(mask)) {
				return TypeMask.TaggedFull;
			}
			else {
				return CounterDefaults.One;
			}
		}

		/// <summary>Requires the transact counter.</summary>
		private TypeMask RequireTransactCounter(TypeMask mask) {
			// Unlike TransactifyCounter, a non-generic mask is rejected here with an error
			// attached to the block argument.
			if (TypeMask.IsGeneric(mask)) {
				return TypeMask.TaggedFull;
			}
			else {
				throw new InvalidTermException (block, "Expected the transact counter");
			}
		}

		/// <summary>Estimate the type.</summary>
		public override Marker ToDescriptor() {
			// The result type is derived from the simplified argument, while ToReference checks
			// the normalized argument.
			return new Marker (TransactifyCounter(block.Simplify().Options()));
		}

		/// <summary>Estimate default argument type.</summary>
		public override Marker ToReference() {
			return new Marker (RequireTransactCounter(block.Normalize().Options()));
		}

		/// <summary>Return the source code for expression.</summary>
		public override string Translate (string name)
		{
			// The doubled braces are format escapes and print as single braces in the script; the
			// bound counter c is passed to CountBlock and the result is wrapped in Return.
			return string.Format ("simulation.Bind({0}, function(c) {{\n  return simulation.Return (TranslationOptionModule.CountBlock(c));\n}})", block.Describe (name));
		}


		/// <summary>Generate a CodeDom expression for C#.</summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			return new CountInvocation (this, types);
		}

		/// <summary>Generate a CodeDom expression for C#.</summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, System.CodeDom.CodeExpression [] prevCodeDomExprs)
		{
			return new CountInvocation (this, types, prevCodeDomExprs);
		}

		/// <summary>Return a C# code domain object for the type declaration member collection.</summary>
		public override void EmitMember(System.CodeDom.CodeTypeMemberCollection typeMembers, SimulationCodeTypes types, CodeGenOptions options)
		{
			// do nothing
		}

		/// <summary>Return a C# code domain object that represents the statement.</summary>
		public override void EmitStatements(System.CodeDom.CodeStatementCollection stats, SimulationCodeTypes types, CodeGenOptions options)
		{
			// do nothing
		}

		/// <summary>Return a C# code domain object that represents the statement.</summary>
		public override void EmitStatementsAt(System.CodeDom.CodeStatementCollection stats, SimulationCodeTypes types, CodeGenOptions options, int varRefCount)
		{
			// do nothing
		}

		/// <summary>Return a C# code domain object that represents the statement.</summary>
		public override void EmitInitialization(System.CodeDom.CodeStatementCollection stats, SimulationCodeTypes types, CodeGenOptions options)
		{
			// do nothing
		}

		/// <summary>Return a C# code domain object that represents the statement.</summary>
		public override void EmitFinalization(System.CodeDom.CodeStatementCollection stats, SimulationCodeTypes types, CodeGenOptions options)
		{
			// do nothing
		}

		/// <summary>Return the fragment type.</summary>
		public override Expression GetStatements()
		{
			// Without a count source, or when the source is not an init unit, the statement is a
			// count term over the block; for an init unit an identity block is used instead.
			if (countSource == null || !countSource.IsInitUnit()) {
				return new BlockCountTerm (block);
			} else {
				return new IdentityBlock ();
			}
		}

		/// <summary>Return a string representation.</summary>
		public override string ToString ()
		{
			return "Block.count(" + block + ")";
		}

		/// <summary>Represents a C#-specific expression.</summary>
		protected class CountInvocation : ISubtractOperator, ICodeGenerator
		{
			private CodeExpressionRef innerExpression;

			/// <summary>Initializes a new expression.</summary>
			public CountInvocation(BlockCountExpression count, SimulationCodeTypes types)
			{
				// The cast assumes the block argument's generator is a CodeExpressionRef; any
				// other generator throws InvalidCastException here.
				this.innerExpression = (CodeExpressionRef)count.block.CreateExpression (types);
			}

			/// <summary>Initializes a new expression.</summary>
			public CountInvocation(BlockCountExpression count, SimulationCodeTypes types, System.CodeDom.CodeExpression [] prevCodeDomExprs)
			{
				// Same as the plain constructor, but the previous CodeDom expressions are passed
				// on to the block argument's indexed generator.
				this.innerExpression = (CodeExpressionRef)count.block.CreateIndexedExpression (types, prevCodeDomExprs);
			}

			/// <summary>Return the C# source code for expression.</summary>
			public virtual System.CodeDom.CodeExpression Render (SimulationCodeTypes types)
			{
				// Only the block argument's code is built on; the count call is wrapped around it
				// by CounterCodeBuilder.
				return CounterCodeBuilder.Build (types, innerExpression);
			}
		}
	}

#endregion
}
