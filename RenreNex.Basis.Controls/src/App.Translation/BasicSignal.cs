/*
 * Defines two leaf computation nodes, one for an empty signal and one for an empty stream. Neither
 * has operands, so Append and Prepend just return a new node of the same kind bound to the given
 * data unit. ToDescriptor and ToReference report the same fixed type mask, so the lenient and
 * strict type checks agree and neither can throw. The Emit methods add no field and no statement;
 * code comes only from the nested binding that CreateExpression returns. Translate returns a fixed
 * script call, and GetStatements returns a constant term: Maximum for the signal, Minimum for the
 * stream.
 */
using System;
using System.CodeDom;

using App.CodeGeneration;
using App.Expressions;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Translation
{
	public class EmptySignal : ComputeNodeBase
	{
		/// <summary>
		/// The data unit set through Append or Prepend. It is null for a node built with the public
		/// constructor.
		/// </summary>
		private DataUnit space;

		/// <summary>
		/// Protected, so outside code gets bound copies only through Append or Prepend.
		/// </summary>
		protected EmptySignal (DataUnit p)
		{
			space = p;
		}

		public EmptySignal ()
		{
			space = null;
		}

		/// <summary>
		/// There is no operand to take a derivative or gradient of, so the result is just a new
		/// empty signal bound to p. Prepend does the same.
		/// </summary>
		public override CodeGenerator Append (DataUnit p)
		{
			return new EmptySignal (p);
		}

		public override CodeGenerator Prepend (DataUnit p)
		{
			return new EmptySignal (p);
		}

		/// <summary>
		/// Gives the same mask as ToReference. With no operand there is nothing to validate.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			return new Marker (TypeMask.RangedFull);
		}

		public override Marker ToReference ()
		{
			return new Marker (TypeMask.RangedFull);
		}

		/// <summary>
		/// p is not used. The format string has no placeholders and no braces, so the literal comes
		/// back unchanged.
		/// </summary>
		public override string Translate (string p)
		{
			return String.Format (
				@"simulation.Return(TranslationOptionModule.EmptySignal())");
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes p)
		{
			return new EmptySignalBinding ();
		}

		/// <summary>
		/// The index parameters are ignored. The binding is the same as the unindexed one, because
		/// no storage is created to index.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes p, CodeExpression[] p_params)
		{
			return new EmptySignalBinding ();
		}

		public override void EmitMember (CodeTypeMemberCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			/// do not create a storage
		}

		public override void EmitStatements (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			/// do not create a storage
		}

		public override void EmitStatementsAt (CodeStatementCollection s,
			SimulationCodeTypes p, CodeGenOptions L, int k)
		{
			/// do not create a storage
		}

		public override void EmitInitialization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
		}

		public override void EmitFinalization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
		}

		/// <summary>
		/// Evaluation treats an empty signal as the constant Expression.Maximum. EmptyStream uses
		/// Minimum instead.
		/// </summary>
		public override Expression GetStatements ()
		{
			return Expression.Maximum;
		}

		public override string ToString ()
		{
			return "Signal.empty";
		}

		/// <summary>
		/// Code-generation binding with no state. GetPlainExpression passes the code types to
		/// EmptyCodeGen to build the expression.
		/// </summary>
		private class EmptySignalBinding :
			CacheMetricExpressions.ExpressionBase, ICodeGenerator
		{
			public EmptySignalBinding ()
			{
			}

			public virtual CodeExpression GetPlainExpression (SimulationCodeTypes p)
			{
				return EmptyCodeGen.BuildEmptyExpression (p);
			}
		}
	}

	/// <summary>
	/// Has the same shape as EmptySignal. It differs in the TypedFull mask, the EmptyStream script
	/// call, the Minimum term and a binding based on CodeStreamBase.
	/// </summary>
	public class EmptyStream : ComputeNodeBase
	{
		private DataUnit space;

		protected EmptyStream (DataUnit p)
		{
			space = p;
		}

		public EmptyStream ()
		{
			space = null;
		}

		public override CodeGenerator Append (DataUnit p)
		{
			return new EmptyStream (p);
		}

		public override CodeGenerator Prepend (DataUnit p)
		{
			return new EmptyStream (p);
		}

		/// <summary>
		/// TypedFull is used for both the lenient and the strict check.
		/// </summary>
		public override Marker ToDescriptor ()
		{
			return new Marker (TypeMask.TypedFull);
		}

		public override Marker ToReference ()
		{
			return new Marker (TypeMask.TypedFull);
		}

		public override string Translate (string p)
		{
			return String.Format (
				@"simulation.Return(TranslationOptionModule.EmptyStream())");
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes p)
		{
			return new EmptyStreamBinding ();
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes p, CodeExpression[] p_params)
		{
			return new EmptyStreamBinding ();
		}

		public override void EmitMember (CodeTypeMemberCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			/// do not create a storage
		}

		public override void EmitStatements (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			/// do not create a storage
		}

		public override void EmitStatementsAt (CodeStatementCollection s,
			SimulationCodeTypes p, CodeGenOptions L, int k)
		{
			/// do not create a storage
		}

		public override void EmitInitialization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
		}

		public override void EmitFinalization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
		}

		/// <summary>
		/// The constant Minimum is the evaluation term for an empty stream.
		/// </summary>
		public override Expression GetStatements ()
		{
			return Expression.Minimum;
		}

		public override string ToString ()
		{
			return "Stream.empty";
		}

		/// <summary>
		/// Its only member, GetInitExpression, asks EmptyReferenceCodeGen to build the reference
		/// expression.
		/// </summary>
		private class EmptyStreamBinding :
			App.Expressions.CodeStreamBase, ICodeGenerator
		{
			public EmptyStreamBinding ()
			{
			}

			public virtual CodeExpression GetInitExpression (SimulationCodeTypes p)
			{
				return EmptyReferenceCodeGen.BuildEmptyReferenceExpression (p);
			}
		}
	}
}
