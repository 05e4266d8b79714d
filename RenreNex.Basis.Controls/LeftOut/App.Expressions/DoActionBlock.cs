using System;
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
	public class DoActionBlock : BlockUnit
	{
		/// <summary>
		/// Stays null when built through the public constructor; the emit methods read it without a
		/// check, so they assume a resolved or substituted block.
		/// </summary>
		private EvaluationContext context;
		private CompiledResult arg1;
		
		/// <summary>
		/// Initializes a new instance of the DoActionBlock type.
		/// </summary>
		protected DoActionBlock(EvaluationContext state, CompiledResult arg1)
		{
			this.context = state;
			this.arg1 = arg1;
		}
		
		/// <summary>
		/// Initializes a new instance of the DoActionBlock type.
		/// </summary>
		public DoActionBlock(CompiledResult arg1)
		{
			this.context = null;
			this.arg1 = arg1;
		}
		
		/// <summary>
		/// Resolve the expression in the specified context.
		/// </summary>
		public override ExpressionValue ResolveIn(EvaluationContext state)
		{
			// Unlike Depart and Enter, resolving keeps this block and records the context.
			return new DoActionBlock(state, arg1.Resolve(state));
		}
		
		/// <summary>
		/// Substitute the expression in the specified context.
		/// </summary>
		public override ExpressionValue SubstituteIn(EvaluationContext state)
		{
			return new DoActionBlock(state, arg1.Substitute(state));
		}
		
		private ModelType InferType(ModelType t)
		{
			if (ModelType.IsActionType(t))
			{
				return ModelType.ActionBlock;
			}
			return TypeCheck.Failure;
		}
		
		private ModelType CheckType(ModelType t)
		{
			if (ModelType.IsActionType(t))
			{
				return ModelType.ActionBlock;
			}
			throw new TypeException(arg1, "Expected the action computation");
		}
		
		/// <summary>
		/// Try to infer the expression type.
		/// </summary>
		public override ValueKind ComputeResult()
		{
			return new ValueKind(InferType(arg1.GetResult().GetModelType()));
		}
		
		/// <summary>
		/// Infer the expression type or fail with an error.
		/// </summary>
		public override ValueKind ComputeCheckedResult()
		{
			return new ValueKind(CheckType(arg1.GetCheckedResult().GetModelType()));
		}
		
		/// <summary>
		/// Return the simulation code for the expression.
		/// </summary>
		public override string ToSimulationCode(string name)
		{
			return string.Format(
				"simulation.Bind({0}, function(m) {{\n" +
				"  return simulation.Return (TranslationOptionModule.DoAction (TranslationOptionModule.MemoAction (m)));\n" +
				"}})",
				arg1.GetSimulationCode(name));
		}
		
		/// <summary>
		/// Return a C# code for the expression.
		/// </summary>
		public override ICodeProvider CreateExpression()
		{
			return new DoActionExpression(this);
		}
		
		/// <summary>
		/// Return a C# code for the expression.
		/// </summary>
		/// <param name="args">The code expressions that represent arguments of the parameterized expression.</param>
		public override ICodeProvider CreateExpression(CodeExpression[] args)
		{
			return new DoActionExpression(this, args);
		}
		
		/// <summary>
		/// Add the field that keeps the action result.
		/// </summary>
		public override void EmitMembers(CodeTypeMemberCollection col, GenerationContext gen)
		{
			// With an indexer the field holds one unit value per index, so its type is wrapped.
			CodeTypeReference fieldType = CreateFieldType();
			if (context.GetSpace().GetIndexer() != null)
			{
				fieldType = context.GetSpace().GetIndexer().WrapType(fieldType);
			}
			CodeMemberField field = new CodeMemberField();
			// The field name comes from the context id, so it must match the name built by
			// CreateFieldReference and CreateIndexedFieldReference.
			field.Name = "var" + context.GetId().ToString();
			field.Type = fieldType;
			col.Add(field);
		}
		
		/// <summary>
		/// Add the statements that register the action with the run.
		/// </summary>
		public override void EmitStatements(CodeStatementCollection col, GenerationContext gen)
		{
			// Without an indexer the action is registered once; otherwise a loop registers it once
			// per index.
			if (context.GetSpace().GetIndexer() == null)
			{
				CodeExpression fieldRef = CreateFieldReference();
				CodeExpression action = GetActionExpression((IActionCode)CreateExpression());
				CodeExpression invoke = new CodeMethodInvokeExpression(new CodeArgumentReferenceExpression("run"), "AddAction", action);
				CodeExpression empty = new CodePrimitiveExpression(null);
				col.Add(new CodeExpressionStatement(invoke));
				// The field is assigned null right after the action is registered with the run.
				col.Add(new CodeAssignStatement(fieldRef, empty));
				return;
			}
			
			// The loop is opened on the unindexed field, and its indices then address one element
			// per pass.
			IndexedLoop loop = context.GetSpace().GetIndexer().BeginLoop(CreateFieldReference(), CreateFieldType());
			CodeExpression[] indices = loop.GetIndices();
			CodeExpression indexedRef = CreateIndexedFieldReference(indices);
			CodeExpression indexedAction = GetActionExpression((IActionCode)CreateExpression(indices));
			CodeExpression indexedInvoke = new CodeMethodInvokeExpression(new CodeArgumentReferenceExpression("run"), "AddAction", indexedAction);
			CodeExpression indexedEmpty = new CodePrimitiveExpression(null);
			loop.GetBody().Add(new CodeExpressionStatement(indexedInvoke));
			loop.GetBody().Add(new CodeAssignStatement(indexedRef, indexedEmpty));
			col.AddRange(loop.GetStatements());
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
			// Final statements are emitted only for the indexed field.
			if (context.GetSpace().GetIndexer() != null)
			{
				col.AddRange(context.GetSpace().GetIndexer().CreateFinalStatements(CreateFieldReference()));
			}
		}
		
		private CodeExpression CreateFieldReference()
		{
			return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + context.GetId().ToString());
		}
		
		private CodeExpression CreateIndexedFieldReference(CodeExpression[] indices)
		{
			CodeExpression fieldRef = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + context.GetId().ToString());
			return context.GetSpace().GetIndexer().Index(indices, fieldRef);
		}
		
		private CodeExpression GetActionExpression(IActionCode code)
		{
			// Only direct mode has a bound action expression; every other mode throws.
			if (context.GetMode().IsDirect())
			{
				return code.GetBoundExpression();
			}
			throw new InvalidOperationException();
		}
		
		private CodeTypeReference CreateFieldType()
		{
			return new CodeTypeReference(typeof(Microsoft.FSharp.Core.Unit));
		}
		
		/// <summary>
		/// Return the translation unit for the expression.
		/// </summary>
		public override CompiledResult GetSuccessor()
		{
			if (context == null || !context.IsInitial())
			{
				return new ModelTranslation.DoAction(arg1);
			}
			// In an initial context the action is wrapped in a memo before being run, matching the
			// MemoAction call in the simulation code.
			return new InitTranslations.Initial(new ModelTranslation.DoAction(new ModelTranslation.Memo(arg1)));
		}
		
		/// <summary>
		/// Return a string that represents the expression.
		/// </summary>
		public override string ToString()
		{
			return "do! " + arg1?.ToString();
		}
		
		/// <summary>
		/// Generates the code for the block.
		/// </summary>
		protected class DoActionExpression : ActionCodeExpression, ICodeProvider, IActionCode
		{
			private IActionCode action;
			
			/// <summary>
			/// Initializes a new instance of the DoActionExpression type.
			/// </summary>
			public DoActionExpression(DoActionBlock block)
			{
				this.action = (IActionCode)block.arg1.CreateExpression();
			}
			
			/// <summary>
			/// Initializes a new instance of the DoActionExpression type.
			/// </summary>
			public DoActionExpression(DoActionBlock block, CodeExpression[] args)
			{
				this.action = (IActionCode)block.arg1.CreateExpression(args);
			}
			
			/// <summary>
			/// Return the code of the bound action.
			/// </summary>
			public virtual CodeExpression GetBoundExpression()
			{
				return action.GetBoundExpression();
			}
			
			/// <summary>
			/// Return the null code expression.
			/// </summary>
			public virtual CodeExpression GetNullExpression()
			{
				return new CodePrimitiveExpression(null);
			}
		}
	}
}
