using System;
using System.CodeDom;

using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using ComputeNodes;
using App.CodeGeneration;
using App.FunctionTerms;
using App.Streams;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
	/// <summary>
	/// Represents the 'queue_content' function.
	/// </summary>
	public class QueueContent : ComputeNodeBase
	{
		private DataUnit scope;
		private Expression p0;

		/// <summary>
		/// constructor used for simplification
		/// </summary>
		protected QueueContent(DataUnit scope, Expression p0)
			: base()
		{
			this.scope = scope;
			this.p0 = p0;
		}
	
		/// <summary>
		/// Create a new term.
		/// </summary>
		public QueueContent(Expression p0)
			: base()
		{
			this.scope = null;
			this.p0 = p0;
		}
	
		public override CodeGenerator Append(DataUnit scope)
		{
			// Append always yields a constant 0 in the given scope, whatever the queue is.
			return new IExpressionEmitter(new ConstantReturn(0)).Append(scope);
		}
	
		public override CodeGenerator Prepend(DataUnit scope)
		{
			return new QueueContent(scope, this.p0.Gradient(scope));
		}

		public override Marker ToDescriptor()
		{
			// A queue (boxed) argument gives a sized nested result; anything else gives Marker.Tertiary
			// instead of an error.
			if (TypeMask.IsBoxed(this.p0.Simplify().Options()))
			{
				return new Marker(TypeMask.SizedNested);
			}
			else
			{
				return Marker.Tertiary;
			}
		}

		public override Marker ToReference()
		{
			// The strict form throws unless the argument is a queue (boxed).
			if (TypeMask.IsBoxed(this.p0.Normalize().Options()))
			{
				return new Marker(TypeMask.SizedNested);
			}
			else
			{
				throw new InvalidTermException(
					this.p0,
					"Expected the queue entity");
			}
		}

		/// <summary>
		/// Return javascript source code that defines the term.
		/// </summary>
		/// <param name="scope">the scope in which the term is defined</param>
		/// <returns>javascript source code</returns>
		public override string Translate(string scope)
		{
			// Unlike the block terms, the script result is not wrapped in simulation.Return.
			return string.Format(
				"simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.QueueContentDynamicsExpression (r);\n}})",
				this.p0.Describe(scope));
		}

		/// <summary>
		/// Translate the term to .NET.
		/// </summary>
		/// <param name="expr">the translation options</param>
		/// <returns>the code expression of C# language</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes expr)
		{
			return new QueueContentCodeGen(this, expr);
		}

		/// <summary>
		/// Translate the term to .NET using the specified actual arguments.
		/// </summary>
		/// <param name="expr">the translation options</param>
		/// <returns>the code expression of C# language</returns>
		public override ICodeGenerator CreateIndexedExpression(
			SimulationCodeTypes expr,
			System.CodeDom.CodeExpression[] args)
		{
			return new QueueContentCodeGen(this, expr, args);
		}

		public override void EmitMember(
			System.CodeDom.CodeTypeMemberCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
			// Every emit phase delegates to ContentCodeGen with the same scope and queue argument.
			ContentCodeGen.AddContentMember(cdecl, expr, param_t, this.scope, this.p0);
		}

		public override void EmitStatements(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
			ContentCodeGen.AddContentStatement(cdecl, expr, param_t, this.scope, this.p0);
		}

		public override void EmitStatementsAt(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t,
			int param_i)
		{
			ContentCodeGen.AddContentIndexedStatement(cdecl, expr, param_t, param_i, this.scope, this.p0);
		}

		public override void EmitInitialization(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
			// Initialization emits a checked statement while finalization emits an assignment.
			ContentCodeGen.AddContentCheckedStatement(cdecl, expr, param_t, this.scope, this.p0);
		}

		public override void EmitFinalization(
			System.CodeDom.CodeStatementCollection cdecl,
			SimulationCodeTypes expr,
			CodeGenOptions param_t)
		{
			ContentCodeGen.AddContentAssignment(cdecl, expr, param_t, this.scope, this.p0);
		}

		public override Expression GetStatements()
		{
			return new QueueContentFunction(this.p0);
		}

		public override string ToString()
		{
			return "Queue.content(" + this.p0 + ")";
		}

		protected class QueueContentCodeGen
			: IRoundOperator, ICodeGenerator
		{
			private DataUnit scope;

			public QueueContentCodeGen(
				QueueContent expr,
				SimulationCodeTypes context)
			{
				// Only the scope is kept; the indexed constructor ignores its arguments, so
				// indexed and plain rendering give the same code.
				this.scope = expr.scope;
			}

			public QueueContentCodeGen(
				QueueContent expr,
				SimulationCodeTypes context,
				System.CodeDom.CodeExpression[] args)
			{
				this.scope = expr.scope;
			}

			public virtual System.CodeDom.CodeExpression Render5(SimulationCodeTypes context)
			{
				// All three renderings read generated members of this scope, so the emit phases
				// must already have run for it.
				return ContentCodeGen.GenerateDelayValue(context, this.scope);
			}

			public virtual System.CodeDom.CodeExpression RenderNegated(SimulationCodeTypes context)
			{
				return ContentCodeGen.RawContentExpression(context, this.scope);
			}

			public virtual System.CodeDom.CodeExpression RenderAlt(SimulationCodeTypes context)
			{
				return ContentCodeGen.WrappedContentExpression(context, this.scope);
			}
		}
	}
}
