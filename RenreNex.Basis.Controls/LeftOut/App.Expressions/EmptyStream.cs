using System.CodeDom;

using Analysis;
using CodeGeneration;
using CodeModel;
using CodeProviders;
using Core;
using Units;

namespace App.Expressions
{
	/// <summary>
	/// Represents the expression for the specified stream.
	/// </summary>
	public class EmptyStream : BlockUnit
	{
		/// <summary>
		/// Null only when built through the public constructor; nothing here reads it.
		/// </summary>
		private EvaluationContext context;
		
		/// <summary>
		/// Initializes a new instance of the EmptyStream type.
		/// </summary>
		protected EmptyStream(EvaluationContext state)
		{
			this.context = state;
		}
		
		/// <summary>
		/// Initializes a new instance of the EmptyStream type.
		/// </summary>
		public EmptyStream()
		{
			this.context = null;
		}
		
		/// <summary>
		/// Resolve the expression in the specified context.
		/// </summary>
		public override ExpressionValue ResolveIn(EvaluationContext state)
		{
			// The empty stream has no arguments, so resolving and substituting only attach the
			// context.
			return new EmptyStream(state);
		}
		
		/// <summary>
		/// Substitute the expression in the specified context.
		/// </summary>
		public override ExpressionValue SubstituteIn(EvaluationContext state)
		{
			return new EmptyStream(state);
		}
		
		/// <summary>
		/// Try to infer the expression type.
		/// </summary>
		public override ValueKind ComputeResult()
		{
			return new ValueKind(ModelType.Stream);
		}
		
		/// <summary>
		/// Infer the expression type or fail with an error.
		/// </summary>
		public override ValueKind ComputeCheckedResult()
		{
			return new ValueKind(ModelType.Stream);
		}
		
		/// <summary>
		/// Return the simulation code for the expression.
		/// </summary>
		public override string ToSimulationCode(string name)
		{
			return "simulation.Return(TranslationOptionModule.EmptyStream())";
		}
		
		/// <summary>
		/// Return a C# code for the expression.
		/// </summary>
		public override ICodeProvider CreateExpression()
		{
			return new EmptyStreamExpression();
		}
		
		/// <summary>
		/// Return a C# code for the expression.
		/// </summary>
		/// <param name="args">The code expressions that represent arguments of the parameterized expression.</param>
		public override ICodeProvider CreateExpression(CodeExpression[] args)
		{
			// The arguments are ignored because the empty stream has nothing to index.
			return new EmptyStreamExpression();
		}
		
		/// <summary>
		/// Add the members needed by the expression.
		/// </summary>
		public override void EmitMembers(CodeTypeMemberCollection col, GenerationContext gen)
		{
		}
		
		/// <summary>
		/// Add the statements needed to compute the value.
		/// </summary>
		public override void EmitStatements(CodeStatementCollection col, GenerationContext gen)
		{
		}
		
		/// <summary>
		/// Add the statements needed to compute the value at the specified stage.
		/// </summary>
		public override void EmitStatementsAt(CodeStatementCollection col, GenerationContext gen, int index)
		{
		}
		
		/// <summary>
		/// Add the initialization statements.
		/// </summary>
		public override void EmitInitStatements(CodeStatementCollection col, GenerationContext gen)
		{
		}
		
		/// <summary>
		/// Add the final statements.
		/// </summary>
		public override void EmitFinalStatements(CodeStatementCollection col, GenerationContext gen)
		{
		}
		
		/// <summary>
		/// Return the translation unit for the expression.
		/// </summary>
		public override CompiledResult GetSuccessor()
		{
			// Returns the shared empty-stream unit whatever the context.
			return CompiledResult.EmptyStream;
		}
		
		/// <summary>
		/// Return a string that represents the expression.
		/// </summary>
		public override string ToString()
		{
			return "Stream.empty";
		}
		
		/// <summary>
		/// Generates the code for the empty stream.
		/// </summary>
		private class EmptyStreamExpression : StreamCodeExpression, ICodeProvider
		{
			/// <summary>
			/// Initializes a new instance of the EmptyStreamExpression type.
			/// </summary>
			public EmptyStreamExpression()
			{
			}
			
			/// <summary>
			/// Build the code expression.
			/// </summary>
			public virtual CodeExpression BuildExpression()
			{
				return StreamCode.CreateEmpty();
			}
		}
	}
}
