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
	/// Represents the expression for the specified block.
	/// </summary>
	public class DepartBlock : BlockUnit
	{
		/// <summary>
		/// Stays null when built through the public constructor; GetSuccessor treats null as a
		/// non-initial context.
		/// </summary>
		private EvaluationContext context;
		private CompiledResult arg1;
		private CompiledResult arg2;
		
		/// <summary>
		/// Initializes a new instance of the DepartBlock type.
		/// </summary>
		protected DepartBlock(EvaluationContext state, CompiledResult arg1, CompiledResult arg2)
		{
			this.context = state;
			this.arg1 = arg1;
			this.arg2 = arg2;
		}
		
		/// <summary>
		/// Initializes a new instance of the DepartBlock type.
		/// </summary>
		public DepartBlock(CompiledResult arg1, CompiledResult arg2)
		{
			this.context = null;
			this.arg1 = arg1;
			this.arg2 = arg2;
		}
		
		/// <summary>
		/// Resolve the expression in the specified context.
		/// </summary>
		public override ExpressionValue ResolveIn(EvaluationContext state)
		{
			// Resolving never keeps the queue and count, so the result depends only on the context
			// given here.
			return new UndefinedBlock().ResolveIn(state);
		}
		
		/// <summary>
		/// Substitute the expression in the specified context.
		/// </summary>
		public override ExpressionValue SubstituteIn(EvaluationContext state)
		{
			// Substitution keeps the block and records the context, which later decides what
			// GetSuccessor returns.
			return new DepartBlock(state, arg1.Substitute(state), arg2.Substitute(state));
		}
		
		/// <summary>
		/// Soft form of CheckType: same rule, but returns a failure type instead of throwing.
		/// </summary>
		private ModelType InferType(ModelType t1, ModelType t2)
		{
			if (ModelType.IsQueueType(t1)
			    && ModelType.IsIntegerType(t2))
			{
				return ModelType.Block;
			}
			else
			{
				return TypeCheck.Failure;
			}
		}
		
		/// <summary>
		/// Blames the second argument only when the first is already a queue, so a wrong first
		/// argument is reported first.
		/// </summary>
		private ModelType CheckType(ModelType t1, ModelType t2)
		{
			if (ModelType.IsQueueType(t1)
			    && ModelType.IsIntegerType(t2))
			{
				return ModelType.Block;
			}
			else if (ModelType.IsQueueType(t1))
			{
				throw new TypeException(arg2, "Expected the second argument to be an integer decrement");
			}
			else
			{
				throw new TypeException(arg1, "Expected the first argument to be a queue");
			}
		}
		
		/// <summary>
		/// Try to infer the expression type.
		/// </summary>
		public override ValueKind ComputeResult()
		{
			return new ValueKind(
				InferType(
					arg1.GetResult().GetModelType(),
					arg2.GetResult().GetModelType()));
		}
		
		/// <summary>
		/// Infer the expression type or fail with an error.
		/// </summary>
		public override ValueKind ComputeCheckedResult()
		{
			return new ValueKind(
				CheckType(
					arg1.GetCheckedResult().GetModelType(),
					arg2.GetCheckedResult().GetModelType()));
		}
		
		/// <summary>
		/// Return the simulation code for the expression.
		/// </summary>
		public override string ToSimulationCode(string name)
		{
			// Braces are doubled because string.Format would read single ones as placeholders; the
			// queue is bound before the count.
			return string.Format(
				"simulation.Bind({0}, function(q) {{\n" +
				"  return simulation.Bind({1}, function(n) {{\n" +
				"    return simulation.Return (TranslationOptionModule.DepartBlock(q, n));\n" +
				"  }})\n" +
				"}})",
				arg1.GetSimulationCode(name),
				arg2.GetSimulationCode(name));
		}
		
		/// <summary>
		/// Return a C# code for the expression.
		/// </summary>
		public override ICodeProvider CreateExpression()
		{
			return new DepartBlockExpression(this);
		}
		
		/// <summary>
		/// Return a C# code for the expression.
		/// </summary>
		/// <param name="args">The code expressions that represent arguments of the parameterized expression.</param>
		public override ICodeProvider CreateExpression(CodeExpression[] args)
		{
			return new DepartBlockExpression(this, args);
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
			// An initial context yields a no-operation unit, so departure only runs outside
			// initialization.
			if (context == null || !context.IsInitial())
			{
				return new ModelTranslation.Depart(arg1, arg2);
			}
			return new InitTranslations.NoOperation();
		}
		
		/// <summary>
		/// Return a string that represents the expression.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Block.depart({0}, {1})", arg1, arg2);
		}
		
		/// <summary>
		/// Generates the code for the block.
		/// </summary>
		protected class DepartBlockExpression : BlockCodeExpression, ICodeProvider
		{
			private IQueueCode queue;
			private INumericCode count;
			
			/// <summary>
			/// Initializes a new instance of the DepartBlockExpression type.
			/// </summary>
			public DepartBlockExpression(DepartBlock block)
			{
				// The casts assume the arguments have passed type checking; an argument of another
				// kind fails here with an invalid cast.
				this.queue = (IQueueCode)block.arg1.CreateExpression();
				this.count = (INumericCode)block.arg2.CreateExpression();
			}
			
			/// <summary>
			/// Initializes a new instance of the DepartBlockExpression type.
			/// </summary>
			public DepartBlockExpression(DepartBlock block, CodeExpression[] args)
			{
				this.queue = (IQueueCode)block.arg1.CreateExpression(args);
				this.count = (INumericCode)block.arg2.CreateExpression(args);
			}
			
			/// <summary>
			/// Build the code expression.
			/// </summary>
			public virtual CodeExpression BuildExpression()
			{
				return QueueCode.Depart(queue, count);
			}
		}
	}
}
