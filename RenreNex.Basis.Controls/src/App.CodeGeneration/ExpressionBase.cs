/*
 * Gives temporary terms a CodeGenerator base in which every transformation, typing, translation,
 * handle and emission member throws NotSupportedException. A subclass therefore works only for the
 * operations it overrides itself, and calling any other member fails at run time instead of
 * quietly returning nothing.
 */
using System;
using System.CodeDom;

using Core;
using ModelGraph;
using CodeDomAdapters;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.CodeGeneration
{
	/// <summary>
	/// Represents a temporary term that is required when evaluating the other terms.
	/// </summary>
	public abstract class ExpressionBase : CodeGenerator
	{
		/// <summary>
		/// Both scope transformations throw. A subclass that can reach Append or Prepend must
		/// override both of them.
		/// </summary>
		public override CodeGenerator Append(DataUnit scope)
		{
			throw new NotSupportedException();
		}

		public override CodeGenerator Prepend(DataUnit scope)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// A handle cannot be created through this base. Callers get NotSupportedException unless
		/// the subclass provides its own.
		/// </summary>
		public override DynamicValue CreateHandle()
		{
			throw new NotSupportedException();
		}

		public override Marker ToDescriptor()
		{
			throw new NotSupportedException();
		}

		public override Marker ToReference()
		{
			throw new NotSupportedException();
		}
	
		public override string Translate(string scope)
		{
			throw new NotSupportedException();
		}
	
		/// <summary>
		/// Both CodeDom entry points throw, so code generation through this base fails unless a
		/// subclass returns its own ICodeGenerator.
		/// </summary>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes expr)
		{
			throw new NotSupportedException();
		}

		public override ICodeGenerator CreateIndexedExpression(
			SimulationCodeTypes expr,
			System.CodeDom.CodeExpression[] args)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// All five Emit hooks throw. A caller that invokes them on a subclass that does not
		/// override them gets an exception, not an empty emission.
		/// </summary>
		public override void EmitMember(
			System.CodeDom.CodeTypeMemberCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
			throw new NotSupportedException();
		}

		public override void EmitStatements(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
			throw new NotSupportedException();
		}

		public override void EmitStatementsAt(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t,
			int param_i)
		{
			throw new NotSupportedException();
		}

		public override void EmitInitialization(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
			throw new NotSupportedException();
		}

		public override void EmitFinalization(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
			throw new NotSupportedException();
		}
	
		/// <summary>
		/// Protected, so only subclasses construct it. It only forwards to the CodeGenerator
		/// constructor.
		/// </summary>
		protected ExpressionBase() : base()
		{
		}
	}
}
