using System;
using System.Linq;
using System.CodeDom;
using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using Expressions;
using Translation;
using Blocks;
using TypedExpressions;
using StreamAndUnlinkExpressions;

namespace App.Translation
{
	/// <summary>
	/// Represents the operation of getting the stream of the facility items count.
	/// </summary>
	public class FacilityCountExpression: ComputationBase
	{
		/// <summary>
		/// Null when built through the public constructor. It is forwarded unchanged to the code
		/// generator.
		/// </summary>
		private EvalContext evalContext;
		private Operand entity;

		/// <summary>
		/// Create a new instance of the class by the specified context and facility entity.
		/// </summary>
		protected FacilityCountExpression(EvalContext evalContext, Operand entity)
		{
			this.evalContext = evalContext;
			this.entity = entity;
		}

		/// <summary>
		/// Create a new instance of the class by the specified facility entity.
		/// </summary>
		public FacilityCountExpression(Operand entity)
		{
			this.evalContext = null;
			this.entity = entity;
		}
			
		/// <summary>
		/// Reduces the expression in the specified context.
		/// </summary>
		public override ExpressionNode Generate(EvalContext from)
		{
			// The entity is ignored. The result is a constant stream of 1, whereas the captured
			// count reduces to a constant 0.
			return new ConstantStream(new IntConstantExpression(1)).Reduce(from);
		}

		/// <summary>
		/// Rebuilds the expression in the specified context.
		/// </summary>
		public override ExpressionNode GenerateChained(EvalContext t)
		{
			return new FacilityCountExpression(t, entity.TranslateDirect(t));
		}

		/// <summary>
		/// Infer the type of expression.
		/// </summary>
		public override TypeRef ResolveTargetEntity()
		{
			// A non-facility entity gives Any rather than an error. Only the strict variant
			// throws.
			if (ActionShape.IsFacility (entity.ResultKind ().GetShape ())) 
				return new TypeRef(ActionShape.IntStream);
			else
				return TypeRef.Any;
		}

		/// <summary>
		/// Infer the type of expression.
		/// </summary>
		public override TypeRef ResolveSourceEntity()
		{
			if (ActionShape.IsFacility (entity.RequireKind ().GetShape ())) 
				return new TypeRef(ActionShape.IntStream);
			else
				throw new CompilationError(entity, "Expected the facility entity");
		}

		/// <summary>Generate a source code.</summary>
		public override string BuildBindScript(string varName)
		{
			// Braces are doubled for String.Format. The bound facility is named r in the emitted
			// callback.
			return String.Format("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.FacilityCountDynamicsExpression (r);\n}})", 
									entity.ToScript(varName));
		}
			
		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateExpression()
		{
			return new FacilityCountCodeProvider(this);
		}

		/// <summary>Create a target descriptor.</summary>
		public override ValueExpression CreateExpression(CodeExpression[] refs)
		{
			return new FacilityCountCodeProvider(this, refs);
		}
			
		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitTypeMembers(CodeTypeMemberCollection context, GenOptions state)
		{
			FacilityCountCodeGen.GenerateClassTypeMemberStatements (context, state, evalContext, entity);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitStatements(CodeStatementCollection context, GenOptions state)
		{
			FacilityCountCodeGen.GenerateClassConstructorStatements(context, state, evalContext, entity);
		}
	
		/// <summary>Generate statements by the specified descriptor and the entity index.</summary>
		public override void EmitStatementsAt(CodeStatementCollection context, GenOptions state, int index)
		{
			// Same generator routine family as the other emit methods, with the entity index
			// added.
			FacilityCountCodeGen.GenerateClassFunctionStatements(context, state, index, evalContext, entity);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitDeclarations(CodeStatementCollection context, GenOptions state)
		{
			FacilityCountCodeGen.GenerateTranslationFunctionStatements (context, state, evalContext, entity);
		}

		/// <summary>Generate statements by the specified descriptor.</summary>
		public override void EmitPostStatements(CodeStatementCollection context, GenOptions state)
		{
			FacilityCountCodeGen.GenerateTranslationPropertyGetStatements(context, state, evalContext, entity);
		}
		
		/// <summary>Returns the expression that replaces this one.</summary>
		public override Operand ResolveBlock()
		{
			// The replacement is a block built from the entity only; the context is dropped.
			return new FacilityCountBlock(entity);
		}

		/// <summary>Returns a textual representation of the expression.</summary>
		public override string ToString()
		{
			return "Facility.count(" + entity + ")";
		}

		/// <summary>Represents a target descriptor.</summary>
		protected class FacilityCountCodeProvider: ArgumentExpression, ValueExpression
		{
			private EvalContext evalContext;

			/// <summary>Create a target descriptor.</summary>
			public FacilityCountCodeProvider(FacilityCountExpression target) : this(target, null)
			{
			}

			/// <summary>Create a target descriptor.</summary>
			public FacilityCountCodeProvider(FacilityCountExpression target, CodeExpression[] refs)
			{
				// The refs are ignored. Every reify call depends only on the context taken from
				// the target.
				this.evalContext = target.evalContext;
			}

			/// <summary>Generate the initial value expression.</summary>
			public virtual CodeExpression GetInitialValueExpression()
			{
				return FacilityCountCodeGen.ReifyAsObj (evalContext);
			}

			/// <summary>Generate the start expression.</summary>
			public virtual CodeExpression GetStartExpression()
			{
				return FacilityCountCodeGen.ReifyAsProp (evalContext);
			}

			/// <summary>Generate the step expression.</summary>
			public virtual CodeExpression GetStepExpression()
			{
				return FacilityCountCodeGen.ReifyAsRef (evalContext);
			}
		}
	}
}
