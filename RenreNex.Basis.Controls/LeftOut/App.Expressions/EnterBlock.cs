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
	public class EnterBlock : BlockUnit
	{
		/// <summary>
		/// Stays null when built through the public constructor; GetSuccessor treats null as a
		/// non-initial context.
		/// </summary>
		private EvaluationContext context;
		private CompiledResult arg1;
		private CompiledResult arg2;
		
		/// <summary>
		/// Initializes a new instance of the EnterBlock type.
		/// </summary>
		protected EnterBlock(EvaluationContext state, CompiledResult arg1, CompiledResult arg2)
		{
			this.context = state;
			this.arg1 = arg1;
			this.arg2 = arg2;
		}
		
		/// <summary>
		/// Initializes a new instance of the EnterBlock type.
		/// </summary>
		public EnterBlock(CompiledResult arg1, CompiledResult arg2)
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
			// Resolving never keeps the storage and count, so the result depends only on the
			// context given here.
			return new UndefinedBlock().ResolveIn(state);
		}
		
		/// <summary>
		/// Substitute the expression in the specified context.
		/// </summary>
		public override ExpressionValue SubstituteIn(EvaluationContext state)
		{
			return new EnterBlock(state, arg1.Substitute(state), arg2.Substitute(state));
		}
		
		/// <summary>
		/// Soft form of CheckType: same rule, but returns a failure type instead of throwing.
		/// </summary>
		private ModelType InferType(ModelType t1, ModelType t2)
		{
			if (ModelType.IsStorageType(t1)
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
		/// Blames the second argument only when the first is already a storage, so a wrong first
		/// argument is reported first.
		/// </summary>
		private ModelType CheckType(ModelType t1, ModelType t2)
		{
			if (ModelType.IsStorageType(t1)
			    && ModelType.IsIntegerType(t2))
			{
				return ModelType.Block;
			}
			else if (ModelType.IsStorageType(t1))
			{
				throw new TypeException(arg2, "Expected the second argument to be an integer decrement");
			}
			else
			{
				throw new TypeException(arg1, "Expected the first argument to be a storage");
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
			// storage is bound before the count.
			return string.Format(
				"simulation.Bind({0}, function(s) {{\n" +
				"  return simulation.Bind({1}, function(n) {{\n" +
				"    return simulation.Return (TranslationOptionModule.EnterBlock(s, n));\n" +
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
			return new EnterBlockExpression(this);
		}
		
		/// <summary>
		/// Return a C# code for the expression.
		/// </summary>
		/// <param name="args">The code expressions that represent arguments of the parameterized expression.</param>
		public override ICodeProvider CreateExpression(CodeExpression[] args)
		{
			return new EnterBlockExpression(this, args);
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
			// An initial context yields a no-operation unit, so entry only runs outside
			// initialization.
			if (context == null || !context.IsInitial())
			{
				return new ModelTranslation.Enter(arg1, arg2);
			}
			return new InitTranslations.NoOperation();
		}
		
		/// <summary>
		/// Return a string that represents the expression.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Block.enter({0}, {1})", arg1, arg2);
		}
		
		/// <summary>
		/// Generates the code for the block.
		/// </summary>
		protected class EnterBlockExpression : BlockCodeExpression, ICodeProvider
		{
			private IStorageCode storage;
			private INumericCode count;
			
			/// <summary>
			/// Initializes a new instance of the EnterBlockExpression type.
			/// </summary>
			public EnterBlockExpression(EnterBlock block)
			{
				// The casts assume the arguments have passed type checking; an argument of another
				// kind fails here with an invalid cast.
				this.storage = (IStorageCode)block.arg1.CreateExpression();
				this.count = (INumericCode)block.arg2.CreateExpression();
			}
			
			/// <summary>
			/// Initializes a new instance of the EnterBlockExpression type.
			/// </summary>
			public EnterBlockExpression(EnterBlock block, CodeExpression[] args)
			{
				this.storage = (IStorageCode)block.arg1.CreateExpression(args);
				this.count = (INumericCode)block.arg2.CreateExpression(args);
			}
			
			/// <summary>
			/// Build the code expression.
			/// </summary>
			public virtual CodeExpression BuildExpression()
			{
				return StorageCode.Enter(storage, count);
			}
		}
	}
}
