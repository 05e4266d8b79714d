/*
 * Builds the identity step of a simulation block chain as a compute node that passes transacts
 * through unchanged. Append and Prepend return a fresh identity node for the given scope, and the
 * descriptor and reference markers are both the tagged full mask. It produces output in three
 * ways: a fixed script for Translate, an IdentityBlock expression from GetStatements, and a
 * generic Identity call built by IdentityBlockCodeGen. The emit hooks add no members or
 * statements.
 */
using System.CodeDom;

using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using App.CodeGeneration;
using App.Facility;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
	/// <summary>
	/// Represents the identity block, which passes every transact on unchanged; the blocks that
	/// have nothing to do within a unit are translated into it.
	/// </summary>
	public class ExpressionBuilder : ComputeNodeBase
	{
		private DataUnit scope;

		/// <summary>
		/// constructor used for simplification
		/// </summary>
		protected ExpressionBuilder(DataUnit scope)
			: base()
		{
			this.scope = scope;
		}

		/// <summary>
		/// Create a new term.
		/// </summary>
		public ExpressionBuilder()
			: base()
		{
			this.scope = null;
		}

		/// <summary>
		/// There is no operand to differentiate, unlike the facility nodes, so composing in either
		/// direction just yields another identity node for the scope.
		/// </summary>
		public override CodeGenerator Append(DataUnit scope)
		{
			return new ExpressionBuilder(scope);
		}

		public override CodeGenerator Prepend(DataUnit scope)
		{
			return new ExpressionBuilder(scope);
		}

		public override Marker ToDescriptor()
		{
			// Both markers use the same mask, so ToReference never throws here, unlike the
			// facility nodes.
			return new Marker(TypeMask.TaggedFull);
		}

		public override Marker ToReference()
		{
			return new Marker(TypeMask.TaggedFull);
		}

		public override string Translate(string scope)
		{
			// The scope argument does not affect the script, which is the same fixed text for
			// every node.
			return "simulation.Return(TranslationOptionModule.IdentityBlock())";
		}

		public override ICodeGenerator CreateExpression(SimulationCodeTypes expr)
		{
			return new IdentityBlockCodeGen();
		}

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes expr, CodeExpression[] args)
		{
			return new IdentityBlockCodeGen();
		}

		/// <summary>
		/// All five emit hooks are empty, so the node's whole generated output is the expression
		/// from Render.
		/// </summary>
		public override void EmitMember(CodeTypeMemberCollection cdecl, SimulationCodeTypes expr, CodeGenOptions param_t)
		{
		}

		public override void EmitStatements(CodeStatementCollection cdecl, SimulationCodeTypes expr, CodeGenOptions param_t)
		{
		}

		public override void EmitStatementsAt(CodeStatementCollection cdecl, SimulationCodeTypes expr, CodeGenOptions param_t, int param_i)
		{
		}

		public override void EmitInitialization(CodeStatementCollection cdecl, SimulationCodeTypes expr, CodeGenOptions param_t)
		{
		}

		public override void EmitFinalization(CodeStatementCollection cdecl, SimulationCodeTypes expr, CodeGenOptions param_t)
		{
		}

		public override Expression GetStatements()
		{
			return new IdentityBlock();
		}

		public override string ToString()
		{
			return "Block.identity";
		}

		protected class IdentityBlockCodeGen : ISubtractOperator, ICodeGenerator
		{
			public virtual CodeExpression Render(SimulationCodeTypes context)
			{
				// The transact type is printed to source text and spliced into the method name, so
				// a type that renders as "Foo" produces a call to Identity<Foo> on the block
				// module.
				string type = global::Core.CodeGenerator.GenerateExpression(context.TransactTypeExpression());
				return new CodeMethodInvokeExpression(context.BlockModuleExpression(), "Identity<" + type + ">");
			}
		}
	}
}
